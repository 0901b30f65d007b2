/*
 * Reads status values (text, color and owning status description) for one person type, from a
 * table chosen by that type. The statusDescID given at construction narrows
 * GetAllPersonStatusValues to one description, and -1 turns that filter off;
 * GetPersonStatusValueByID ignores it. GetTableName is public so that other tables can join to the
 * same table, as PersonStatusLinkTable does.
 */
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using System.Collections.Generic;
using System.Data;

namespace SeldeMex.Relations
{
    public class PersonStatusValueTable : ZalvoviaTable
    {
        //** attributes ****

        private EnumPersonType _personType;
        /// <summary>
        /// A value of -1 means all descriptions; any other value, including 0, adds a StatusDescNum
        /// filter to GetAllPersonStatusValues.
        /// </summary>
        private int _statusDescID;

        //** constructors ****

        public PersonStatusValueTable(EnumPersonType personType, int statusDescID, string dataSetCode) : base(dataSetCode)
        {
            _personType = personType;
            _statusDescID = statusDescID;
        }

        public PersonStatusValueTable(EnumPersonType personType, int statusDescID, ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
            _personType = personType;
            _statusDescID = statusDescID;
        }

        public PersonStatusValueTable(EnumPersonType personType, int statusDescID, ZalvoviaDataSet zalvoviaDataSet, ZalvoviaDBManager dbManager) :
                                                                        base(zalvoviaDataSet, dbManager)
        {
            _personType = personType;
            _statusDescID = statusDescID;
        }

        //** methods *****

        #region HelperMethods
        private PersonStatusValueModel GetInstanceFromRow(DataRow row)
        {
            // The Status column holds the value's text and maps to Description; StatusDescNum maps
            // to the owning description's ID.
            return new PersonStatusValueModel()
            {
                ID = TryParseHelper.TryParseInt(row["ID"].ToString()),
                Description = TryParseHelper.TryParseString(row["Status"]),
                Color = TryParseHelper.TryParseInt(row["Color"].ToString()),
                PersonStatusDescID = TryParseHelper.TryParseInt(row["StatusDescNum"].ToString())
            };
        }

        #endregion
        #region PublicMethods

        /// <summary>
        /// Returns one of three fixed names, or an empty string for an unlisted type; callers
        /// concatenate it into their SQL.
        /// </summary>
        public string GetTableName()
        {
            string tableName = "";
            switch (_personType)
            {
                case EnumPersonType.Customer:
                    tableName = "Status";
                    break;
                case EnumPersonType.Supplier:
                    tableName = "SupplierStatus";
                    break;
                case EnumPersonType.Prospect:
                    tableName = "ProspectStatus";
                    break;
            }
            return tableName;
        }

        public PersonStatusValueModels GetAllPersonStatusValues()
        {
            PersonStatusValueModels personStatusValueModels = new PersonStatusValueModels();
            List<Parameter> queryParameters = new List<Parameter>();
            string sqlCmd = "SELECT * FROM " + GetTableName();
            // Example: Customer with statusDescID 3 gives "SELECT * FROM Status WHERE
            // StatusDescNum = @statusDescID ORDER BY Status" with 3 bound as an Int.
            if (_statusDescID != -1)
            {
                sqlCmd += " WHERE StatusDescNum = @statusDescID";
                Parameter parameter = new Parameter("statusDescID", _statusDescID, SqlDbType.Int);
                queryParameters.Add(parameter);
            }
            // The results are ordered by the status text, not by Id.
            sqlCmd += " ORDER BY Status";

            DataTable dataTable = GetRows(sqlCmd, queryParameters, out var responseStatus);

            if (responseStatus.RequestSuccessful)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    PersonStatusValueModel personStatusValueModel = GetInstanceFromRow(row);
                    personStatusValueModels.PersonStatusValueModelList.Add(personStatusValueModel);
                }
            } 
            personStatusValueModels.Response = responseStatus;
            return personStatusValueModels;
        }

        /// <summary>
        /// The lookup by Id ignores _statusDescID, so it can return a value that belongs to any
        /// description.
        /// </summary>
        public PersonStatusValueModel GetPersonStatusValueByID(int id)
        {
            PersonStatusValueModel personStatusValueModel = new PersonStatusValueModel();
            string sqlCmd = "SELECT * FROM " + GetTableName() + " WHERE Id = @id";

            List<Parameter> queryParameters = new List<Parameter>();
            Parameter parameter = new Parameter("id", id, SqlDbType.Int);
            queryParameters.Add(parameter);

            DataTable dataTable = GetRows(sqlCmd, queryParameters, out var responseStatus);

            if (responseStatus.RequestSuccessful && dataTable.Rows.Count > 0)
            {
                // A successful query that matches no ID leaves the model empty.
                personStatusValueModel = GetInstanceFromRow(dataTable.Rows[0]);
            } 
            // The status is attached in every case, so callers can tell a failed query apart from
            // a blank result.
            personStatusValueModel.Response = responseStatus;
            return personStatusValueModel;
        }
        #endregion
    }
}
