/*
 * Reads prospect categories from the ProspectCategories table into models, plus a built-in "No
 * category" entry with code "0" that is not read from the table. The full list puts that entry
 * first, followed by the stored rows in Code order. A lookup by id returns the built-in entry for
 * 0 without touching the database. Both public methods return their data together with the
 * response status.
 */
using System.Data;
using System.Collections.Generic;

using ObroFenSettings.Classes;
using ObveTia.Classes;

using SeldeMex.General;

namespace SeldeMex.Relations
{
    public class ProspectCategoryTable : ZalvoviaTable
    {
        public ProspectCategoryTable(string dataSetCode) : base(dataSetCode)
        {
        }

        public ProspectCategoryTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
        }

        public ProspectCategoryTable(ZalvoviaDataSet zalvoviaDataSet, ZalvoviaDBManager dbManager) : base(zalvoviaDataSet, dbManager)
        {
        }

        /// <summary>
        /// Code is parsed as an integer and then joined to an empty string, so the model holds its
        /// decimal text, the same form as the "0" of the default entry.
        /// </summary>
        private ProspectCategoryModel GetInstanceFromRow(DataRow row)
        {
            return new ProspectCategoryModel()
            {
                Code = "" + TryParseHelper.TryParseInt(row["Code"]),
                Description = TryParseHelper.TryParseString(row["Description"])
            };
        }

        private ProspectCategoryModel GetDefaultNoCategory()
        {
            return new ProspectCategoryModel()
            {
                Code = "0",
                Description = "No category"
            };
        }

        public ProspectCategoryModels GetAllProspectCategories()
        {
            ProspectCategoryModels result = new ProspectCategoryModels();

            // Added before the query runs, so it is always first and is still returned when the
            // query fails.
            result.ProspectCategoryModelList.Add(GetDefaultNoCategory());

            string strSQL = "SELECT * FROM ProspectCategories ORDER BY Code";

            ResponseStatus responseStatus;
            DataTable dataTable = this.GetRows(strSQL, null, out responseStatus);
            if (responseStatus.RequestSuccessful)
            {
                foreach (DataRow item in dataTable.Rows)
                {
                    ProspectCategoryModel prospCatInstance = GetInstanceFromRow(item);
                    result.ProspectCategoryModelList.Add(prospCatInstance);
                }
            }

            // Set on every path, so callers must check RequestSuccessful to tell a failed read
            // apart from a table that only yields the default entry.
            result.Response = responseStatus;

            return result;
        }

        public ProspectCategoryModel GetProspectCategoryByID(int categoryID)
        {
            ProspectCategoryModel result = new ProspectCategoryModel();

            // Zero returns the default entry with a fresh success status and runs no query.
            if (categoryID!=0)
            {
                string strSQL = "SELECT * FROM ProspectCategories WHERE Code = @code";
                List<Parameter> lstParams = new List<Parameter>();

                Parameter paramCode = new Parameter("code", categoryID, System.Data.SqlDbType.Int);
                lstParams.Add(paramCode);

                ResponseStatus responseStatus;
                DataTable dataTable = this.GetRows(strSQL, lstParams, out responseStatus);
                if (responseStatus.RequestSuccessful && dataTable.Rows.Count > 0)
                {
                    // Takes the first matching row; GetRows reports a query with no matching
                    // code as failed.
                    result = GetInstanceFromRow(dataTable.Rows[0]);
                }
                // When the query fails or finds no row, the caller gets a model with default
                // values that carries only this status.
                result.Response = responseStatus;
            }
            else
            {
                result = GetDefaultNoCategory();
                result.Response = new ResponseStatus() { RequestSuccessful = true };
            }
            return result;
        }
    }
}
