namespace ObroFenSettings.QueriesAndUpdatesForJournaling
{
    // Imported by ReservationAddCostsTable and SupplierCategoryHelper; none of its types is used
    // by the code in this repository.
}
