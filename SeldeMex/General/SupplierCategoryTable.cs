/*
 * Reads supplier categories from the dataset's SupplierCategories table through the ZalvoviaTable
 * query helpers and maps each row to a SupplierCategoryModel. Both lookups return a model even
 * when the query fails, with the outcome carried in its Response.
 */
using System.Collections.Generic;
using System.Data;
using ObroFenSettings.Classes;
using ObveTia.Classes;

namespace SeldeMex.General
{
    /// <summary>
    /// The dataset's own supplier categories (SupplierCategories: Code, Description), the codes that
    /// SupplierCategoriesServices links suppliers to.
    /// </summary>
    public class SupplierCategoryTable : ZalvoviaTable
    {
        public SupplierCategoryTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
        }

        public SupplierCategoryTable(ZalvoviaDataSet zalvoviaDataSet, ZalvoviaDBManager dbManager) : base(zalvoviaDataSet, dbManager)
        {
        }

        /// <summary>
        /// A NULL Code or Description becomes an empty string through TryParseString.
        /// </summary>
        private SupplierCategoryModel GetInstanceFromRow(DataRow row)
        {
            return new SupplierCategoryModel()
            {
                Code = TryParseHelper.TryParseString(row["Code"]),
                Description = TryParseHelper.TryParseString(row["Description"])
            };
        }

        public SupplierCategoryModels GetAllZalvoviaSupplierCategories()
        {
            SupplierCategoryModels result = new SupplierCategoryModels();

            ResponseStatus responseStatus;
            // When the connection fails or the table is empty, GetRows returns an empty DataTable,
            // so the loop adds nothing and the caller gets an empty list with RequestSuccessful
            // false.
            DataTable dataTable = GetRows("SELECT * FROM SupplierCategories ORDER BY Code", null, out responseStatus);
            foreach (DataRow row in dataTable.Rows)
            {
                result.SupplierCategoryModelList.Add(GetInstanceFromRow(row));
            }
            result.Response = responseStatus;
            return result;
        }

        public SupplierCategoryModel GetZalvoviaSupplierCategoryByCode(string categoryCode)
        {
            SupplierCategoryModel result = new SupplierCategoryModel();

            ResponseStatus responseStatus;
            DataTable dataTable = GetRows("SELECT * FROM SupplierCategories WHERE Code = @code",
                new List<Parameter>() { new Parameter("code", categoryCode, SqlDbType.VarChar) }, out responseStatus);
            // GetRows reports success only when at least one row came back, which keeps Rows[0] in
            // range; if several rows share the code, the first row the database returns is used.
            if (responseStatus.RequestSuccessful)
            {
                result = GetInstanceFromRow(dataTable.Rows[0]);
            }
            result.Response = responseStatus;
            return result;
        }
    }
}
