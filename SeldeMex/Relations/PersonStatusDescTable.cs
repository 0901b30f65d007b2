/*
 * Reads status descriptions for one person type from a setup table chosen by that type.
 * GetAllPersonStatusDescriptions returns every row ordered by Id, and GetPersonStatusDescByID
 * returns the row with one Id. Both run their SQL through the inherited GetRows, map rows with
 * GetInstanceFromRow and attach the resulting ResponseStatus to what they return.
 */
using SeldeMex.General;
using System.Collections.Generic;
using System.Data;
using ObroFenSettings.Classes;
using ObveTia.Classes;

namespace SeldeMex.Relations
{
    public class PersonStatusDescTable : ZalvoviaTable
    {
        //** attributes ****

        private EnumPersonType _personType;

        //** constructors ****

        public PersonStatusDescTable(EnumPersonType personType, string dataSetCode) : base(dataSetCode)
        {
            _personType = personType;
        }

        public PersonStatusDescTable(EnumPersonType personType, ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
            _personType = personType;
        }

        public PersonStatusDescTable(EnumPersonType personType, ZalvoviaDataSet zalvoviaDataSet, ZalvoviaDBManager dbManager) :
                                                                        base(zalvoviaDataSet, dbManager)
        {
            _personType = personType;
        }

        //** methods *****
        #region HelperMethods

        private string GetTableName()
        {
            // The table name is picked from fixed strings and concatenated into the SQL, since a
            // table name cannot be passed as a query parameter; an unlisted type yields an empty
            // name.
            string tableName = "";
            switch (_personType)
            {
                case EnumPersonType.Customer:
                    tableName = "StatusSetup";
                    break;
                case EnumPersonType.Supplier:
                    tableName = "SupplierStatusSetup";
                    break;
                case EnumPersonType.Prospect:
                    tableName = "ProspectStatusSetup";
                    break;
            }
            return tableName;
        }
        /// <summary>
        /// The queries use SELECT *, so the setup table must expose ID and Description columns;
        /// DataRow lookup by name matches "Id" to "ID" without regard to case.
        /// </summary>
        private PersonStatusDescModel GetInstanceFromRow(DataRow row)
        {
            return new PersonStatusDescModel()
            {
                ID = TryParseHelper.TryParseInt(row["ID"].ToString()),
                Description = TryParseHelper.TryParseString(row["Description"]),
            };
        }
        #endregion
        #region PublicMethods
        /// <summary>
        /// Each returned row becomes one model in the list, in Id order; when no rows come back,
        /// the list stays empty.
        /// </summary>
        public PersonStatusDescModels GetAllPersonStatusDescriptions()
        {
            PersonStatusDescModels personStatusDescModels = new PersonStatusDescModels();
            // No values are bound, so null is passed as the parameter list to GetRows.
            string sqlCmd = "SELECT * FROM " + GetTableName() + " ORDER BY Id";

            DataTable dataTable = GetRows(sqlCmd, null, out var responseStatus);

            if (responseStatus.RequestSuccessful)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    PersonStatusDescModel personStatusDescModel = GetInstanceFromRow(row);
                    personStatusDescModels.PersonStatusDescModelList.Add(personStatusDescModel);
                }
            }
            personStatusDescModels.Response = responseStatus;
            return personStatusDescModels;
        }

        /// <summary>
        /// The id is bound as an Int parameter; only the first matching row is mapped.
        /// </summary>
        public PersonStatusDescModel GetPersonStatusDescByID(int id)
        {
            PersonStatusDescModel personStatusDescModel = new PersonStatusDescModel();
            string sqlCmd = "SELECT * FROM " + GetTableName() + " WHERE Id = @id";

            List<Parameter> queryParameters = new List<Parameter>();
            Parameter parameter = new Parameter("id", id, SqlDbType.Int);
            queryParameters.Add(parameter);

            DataTable dataTable = GetRows(sqlCmd, queryParameters, out var responseStatus);

            // Rows[0] is read only when the query matched a row; otherwise the model stays blank.
            // When the query fails, a blank model with the failure status is returned.
            if (responseStatus.RequestSuccessful && dataTable != null && dataTable.Rows.Count > 0)
            {
                personStatusDescModel = GetInstanceFromRow(dataTable.Rows[0]);
            } 
            // The status is attached in every case, so a blank model with a successful status
            // means that no row has that Id.
            personStatusDescModel.Response = responseStatus;
            return personStatusDescModel;
        }
        #endregion
    }
}
