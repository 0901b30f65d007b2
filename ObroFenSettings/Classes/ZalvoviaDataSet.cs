namespace ObroFenSettings.Classes
{
    /// <summary>
    /// The product a dataset serves. Files name the same client under several names; each name
    /// stands as an alias of its client's number, which is what the settings database and the
    /// api/novteldatasets/{zalvoviaClientID} route carry.
    /// </summary>
    public enum EnumZalvoviaClient
    {
        /// <summary>No Zalvovia product: an invoicing-only dataset.</summary>
        None = 0,
        WEBAPI = None,
        FamilyChurch = None,
        ID14_Essential_Links = None,
        Drabera = None,
        SupportDesk = None,

        Property = 1,
        EVOLUTIONPROPERTY = Property,
        FamilySearch = Property,
        ID02_ObtaLor = Property,
        Students = Property,
        TradeCentric = Property,
        Novplan = Property,

        Relations = 2,
        RelationsSA = Relations,
        EVOLUTIONPERSONS = Relations,
        FamilyTax = Relations,
        ID44_Links = Relations
    }

    /// <summary>
    /// The accounting back end of a dataset, stored as an int on the dataset and sent to the apps as
    /// its InterfaceType. The longer names are aliases of the same numbers.
    /// </summary>
    public enum EnumThirdPartyInterface
    {
        Pastel = 0,
        PastelAccounting = Pastel,
        Evolution = 1,
        PastelEvolution = Evolution,
        Xero = 2
    }

    /// <summary>
    /// One dataset row of the settings database: what the dataset is, where its files lie and how to
    /// reach its own database.
    /// </summary>
    public class ZalvoviaDataSet
    {
        public int ZalvoviaDataSetID { get; set; }
        public string DataSetCode { get; set; }
        public string DataSetName { get; set; }
        public bool UsesZalvovia { get; set; }
        public EnumZalvoviaClient ZalvoviaClientID { get; set; }
        public int ThirdPartyInterface { get; set; }
        public string PastelPath { get; set; }
        public string CorrespondencePath { get; set; }
        public int CustomersPageSize { get; set; }
        public int SuppliersPageSize { get; set; }
        public int ProspectPageSize { get; set; }

        // The dataset's own database.
        public string ServerName { get; set; }
        public string DatabaseName { get; set; }
        public string ServerUser { get; set; }
        public string ServerPass { get; set; }
    }
}
