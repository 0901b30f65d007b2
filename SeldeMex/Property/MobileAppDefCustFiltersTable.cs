/*
 * Loads every row of MobileAppDefCustFilters, with no filtering or ordering, into a
 * MobileAppDefCustFilterModels collection. The query status is attached to the result whether or
 * not the query succeeded, and on failure the list is left empty.
 */
using System.Data;
using SeldeMex.General;
using ObroFenSettings.Classes;
using ObveTia.Classes;

namespace SeldeMex.Property
{
    public class MobileAppDefCustFiltersTable : ZalvoviaTable
    {
        public MobileAppDefCustFiltersTable(string dataSetCode) : base(dataSetCode)
        {
        }

        public MobileAppDefCustFiltersTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
        }

        /// <summary>
        /// The integer in CustFilterType is cast directly to EnumMobileAppDefCustFilterType, so a
        /// number with no matching enum member still becomes an enum value rather than raising an
        /// error.
        /// </summary>
        private MobileAppDefCustFilterModel GetInstanceFromRow(DataRow row)
        {
            return new MobileAppDefCustFilterModel()
            {
                MobileAppDefCustFilterID = TryParseHelper.TryParseInt(row["MobileAppDefCustFilterID"]),
                CustFilterType = (EnumMobileAppDefCustFilterType)TryParseHelper.TryParseInt(row["CustFilterType"]),
                IsEnabled = TryParseHelper.TryParseBool(row["IsEnabled"]),
                FilterValues = TryParseHelper.TryParseString(row["FilterValues"])
            };
        }

        public MobileAppDefCustFilterModels GetAllCustomerListFilters()
        {
            MobileAppDefCustFilterModels list = new MobileAppDefCustFilterModels();
            string sql = "SELECT * FROM MobileAppDefCustFilters";
            DataTable results = this.GetRows(sql, null, out ResponseStatus status);
            if (status.RequestSuccessful)
            {
                foreach (DataRow row in results.Rows)
                {
                    MobileAppDefCustFilterModel instance = this.GetInstanceFromRow(row);
                    list.CustomerListFilters.Add(instance);
                }
            }
            list.Response = status;
            return list;
        }
    }
}
