/*
 * Reads which status values are linked to persons of one type. Customers and suppliers share the
 * CustSuppStatus link table and are told apart by its Cust column, while prospects use their own
 * link table with no such filter. GetAllPersonStatusLinks builds the query and can LEFT JOIN the
 * status value table named by PersonStatusValueTable, so that each link also carries a
 * PersonStatusValueModel. Rows are mapped by the two private helpers, and the ResponseStatus is
 * returned with the collection.
 */
using System.Collections.Generic;
using System.Data;
using SeldeMex.General;
using ObroFenSettings.Classes;
using ObveTia.Classes;

namespace SeldeMex.Relations
{
    public class PersonStatusLinkTable : ZalvoviaTable
    {
        //** attributes ****

        private EnumPersonType _personType;

        //** constructors ****

        public PersonStatusLinkTable(EnumPersonType personType, string dataSetCode) : base(dataSetCode)
        {
            _personType = personType;
        }

        public PersonStatusLinkTable(EnumPersonType personType, ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
            _personType = personType;
        }

        public PersonStatusLinkTable(EnumPersonType personType, ZalvoviaDataSet zalvoviaDataSet, ZalvoviaDBManager dbManager) :
                                                                        base(zalvoviaDataSet, dbManager)
        {
            _personType = personType;
        }

        //** methods *****

        #region HelperMethods

        private string GetTableName()
        {
            // Customer and Supplier map to the same table; GetAllPersonStatusLinks separates them
            // through the Cust column.
            string tablename = "";
            switch (_personType)
            {
                case EnumPersonType.Customer:
                    tablename = "CustSuppStatus";
                    break;
                case EnumPersonType.Supplier:
                    tablename = "CustSuppStatus";
                    break;
                case EnumPersonType.Prospect:
                    tablename = "ProspStatusLinks";
                    break;
            }
            return tablename;
        }

        /// <summary>
        /// The names read here are query aliases: Code becomes PersonCode, SortOrder becomes
        /// PersonStatusDescID and Status becomes PersonStatusValueID.
        /// </summary>
        private PersonStatusValueLinkModel GetInstanceFromRow(DataRow row)
        {
            return new PersonStatusValueLinkModel()
            {
                PersonCode = TryParseHelper.TryParseString(row["PersonCode"].ToString()),
                PersonStatusDescID = TryParseHelper.TryParseInt(row["PersonStatusDescID"]),
                PersonStatusValueID = TryParseHelper.TryParseInt(row["PersonStatusValueID"]),
                Default = TryParseHelper.TryParseBool(row["Default"]),
            };
        }

        /// <summary>
        /// StatusDesc and StatusColor exist only when the join was included; the description ID
        /// comes from the link table's SortOrder column, not from the status table.
        /// </summary>
        private PersonStatusValueModel GetPersonStatusValueInstanceFromRow(DataRow row)
        {
            return new PersonStatusValueModel()
            {
                ID = TryParseHelper.TryParseInt(row["PersonStatusValueID"].ToString()),
                Description = TryParseHelper.TryParseString(row["StatusDesc"]),
                Color = TryParseHelper.TryParseInt(row["StatusColor"].ToString()),
                PersonStatusDescID = TryParseHelper.TryParseInt(row["PersonStatusDescID"].ToString())
            };
        }

        #endregion
        #region PublicMethods

        public PersonStatusValueLinkModels GetAllPersonStatusLinks(bool loadPersonStatusValueInstance, string personCode = "")
        {
            PersonStatusValueLinkModels personStatusValueLinkModels = new PersonStatusValueLinkModels();
            List<Parameter> queryParameters = new List<Parameter>();
            Parameter parameter;

            // Default is wrapped in brackets because DEFAULT is a reserved word in SQL Server.
            string sqlCmd = "SELECT LinkTable.Code As PersonCode, LinkTable.SortOrder As PersonStatusDescID, " +
                                "LinkTable.Status As PersonStatusValueID, LinkTable.[Default]";

            if(loadPersonStatusValueInstance)
            {
                // The statusDescID of -1 does not matter here, because only GetTableName is
                // called, and it depends solely on the person type.
                PersonStatusValueTable personStatusValueTable = new PersonStatusValueTable(_personType, -1,  DataSet);

                // LEFT JOIN keeps links whose Status has no matching row in the status table; for
                // those, the joined columns come back null.
                sqlCmd += ", StatusTable.Status As StatusDesc, StatusTable.Color As StatusColor " +
                          "FROM " + GetTableName() + " LinkTable LEFT JOIN " + personStatusValueTable.GetTableName() +
                          " StatusTable ON LinkTable.Status = StatusTable.Id";
            }
            else
            {
                sqlCmd += " FROM " + GetTableName()  + " LinkTable";
            }


            // Example: for Supplier, @cust is false and only links with Cust = 0 are returned; for
            // Customer, @cust is true.
            if (_personType != EnumPersonType.Prospect)
            {
                sqlCmd += " WHERE LinkTable.Cust = @cust";
                parameter = new Parameter("cust", _personType == EnumPersonType.Customer, SqlDbType.Bit);
                queryParameters.Add(parameter);

                if (personCode.Length > 0)
                {
                    sqlCmd += " AND LinkTable.Code = @code";
                    parameter = new Parameter("code", personCode, SqlDbType.VarChar);
                    queryParameters.Add(parameter);
                }
            }
            else
            {
                // For prospects, no Cust clause comes first, so the code filter has to open the
                // WHERE itself.
                if (personCode.Length > 0)
                {
                    sqlCmd += " WHERE LinkTable.Code = @code";
                    parameter = new Parameter("code", personCode, SqlDbType.VarChar);
                    queryParameters.Add(parameter);
                }
            }

            DataTable dataTable = GetRows(sqlCmd, queryParameters, out var responseStatus);

            if(responseStatus.RequestSuccessful)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    PersonStatusValueLinkModel ovetimeTypeLinkModel = GetInstanceFromRow(row);
                    // When requested, the status value model is set for every row, including rows
                    // where the join found no match.
                    if(loadPersonStatusValueInstance)
                    {
                        ovetimeTypeLinkModel.PersonStatusValueModelInstance = GetPersonStatusValueInstanceFromRow(row);
                    }
                    personStatusValueLinkModels.PersonStatusValueLinkModelList.Add(ovetimeTypeLinkModel);
                }
            } 
            // The status is attached even when the query fails, and the list is then empty.
            personStatusValueLinkModels.Response = responseStatus;
            return personStatusValueLinkModels;
        }

        #endregion
    }
}
