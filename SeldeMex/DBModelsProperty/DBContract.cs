/*
 * Declares the ways a booking price can be worked out, and fixed or month-to-month contract types.
 */
namespace SeldeMex.DBModelsProperty
{
    public enum EnumBookingPriceCalculation
    {
        Seasons = 0,
        Category = 1,
        Item = 2,
        Manual = 3
    }

    public enum EnumContractType
    {
        Fixed = 0,
        MonthToMonth = 1
    }
}
