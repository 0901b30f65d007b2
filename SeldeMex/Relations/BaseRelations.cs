/*
 * Declares the kinds of person a relation can be, and whether lookups return active, inactive or
 * all relations.
 */
using System.Data.SqlClient;
using SeldeMex.Property;

namespace SeldeMex.Relations
{
    #region Base Relation

    public enum EnumPersonType
    {
        Customer = 0,
        Supplier = 1,
        Prospect = 2
    }

    public enum EnumRelationsActiveStateFilter
    {
        ActiveOnly = 0,
        InActiveOnly = 1,
        All = 2
    }

    #endregion
}
