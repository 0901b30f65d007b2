/*
 * Reads rows from the Users table into ZalvoviaUserModel objects: either all users ordered by
 * Username, or one user looked up by ID or by Username. Each query goes through the inherited
 * GetRows, and the response it returns is attached to the result in every case, so callers check
 * it before using the data.
 */
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using System.Collections.Generic;
using System.Data;

namespace SeldeMex.Relations
{
    public class ZalvoviaUserTableRelations : ZalvoviaTable
    {
        public ZalvoviaUserTableRelations(string dataSetCode)
            : base(dataSetCode)
        {
            KeepConnectionOpen = true;
        }

        public ZalvoviaUserTableRelations(ZalvoviaDataSet zalvoviaDataSet)
            : base(zalvoviaDataSet)
        {
            KeepConnectionOpen = true;
        }

        /// <summary>
        /// Maps the four columns Id, Username, Name and Surname; the Name column is stored as
        /// FirstName.
        /// </summary>
        private ZalvoviaUserModel GetInstanceFromDataRow(DataRow row)
        {
            return new ZalvoviaUserModel
            {
                ID = TryParseHelper.TryParseInt(row["Id"]),
                UserName = TryParseHelper.TryParseString(row["Username"]),
                FirstName = TryParseHelper.TryParseString(row["Name"]),
                Surname = TryParseHelper.TryParseString(row["Surname"]),
            };            
        }

        public ZalvoviaUserModels GetAllZalvoviaUsers()
        {
            var zalvoviaUserModels = new ZalvoviaUserModels();
            var query = "SELECT * FROM Users ORDER BY Username";
            ResponseStatus response;
            // The query has no parameters, so null is passed as the parameter list.
            var dataTable = GetRows(query, null, out response);
            if (response.RequestSuccessful)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    var zalvoviaUserModel = GetInstanceFromDataRow(row);
                    zalvoviaUserModels.ZalvoviaUserModelList.Add(zalvoviaUserModel);
                }
            }
            zalvoviaUserModels.Response = response;
            return zalvoviaUserModels;
        }

        public ZalvoviaUserModel GetZalvoviaUserByID(int id)
        {
            var zalvoviaUserModel = new ZalvoviaUserModel();
            var query = "SELECT * FROM Users WHERE ID = @id";
            var parameters = new List<Parameter>();
            var param = new Parameter("@id", id, SqlDbType.Int);
            parameters.Add(param);
            ResponseStatus response;
            var dataTable = GetRows(query, parameters, out response);
            // The model is filled only when exactly one row matches. Zero or several rows leave a
            // new, unfilled model whose Response can still report success.
            if (response.RequestSuccessful && dataTable.Rows.Count == 1)
            {
                zalvoviaUserModel = GetInstanceFromDataRow(dataTable.Rows[0]);
            }
            zalvoviaUserModel.Response = response;
            return zalvoviaUserModel;
        }

        public ZalvoviaUserModel GetZalvoviaUserByUserName(string userName)
        {
            var zalvoviaUserModel = new ZalvoviaUserModel();
            var query = "SELECT * FROM Users WHERE Username = @username";
            var parameters = new List<Parameter>();
            var param = new Parameter("@username", userName, SqlDbType.VarChar);
            parameters.Add(param);
            ResponseStatus response;
            var dataTable = GetRows(query, parameters, out response);
            // The Username lookup follows the same rule as the ID lookup: zero users, or several
            // with this name, give an unfilled model carrying the query's Response.
            if (response.RequestSuccessful && dataTable.Rows.Count == 1)
            {
                zalvoviaUserModel = GetInstanceFromDataRow(dataTable.Rows[0]);
            }
            zalvoviaUserModel.Response = response;
            return zalvoviaUserModel;
        }
    }
}
