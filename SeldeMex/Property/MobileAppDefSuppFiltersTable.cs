/*
 * Loads every row of MobileAppDefSuppFilters, unfiltered and unordered, into a
 * MobileAppDefSuppFilterModels collection. The query status always goes into Response, and on
 * failure SupplierListFilters stays empty.
 */
using System.Data;
using SeldeMex.General;
using ObroFenSettings.Classes;
using ObveTia.Classes;

namespace SeldeMex.Property
{
    public class MobileAppDefSuppFiltersTable : ZalvoviaTable
    {
        public MobileAppDefSuppFiltersTable(string dataSetCode) : base(dataSetCode)
        {
        }

        public MobileAppDefSuppFiltersTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
        }

        /// <summary>
        /// The stored CustFilterType-style integer in SuppFilterType is cast straight to
        /// EnumMobileAppDefSuppFilterType, so an integer outside the defined members still yields
        /// an enum value instead of failing.
        /// </summary>
        private MobileAppDefSuppFilterModel GetInstanceFromRow(DataRow row)
        {
            return new MobileAppDefSuppFilterModel()
            {
                MobileAppDefSuppFilterID = TryParseHelper.TryParseInt(row["MobileAppDefSuppFilterID"]),
                SuppFilterType = (EnumMobileAppDefSuppFilterType)TryParseHelper.TryParseInt(row["SuppFilterType"]),
                IsEnabled = TryParseHelper.TryParseBool(row["IsEnabled"]),
                FilterValues = TryParseHelper.TryParseString(row["FilterValues"])
            };
        }

        public MobileAppDefSuppFilterModels GetAllSupplierListFilters()
        {
            MobileAppDefSuppFilterModels list = new MobileAppDefSuppFilterModels();
            string sql = "SELECT * FROM MobileAppDefSuppFilters";
            DataTable results = this.GetRows(sql, null, out ResponseStatus status);
            if (status.RequestSuccessful)
            {
                foreach (DataRow row in results.Rows)
                {
                    MobileAppDefSuppFilterModel instance = this.GetInstanceFromRow(row);
                    list.SupplierListFilters.Add(instance);
                }
            }
            list.Response = status;
            return list;
        }
    }
}
