/*
 * Reads links from the ItemLocation table that tie a person of one type (customer, supplier or
 * prospect) to up to two location codes, and returns them as PersonLocationLinkModel objects. The
 * person type given to the constructor sets the ItemType filter value. Through
 * PersonLocationTable, it also picks the location table that is joined in.
 * GetAllPersonLocationLinks builds the SQL text, runs it through the inherited GetRows, and maps
 * each row with the private helpers. When location details are requested, two aliased copies of
 * the location table fill LocationOneModel and LocationTwoModel, and the ResponseStatus from
 * GetRows is attached to the returned collection.
 */
using SeldeMex.General;
using ObroFenSettings.Classes;
using ObveTia.Classes;
using System.Collections.Generic;
using System.Data;

namespace SeldeMex.Relations
{
    public class PersonLocationLinkTable : ZalvoviaTable
    {
        //** attributes ****

        private EnumPersonType _personType;

        //** constructors ****

        public PersonLocationLinkTable(EnumPersonType personType, string dataSetCode) : base(dataSetCode)
        {
            _personType = personType;
        }

        public PersonLocationLinkTable(EnumPersonType personType, ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
            _personType = personType;
        }

        public PersonLocationLinkTable(EnumPersonType personType, ZalvoviaDataSet zalvoviaDataSet, ZalvoviaDBManager dbManager) : 
                                                                        base(zalvoviaDataSet, dbManager)
        {
            _personType = personType;
        }

        //** methods *****
        #region HelperMethods

        private string GetItemTypeValue()
        {
            // A person type not listed in the switch leaves this empty, and the empty string is
            // still sent as the @itemType parameter value.
            string itemType = "";
            switch (_personType)
            {
                case EnumPersonType.Customer:
                    itemType = "Customer";
                    break;
                case EnumPersonType.Supplier:
                    itemType = "Supplier";
                    break;
                case EnumPersonType.Prospect:
                    itemType = "Prospect";
                    break;
            }
            return itemType;
        }

        /// <summary>
        /// ID is read from ItemLocation.Code, which the query aliases as ID, so this mapping only
        /// fits rows shaped by the SELECT in GetAllPersonLocationLinks.
        /// </summary>
        private PersonLocationLinkModel GetInstanceFromRow(DataRow row)
        {
            return new PersonLocationLinkModel()
            {
                ID = TryParseHelper.TryParseInt(row["ID"]),    
                PersonCode = TryParseHelper.TryParseString(row["ItemCode"]),
                LocationOneID = TryParseHelper.TryParseInt(row["LocationOne"]),
                LocationTwoID = TryParseHelper.TryParseInt(row["LocationTwo"])
            };
        }

        /// <summary>
        /// Reads the LocOne* aliases produced by the first LEFT JOIN; these columns exist only when
        /// the query was built with loadPersonLocationInstance set to true.
        /// </summary>
        public PersonLocationModel GetLocationOneInstanceFromDataRow(DataRow row)
        {
            return new PersonLocationModel
            {
                ID = TryParseHelper.TryParseInt(row["LocOneID"].ToString()),
                Description = TryParseHelper.TryParseString(row["LocOneDesc"]),
                LocationType = TryParseHelper.TryParseInt(row["LocOneLocType"].ToString())
            };
        }

        /// <summary>
        /// Reads the LocTwo* aliases of the second LEFT JOIN, under the same precondition as the
        /// LocationOne variant.
        /// </summary>
        public PersonLocationModel GetLocationTwoInstanceFromDataRow(DataRow row)
        {
            return new PersonLocationModel
            {
                ID = TryParseHelper.TryParseInt(row["LocTwoID"].ToString()),
                Description = TryParseHelper.TryParseString(row["LocTwoDesc"]),
                LocationType = TryParseHelper.TryParseInt(row["LocTwoLocType"].ToString())
            };
        }

        #endregion
        #region PublicMethods

        public PersonLocationLinkModels GetAllPersonLocationLinks(bool loadPersonLocationInstance, string personCode = "")
        {
            PersonLocationLinkModels personLocationLinkModels = new PersonLocationLinkModels();

            string sqlCmd;
            List<Parameter> queryParameters;
            Parameter parameter;

            sqlCmd = "SELECT ItemLocation.Code As ID, ItemLocation.ItemCode, ItemLocation.LocationOne, ItemLocation.LocationTwo";

            if (loadPersonLocationInstance)
            {
                // This instance is used here only for its table name, so the join targets the
                // location table that matches _personType.
                PersonLocationTable personLocationTable = new PersonLocationTable(_personType, -1, DataSet);
                string locationTableName = personLocationTable.GetTableName();
                // The same location table is joined twice under aliases TBLOne and TBLTwo so each
                // of the link's two codes resolves on its own; LEFT JOIN keeps links whose code
                // has no matching location.
                sqlCmd += ", TBLOne.Code As LocOneID, TBLOne.Description As LocOneDesc, TBLOne.LocationType As LocOneLocType, " +
                                    "TBLTwo.Code As LocTwoID, TBLTwo.Description As LocTwoDesc, TBLTwo.LocationType As LocTwoLocType " +
                                    "FROM ((ItemLocation LEFT JOIN " + locationTableName + " TBLOne ON ItemLocation.LocationOne = TBLOne.Code) " +
                                            "LEFT JOIN " + locationTableName + " TBLTwo ON ItemLocation.LocationTwo = TBLTwo.Code)";
            }
            else
            {
                sqlCmd += " FROM ItemLocation";
            }
            // Appended after either FROM branch, so both query shapes share the person-type
            // filter.
            sqlCmd += " WHERE ItemLocation.ItemType = @itemType";

            queryParameters = new List<Parameter>();
            parameter = new Parameter("itemType", GetItemTypeValue(), SqlDbType.VarChar);
            queryParameters.Add(parameter);
            // An empty code, the default, skips the ItemCode filter and returns the links of every
            // person of this type.
            if (personCode.Length > 0)
            {
                sqlCmd += " AND ItemLocation.ItemCode = @code";

                parameter = new Parameter("code", personCode, SqlDbType.VarChar);
                queryParameters.Add(parameter);
            }

            DataTable dataTable = GetRows(sqlCmd, queryParameters, out var responseStatus);

            if (responseStatus.RequestSuccessful)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    PersonLocationLinkModel personLocationLinkModel = GetInstanceFromRow(row);

                    if (loadPersonLocationInstance)
                    {
                        // A location ID of 0 is treated as no location, and that location model is
                        // left unset.
                        if (personLocationLinkModel.LocationOneID != 0)
                        {
                            personLocationLinkModel.LocationOneModel = GetLocationOneInstanceFromDataRow(row);
                        }

                        if (personLocationLinkModel.LocationTwoID != 0)
                        {
                            personLocationLinkModel.LocationTwoModel = GetLocationTwoInstanceFromDataRow(row);
                        }
                    }
                    personLocationLinkModels.PersonLocationLinkModelList.Add(personLocationLinkModel);
                }
            } 
            // On a failed query the list stays empty, but the status is still attached so callers
            // can tell a failure apart from no rows.
            personLocationLinkModels.Response = responseStatus;
            return personLocationLinkModels;
        }

        #endregion
    }
}
