/*
 * Reads customer categories from a dataset's own database through GetRows on the ZalvoviaTable
 * base. Each row becomes a CustomerCategoryModel. One method returns all categories in Code order
 * with the query's ResponseStatus attached to the list. The other looks up one category by its
 * numeric code and attaches the status to that single model.
 */
using System.Collections.Generic;
using System.Data;
using ObroFenSettings.Classes;
using ObveTia.Classes;

namespace SeldeMex.General
{
    /// <summary>
    /// The dataset's own customer categories (CustomerCategories: Code int, Description).
    /// </summary>
    public class CustomerCategoryTable : ZalvoviaTable
    {
        public CustomerCategoryTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
        }

        /// <summary>
        /// Hands a caller's ZalvoviaDBManager to the base instead of the dataset alone.
        /// </summary>
        public CustomerCategoryTable(ZalvoviaDataSet zalvoviaDataSet, ZalvoviaDBManager dbManager) : base(zalvoviaDataSet, dbManager)
        {
        }

        private CustomerCategoryModel GetInstanceFromRow(DataRow row)
        {
            // Code is numeric in the table but a string on the model, so a stored 7 becomes "7".
            return new CustomerCategoryModel()
            {
                Code = "" + TryParseHelper.TryParseInt(row["Code"]),
                Description = TryParseHelper.TryParseString(row["Description"])
            };
        }

        public CustomerCategoryModels GetAllZalvoviaCustomerCategories()
        {
            CustomerCategoryModels result = new CustomerCategoryModels();

            ResponseStatus responseStatus;
            DataTable dataTable = GetRows("SELECT * FROM CustomerCategories ORDER BY Code", null, out responseStatus);
            // Rows are mapped without checking the status first. The Response attached below is
            // what tells the caller whether the list can be relied on.
            foreach (DataRow row in dataTable.Rows)
            {
                result.CustomerCategoryModelList.Add(GetInstanceFromRow(row));
            }
            result.Response = responseStatus;
            return result;
        }

        public CustomerCategoryModel GetZalvoviaCustomerCategoryByID(int categoryID)
        {
            CustomerCategoryModel result = new CustomerCategoryModel();

            ResponseStatus responseStatus;
            DataTable dataTable = GetRows("SELECT * FROM CustomerCategories WHERE Code = @code",
                new List<Parameter>() { new Parameter("code", categoryID, SqlDbType.Int) }, out responseStatus);
            // Rows[0] is read only after GetRows reports success. Code is expected to identify a
            // single category.
            if (responseStatus.RequestSuccessful)
            {
                result = GetInstanceFromRow(dataTable.Rows[0]);
            }
            // A failed lookup returns a default model carrying the failure status.
            result.Response = responseStatus;
            return result;
        }
    }
}
