/*
 * Declares the filter options for available items: which text field a search matches, where None
 * is -1, and which genders are allowed.
 */
using System.Data.SqlClient;
using SeldeMex.DBModelsProperty;
using ObroFenSettings.Classes;

namespace SeldeMex.Property
{
    public enum EnumAvailableItemTextFilterType
    {
        None = -1,

        Code = 0,

        Description = 1
    }

    public enum EnumGenderAllowedFilter
    {
        AllowsMales = 1,

        AllowsFemales = 2
    }

}
