/*
 * Reads one snag-list property category by ID from SnagListPropertyCategories, mapping its name
 * and its layout link SLLayoutID.
 */
using System.Collections.Generic;
using System.Data;
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;

namespace SeldeMex.Property
{
    public class SnagListPropCategoriesTable : ZalvoviaTable
    {
        public SnagListPropCategoriesTable(string dataSetCode) : base(dataSetCode)
        {

        }

        public SnagListPropCategoriesTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {

        }

        private SnagListPropertyCategory GetInstanceFromRow(DataRow row)
        {
            return new SnagListPropertyCategory
            {
                ID = TryParseHelper.TryParseInt(row["ID"]),
                CategoryName = TryParseHelper.TryParseString(row["CategoryName"]),
                SLLayoutID = TryParseHelper.TryParseInt(row["SLLayoutID"])
            };
        }

        /// <summary>
        /// If the read fails, it returns an empty category with the failure in Response, which
        /// SnagListLayoutTable turns into null. SnagListLayoutTable treats a returned SLLayoutID of
        /// 0 as not linked to a layout.
        /// </summary>
        public SnagListPropertyCategory GetSnagListPropCategoryByID(int id)
        {
            var queryString = "SELECT * FROM SnagListPropertyCategories WHERE ID = @id";
            var parameters = new List<Parameter>();
            var newParameter = new Parameter("id", id, SqlDbType.Int);
            parameters.Add(newParameter);

            var dt = GetRows(queryString, parameters, out ResponseStatus responseStatus);
            var snagListPropCategory = new SnagListPropertyCategory();

            if (responseStatus.RequestSuccessful)
            {
                snagListPropCategory = GetInstanceFromRow(dt.Rows[0]);
            }

            snagListPropCategory.Response = responseStatus;
            return snagListPropCategory;
        }
    }
}
