/*
 * Reads and writes prospect records kept in a ProspectMaster row with a companion ProspectDetails
 * row, using the inherited GetRows and ModifyRows calls with named parameters. Read paths build
 * ProspectModel objects from DataRows and can then attach categories, status descriptions and
 * values, and status and location links fetched through sibling table classes sharing this table's
 * DataSet and DBManager. Saving writes the master row first and only then replaces the details
 * row, so details are never written after a failed master save. New prospects get a code made of
 * three letters from the surname or first name plus a zero-padded counter that is not yet taken.
 * Deleting removes the master row and then the rows in related tables that carry the same code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

using ObroFenSettings.Classes;
using SeldeMex.General;
using ObveTia.Classes;

namespace SeldeMex.Relations
{
    /// <summary>
    /// Table gateway for prospects; every query it issues goes through the base class, and the
    /// helper tables it creates reuse its DataSet and DBManager.
    /// </summary>
    public class ProspectTable : ZalvoviaTable
    {
        /// <summary>
        /// Both constructors set KeepConnectionOpen, and the helper tables created further down set
        /// the same flag before they are used.
        /// </summary>
        public ProspectTable(string dataSetCode) : base(dataSetCode)
        {
            this.KeepConnectionOpen = true;
        }

        public ProspectTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
            this.KeepConnectionOpen = true;
        }

        #region Private Methods

        /// <summary>
        /// fromZalvovia chooses the master table, optionally joined to details. Otherwise only the
        /// details table is read. An empty prospCode returns every row ordered by code, and a
        /// non-empty one filters to that code.
        /// </summary>
        private DataTable GetProspectData(bool fromZalvovia, bool loadDetails, ref ResponseStatus response, string prospCode = "")
        {
            // Stays empty when no code is given, so the query then has no @prospCode placeholder
            // and is sent without parameters.
            List<Parameter> parameters = new List<Parameter>();

            string queryString;

            if (fromZalvovia)
            {
                if (loadDetails)
                {
                    // PM.* and PD.* both contain a Category column, so the details one is also
                    // selected under the alias DetailsCategory, which
                    // GetProspectDetailsInstanceFromDataRow looks for. Because of the LEFT JOIN, a
                    // prospect with no details row still appears, with null detail columns, and a
                    // prospect with more than one details row appears more than once.
                    queryString = "SELECT PM.*, PD.*, PD.Category AS DetailsCategory FROM ProspectMaster PM LEFT JOIN ProspectDetails PD ON PM.Number = PD.ProspCode";
                }
                else
                {
                    queryString = "SELECT * FROM ProspectMaster PM";
                }

                // Only one of WHERE or ORDER BY is appended: a single-code lookup needs no
                // ordering, and an unfiltered read is returned sorted by Number.
                if (prospCode.Length > 0)
                {
                    queryString = queryString + " WHERE PM.Number = @prospCode";
                }
                else
                {
                    queryString = queryString + " ORDER BY PM.Number";
                }
            }
            else
            {
                // The details-only branch ignores loadDetails; it is used by
                // LoadAllProspectDetails and GetAllProspectDetails to read every details row and
                // match it to prospects in memory.
                queryString = "SELECT * FROM ProspectDetails";

                if (prospCode.Length > 0)
                {
                    queryString = queryString + " WHERE ProspCode = @prospCode";
                }
                else
                {
                    queryString = queryString + " ORDER BY ProspCode";
                }
            }


            // The parameter is added only when the query text contains @prospCode, so the query
            // text and the parameter list always agree.
            if (prospCode.Length > 0)
            {
                Parameter param = new Parameter("prospCode", prospCode, System.Data.SqlDbType.VarChar);
                parameters.Add(param);
            }

            return GetRows(queryString, parameters, out response);
        }

        /// <summary>
        /// Lightweight read used only to collect existing codes for code generation: master table
        /// only, ordered by Number, with a null parameter list.
        /// </summary>
        private DataTable GetProspectDataMinimal(ref ResponseStatus response)
        {

            string queryString = "SELECT * FROM ProspectMaster PM ORDER BY PM.Number";

            return GetRows(queryString, null, out response);
        }

        /// <summary>
        /// Maps only the master columns. Address1 to Address5 and DAddress1 to DAddress5 are
        /// appended in order, so index 0 of Address holds Address1, and each list grows by five
        /// entries for every call on the same model.
        /// </summary>
        private ProspectModel GetProspectInstanceFromDataRow(DataRow row)
        {
            ProspectModel prospectModel = new ProspectModel();
            prospectModel.Code = TryParseHelper.TryParseString(row["Number"]);
            prospectModel.Description = TryParseHelper.TryParseString(row["Description"]);
            prospectModel.Cellphone = TryParseHelper.TryParseString(row["Cellphone"]);
            prospectModel.Telephone = TryParseHelper.TryParseString(row["Telephone"]);
            prospectModel.Fax = TryParseHelper.TryParseString(row["Fax"]);
            prospectModel.Email = TryParseHelper.TryParseString(row["Email"]);
            prospectModel.Category = TryParseHelper.TryParseInt(row["Category"]);

            for (int i = 0; i < 5; i++)
            {
                prospectModel.Address.Add(TryParseHelper.TryParseString(row["Address" + (i + 1).ToString()]));
                prospectModel.DeliveryAddress.Add(TryParseHelper.TryParseString(row["DAddress" + (i + 1).ToString()]));
            }

            return prospectModel;
        }

        /// <summary>
        /// Copies only Number and Description, which is enough for GenerateNewProspectCode's
        /// existence checks.
        /// </summary>
        private ProspectModelMinimal GetProspectMinimalInstanceFromDataRow(DataRow row)
        {
            ProspectModelMinimal prospectModel = new ProspectModelMinimal();
            prospectModel.Code = TryParseHelper.TryParseString(row["Number"]);
            prospectModel.Description = TryParseHelper.TryParseString(row["Description"]);

            return prospectModel;
        }

        /// <summary>
        /// A failed query is not reported to the caller; it just yields an empty list, which makes
        /// GenerateNewProspectCode fall back to prefix plus "001".
        /// </summary>
        private List<ProspectModelMinimal> GetAllProspectsMinimal()
        {
            List<ProspectModelMinimal> prospects = new List<ProspectModelMinimal>();

            ResponseStatus responseStatus = new ResponseStatus();

            DataTable prospectData = GetProspectDataMinimal(ref responseStatus);

            if (responseStatus.RequestSuccessful)
            {
                foreach (DataRow row in prospectData.Rows)
                {
                    ProspectModelMinimal prospectModel = GetProspectMinimalInstanceFromDataRow(row);

                    prospects.Add(prospectModel);
                }
            }

            return prospects;
        }

        /// <summary>
        /// Replaces any existing ProspectDetailsInstance with a new object. ProspCode is copied
        /// from the model, not read from the row, so the model's Code must already be set;
        /// GetAllProspectDetails sets it before calling this.
        /// </summary>
        private void GetProspectDetailsInstanceFromDataRow(DataRow row, ProspectModel prospectModel)
        {
            prospectModel.ProspectDetailsInstance = new ProspectDetailsRelations();

            prospectModel.ProspectDetailsInstance.ProspCode = prospectModel.Code;
            prospectModel.ProspectDetailsInstance.IDNumber = TryParseHelper.TryParseString(row["IdNumber"]);
            prospectModel.ProspectDetailsInstance.FirstContactDate = TryParseHelper.TryParseDate(row["FirstContactDate"]);
            prospectModel.ProspectDetailsInstance.FirstContactUserID = TryParseHelper.TryParseInt(row["FirstContactUserId"]);
            prospectModel.ProspectDetailsInstance.Website = TryParseHelper.TryParseString(row["Website"]);
            prospectModel.ProspectDetailsInstance.LocationWWW = TryParseHelper.TryParseString(row["LocationWWW"]);
            prospectModel.ProspectDetailsInstance.LocationPath = TryParseHelper.TryParseString(row["LocationPath"]);
            // A row from the joined query carries the details Category under DetailsCategory,
            // while a row from the details-only query has it as plain Category. This check picks
            // whichever column the row's table actually has.
            prospectModel.ProspectDetailsInstance.Category = TryParseHelper.TryParseInt(row.Table.Columns.Contains("DetailsCategory") ? row["DetailsCategory"] : row["Category"]);
            prospectModel.ProspectDetailsInstance.EmailSMSOption = TryParseHelper.TryParseInt(row["EmailSMSOption"]);
            prospectModel.ProspectDetailsInstance.Unsubscribe = TryParseHelper.TryParseBool(row["Unsubscribe"]);
            // The column name FlagedUser is spelled this way in the table; the same spelling is
            // used by the INSERT in SaveProspectDetails.
            prospectModel.ProspectDetailsInstance.FlaggedUser = TryParseHelper.TryParseString(row["FlagedUser"]);
            prospectModel.ProspectDetailsInstance.FlagPriority = TryParseHelper.TryParseInt(row["FlagPriority"]);
            prospectModel.ProspectDetailsInstance.Coordinates = TryParseHelper.TryParseString(row["Coordinates"]);
            prospectModel.ProspectDetailsInstance.ProspFlagStageID = TryParseHelper.TryParseInt(row["ProspFlagStageID"]);
            prospectModel.ProspectDetailsInstance.ProspFlagStageIDMulti = TryParseHelper.TryParseString(row["ProspFlagStageIDMulti"]);
            prospectModel.ProspectDetailsInstance.IsInactive = TryParseHelper.TryParseBool(row["IsInactive"]);
        }

        /// <summary>
        /// Always leaves ProspectCategoryModelList non-null: the loaded list on success, otherwise
        /// an empty list. LoadLinkedObjectInstances reads its Count, so this must run before it.
        /// </summary>
        private void LoadProspectCategories(ProspectModels prospectModels)
        {
            ProspectCategoryTable prospCatTable = new ProspectCategoryTable(DataSet, DBManager);
            prospCatTable.KeepConnectionOpen = true;

            ProspectCategoryModels prospCatModels = prospCatTable.GetAllProspectCategories();

            if (prospCatModels.Response.RequestSuccessful)
            {
                prospectModels.ProspectCategoryModelList = prospCatModels.ProspectCategoryModelList;
            }
            else
            {
                prospectModels.ProspectCategoryModelList = new List<ProspectCategoryModel>();
            }

            prospCatTable.CloseConnection();
        }

        /// <summary>
        /// Used for single-prospect reads instead of loading every category. On failure
        /// CategoryInstance keeps whatever value it had.
        /// </summary>
        private void LoadSingleProspectCategory(ProspectModel prospectModel)
        {
            ProspectCategoryTable prospCatTable = new ProspectCategoryTable(DataSet, DBManager);
            prospCatTable.KeepConnectionOpen = true;

            ProspectCategoryModel prospCat = prospCatTable.GetProspectCategoryByID(prospectModel.Category);

            if (prospCat.Response.RequestSuccessful)
            {
                prospectModel.CategoryInstance = prospCat;
                // Clears the nested Response on the attached category, leaving the prospect's own
                // Response as the only status on the returned object.
                prospectModel.CategoryInstance.Response = null;
            }
        }

        /// <summary>
        /// Fetches status links for all prospects at once, and LoadLinkedObjectInstances splits
        /// them by code. A failed load gives an empty list, so no prospect receives links.
        /// </summary>
        private List<PersonStatusValueLinkModel> GetPersonStatusValueLinks()
        {
            List<PersonStatusValueLinkModel> retList = new List<PersonStatusValueLinkModel>();

            PersonStatusLinkTable prospStatusValLinkTable = new PersonStatusLinkTable(EnumPersonType.Prospect, DataSet, DBManager);
            prospStatusValLinkTable.KeepConnectionOpen = true;

            PersonStatusValueLinkModels prospStatusValLinks = prospStatusValLinkTable.GetAllPersonStatusLinks(true, "");

            if (prospStatusValLinks.Response.RequestSuccessful)
            {
                retList = prospStatusValLinks.PersonStatusValueLinkModelList;
            }

            return retList;
        }

        /// <summary>
        /// Same pattern as GetPersonStatusValueLinks, for location links: all prospects in one
        /// read, an empty list on failure.
        /// </summary>
        private List<PersonLocationLinkModel> GetPersonLocationLinks()
        {
            List<PersonLocationLinkModel> retList = new List<PersonLocationLinkModel>();

            PersonLocationLinkTable prospLocationLinkTable = new PersonLocationLinkTable(EnumPersonType.Prospect, DataSet, DBManager);
            prospLocationLinkTable.KeepConnectionOpen = true;

            PersonLocationLinkModels prospLocationLinks = prospLocationLinkTable.GetAllPersonLocationLinks(true, "");

            if (prospLocationLinks.Response.RequestSuccessful)
            {
                retList = prospLocationLinks.PersonLocationLinkModelList;
            }

            return retList;
        }

        private ResponseStatus SaveProspectMaster(ProspectModel prospectModel, string code)
        {
            List<Parameter> parameters = new List<Parameter>();

            string queryString;

            // New Cust
            if (prospectModel.Code.Length == 0)
            {
                // The INSERT writes only master columns; details are written separately by
                // SaveProspectDetails once this statement succeeds.
                queryString = "INSERT INTO ProspectMaster ([Number], Description, Address1, Address2, Address3, Address4, Address5, DAddress1, DAddress2, DAddress3, DAddress4, DAddress5, CellPhone, Telephone, Fax, Email, Category) VALUES (@code, @desc, @address1, @address2, @address3, @address4, @address5, @delivery1, @delivery2, @delivery3, @delivery4, @delivery5, @cell, @telephone, @fax, @email, @category)";
            }
            else
            {
                // Update Cust
                queryString = "UPDATE ProspectMaster SET Description = @desc, Address1 = @address1, Address2 = @address2, Address3 = @address3, Address4 = @address4, Address5 = @address5, DAddress1 = @delivery1, DAddress2 = @delivery2, DAddress3 = @delivery3, DAddress4 = @delivery4, DAddress5 = @delivery5, CellPhone = @cell, Telephone = @telephone, Fax = @fax, Email = @email, Category = @category WHERE Number = @code";
            }

            Parameter param = new Parameter("code", code, System.Data.SqlDbType.VarChar);
            parameters.Add(param);            

            // An empty Description is built from the name parts and written back onto the model.
            // For example, FirstName "Ann" and Surname "Lee" give "Ann Lee", and Surname "Lee"
            // alone gives "Lee". If both are empty, the description stays empty.
            if (prospectModel.Description.Length == 0)
            {
                if (prospectModel.FirstName.Length > 0) prospectModel.Description = prospectModel.FirstName;
                if (prospectModel.Surname.Length > 0)
                {
                    if (prospectModel.Description.Length > 0)
                    {
                        prospectModel.Description = prospectModel.Description + " " + prospectModel.Surname;

                    }
                    else
                    {
                        prospectModel.Description = prospectModel.Surname;
                    }
                }
            }

            param = new Parameter("desc", prospectModel.Description, System.Data.SqlDbType.VarChar);
            parameters.Add(param);

            // All ten address placeholders always get a parameter. Missing list entries become
            // empty strings, so a model with two addresses stores "" in Address3 to Address5.
            for (int i = 0; i < 5; i++)
            {
                if (prospectModel.Address.Count > i)
                {
                    param = new Parameter("address" + (i + 1).ToString(), prospectModel.Address[i], System.Data.SqlDbType.VarChar);
                }
                else
                {
                    param = new Parameter("address" + (i + 1).ToString(), "", System.Data.SqlDbType.VarChar);
                }
                parameters.Add(param);

                if (prospectModel.DeliveryAddress.Count > i)
                {
                    param = new Parameter("delivery" + (i + 1).ToString(), prospectModel.DeliveryAddress[i], System.Data.SqlDbType.VarChar);
                }
                else
                {
                    param = new Parameter("delivery" + (i + 1).ToString(), "", System.Data.SqlDbType.VarChar);
                }
                parameters.Add(param);
            }

            param = new Parameter("category", prospectModel.Category, System.Data.SqlDbType.Int);
            parameters.Add(param);

            param = new Parameter("cell", prospectModel.Cellphone, System.Data.SqlDbType.VarChar);
            parameters.Add(param);

            param = new Parameter("email", prospectModel.Email, System.Data.SqlDbType.VarChar);
            parameters.Add(param);

            param = new Parameter("fax", prospectModel.Fax, System.Data.SqlDbType.VarChar);
            parameters.Add(param);

            param = new Parameter("telephone", prospectModel.Telephone, System.Data.SqlDbType.VarChar);
            parameters.Add(param);

            // The returned status is the caller's only signal; both public save methods stop
            // before writing details when it reports failure.
            return ModifyRows(queryString, parameters);
        }

        /// <summary>
        /// Replaces the details row by deleting all rows for the code and inserting one new row.
        /// This keeps at most one details row per code after a save, which the joined read relies
        /// on for one row per prospect.
        /// </summary>
        private void SaveProspectDetails(string code, ProspectDetailsRelations prospectDetails)
        {
            string queryString = "DELETE FROM ProspectDetails WHERE ProspCode = @code";


            List<Parameter> parameters = new List<Parameter>();
            Parameter param = new Parameter("code", code, System.Data.SqlDbType.VarChar);
            // The list is reused for the INSERT that follows, so this "code" parameter also
            // supplies @code there and is not added again.
            parameters.Add(param);

            ModifyRows(queryString, parameters);


            // After the DELETE, further parameters are appended to the same list, so the INSERT
            // receives @code and the sixteen values in a single list.
            queryString = "INSERT INTO ProspectDetails (ProspCode, IdNumber, FirstContactDate, FirstContactUserId, Website, LocationWWW, LocationPath, Category, EmailSMSOption, Unsubscribe, FlagedUser, FlagPriority, Coordinates, ProspFlagStageID, ProspFlagStageIDMulti, IsInactive) VALUES (@code, @idNumber, @firstContactDate, @firstContactUserId, @website, @locationWWW, @locationPath, @category, @emailSMSOption, @unsubscribe, @flaggedUser, @flagPriority, @coordinates, @prospFlagStageID, @prospFlagStageIDMulti, @isInactive)";

            param = new Parameter("idNumber", prospectDetails.IDNumber, System.Data.SqlDbType.VarChar);
            parameters.Add(param);

            param = new Parameter("firstContactDate", prospectDetails.FirstContactDate, System.Data.SqlDbType.DateTime);
            parameters.Add(param);

            param = new Parameter("firstContactUserId", prospectDetails.FirstContactUserID, System.Data.SqlDbType.Int);
            parameters.Add(param);

            param = new Parameter("website", prospectDetails.Website, System.Data.SqlDbType.VarChar);
            parameters.Add(param);

            // Empty strings and non-positive numbers in the optional fields below are stored as
            // database nulls rather than "" or 0. For example, Category 0 and FlagPriority -1 both
            // become NULL, while EmailSMSOption and the two bit fields are written as they are.
            if (prospectDetails.LocationWWW.Length > 0)
            {
                param = new Parameter("locationWWW", prospectDetails.LocationWWW, System.Data.SqlDbType.VarChar);
                parameters.Add(param);
            }
            else
            {
                param = new Parameter("locationWWW", null, System.Data.SqlDbType.VarChar);
                parameters.Add(param);
            }

            if (prospectDetails.LocationPath.Length > 0)
            {
                param = new Parameter("locationPath", prospectDetails.LocationPath, System.Data.SqlDbType.VarChar);
                parameters.Add(param);
            }
            else
            {
                param = new Parameter("locationPath", null, System.Data.SqlDbType.VarChar);
                parameters.Add(param);
            }

            if (prospectDetails.Category > 0)
            {
                param = new Parameter("category", prospectDetails.Category, System.Data.SqlDbType.Int);
                parameters.Add(param);
            }
            else
            {
                param = new Parameter("category", null, System.Data.SqlDbType.Int);
                parameters.Add(param);
            }

            param = new Parameter("emailSMSOption", prospectDetails.EmailSMSOption, System.Data.SqlDbType.Int);
            parameters.Add(param);

            param = new Parameter("unsubscribe", prospectDetails.Unsubscribe, System.Data.SqlDbType.Bit);
            parameters.Add(param);

            if (prospectDetails.FlaggedUser.Length > 0)
            {
                param = new Parameter("flaggedUser", prospectDetails.FlaggedUser, System.Data.SqlDbType.VarChar);
                parameters.Add(param);
            }
            else
            {
                param = new Parameter("flaggedUser", null, System.Data.SqlDbType.VarChar);
                parameters.Add(param);
            }

            if (prospectDetails.FlagPriority > 0)
            {
                param = new Parameter("flagPriority", prospectDetails.FlagPriority, System.Data.SqlDbType.Int);
                parameters.Add(param);
            }
            else
            {
                param = new Parameter("flagPriority", null, System.Data.SqlDbType.Int);
                parameters.Add(param);
            }

            param = new Parameter("coordinates", prospectDetails.Coordinates, System.Data.SqlDbType.VarChar);
            parameters.Add(param);

            if (prospectDetails.ProspFlagStageID > 0)
            {
                param = new Parameter("prospFlagStageID", prospectDetails.ProspFlagStageID, System.Data.SqlDbType.Int);
                parameters.Add(param);
            }
            else
            {
                param = new Parameter("prospFlagStageID", null, System.Data.SqlDbType.Int);
                parameters.Add(param);
            }

            if (prospectDetails.ProspFlagStageIDMulti.Length > 0)
            {
                param = new Parameter("prospFlagStageIDMulti", prospectDetails.ProspFlagStageIDMulti, System.Data.SqlDbType.VarChar);
                parameters.Add(param);
            }
            else
            {
                param = new Parameter("prospFlagStageIDMulti", null, System.Data.SqlDbType.VarChar);
                parameters.Add(param);
            }

            param = new Parameter("isInactive", prospectDetails.IsInactive, System.Data.SqlDbType.Bit);
            parameters.Add(param);

            ResponseStatus insertResponse = ModifyRows(queryString, parameters);

            // Failure is raised as an exception, not returned. SaveNewProspect and UpdateProspect
            // catch it and copy its message into their response.
            if (!insertResponse.RequestSuccessful)
            {
                throw new Exception("Error saving prospect details: " + insertResponse.ResponseError);
            }
        }

        /// <summary>
        /// Always leaves PersonStatusDescModelList non-null, with an empty list when the load
        /// fails.
        /// </summary>
        private void LoadPersonStatusDescriptions(ProspectModels prospectModels)
        {
            PersonStatusDescTable prospectStatusDescTable = new PersonStatusDescTable(EnumPersonType.Prospect, DataSet, DBManager);
            prospectStatusDescTable.KeepConnectionOpen = true;

            PersonStatusDescModels prospectStatusDescModels = prospectStatusDescTable.GetAllPersonStatusDescriptions();

            if (prospectStatusDescModels.Response.RequestSuccessful)
            {
                prospectModels.PersonStatusDescModelList = prospectStatusDescModels.PersonStatusDescModelList;
            }
            else
            {
                prospectModels.PersonStatusDescModelList = new List<PersonStatusDescModel>();
            }
        }

        /// <summary>
        /// Public, unlike the other loaders, but follows the same pattern: a failed load leaves an
        /// empty PersonStatusValueModelList.
        /// </summary>
        public void LoadPersonStatusValues(ProspectModels prospectModels)
        {            
            PersonStatusValueTable prospectStatusValueTable = new PersonStatusValueTable(EnumPersonType.Prospect, -1, DataSet, DBManager);
            prospectStatusValueTable.KeepConnectionOpen = true;

            PersonStatusValueModels prospectStatusValueModels = prospectStatusValueTable.GetAllPersonStatusValues();

            if (prospectStatusValueModels.Response.RequestSuccessful)
            {
                prospectModels.PersonStatusValueModelList = prospectStatusValueModels.PersonStatusValueModelList;
            }
            else
            {
                prospectModels.PersonStatusValueModelList = new List<PersonStatusValueModel>();
            }
        }

        /// <summary>
        /// Joins the reference data to each prospect in memory. Categories match when the category
        /// Code parses to the prospect's integer Category. Links match on code after trimming and
        /// lower-casing both sides, so " smi001" and "SMI001" are the same. When a source list is
        /// empty, the prospect's property is left as it was.
        /// </summary>
        private void LoadLinkedObjectInstances(ProspectModels prospectModels)
        {
            List<PersonStatusValueLinkModel> prospStatusValLinks = GetPersonStatusValueLinks();
            List<PersonLocationLinkModel> prospLocationLinks = GetPersonLocationLinks();

            foreach (ProspectModel prospectModel in prospectModels.ProspectModelList)
            {
                if (prospectModels.ProspectCategoryModelList.Count > 0)
                {
                    // Find returns null when no category code matches, so a prospect with an
                    // unknown category ends up with a null CategoryInstance.
                    prospectModel.CategoryInstance = prospectModels.ProspectCategoryModelList.Find(c => TryParseHelper.TryParseInt(c.Code) == prospectModel.Category);
                }

                if (prospStatusValLinks.Count > 0)
                {
                    prospectModel.PersonStatusValueLinks = prospStatusValLinks.Where(c => c.PersonCode.Trim().ToLower() == prospectModel.Code.Trim().ToLower()).ToList();
                }

                if (prospLocationLinks.Count > 0)
                {
                    prospectModel.PersonLocationLinks = prospLocationLinks.Where(c => c.PersonCode.Trim().ToLower() == prospectModel.Code.Trim().ToLower()).ToList();
                }
            }
        }

        /// <summary>
        /// Counts up from 001 until the code is free among existing prospects, comparing
        /// upper-cased and trimmed codes. For example, with prefix "SMI", existing codes "SMI001"
        /// and "smi002" give "SMI003". Beyond 999, ToString("000") yields four digits, such as
        /// "SMI1000".
        /// </summary>
        private string GenerateNewProspectCode(string codePrefix)
        {
            List<ProspectModelMinimal> prospects = GetAllProspectsMinimal();

            string codeNum = "001";

            int codeCurrent = 1;

            string prospCode = codePrefix + codeNum;

            // The outer Count and null checks only skip work; the while loop alone would produce
            // the same result.
            if (prospects.Count > 0)
            {
                // Check if code exists
                ProspectModelMinimal matchingProsp = prospects.Find(c => c.Code.ToUpper().Trim() == prospCode.ToUpper().Trim());

                if (matchingProsp != null)
                {
                    while (matchingProsp != null)
                    {
                        codeCurrent++;
                        codeNum = codeCurrent.ToString("000");
                        prospCode = codePrefix + codeNum;

                        matchingProsp = prospects.Find(c => c.Code.ToUpper().Trim() == prospCode.ToUpper().Trim());
                    }
                }
            }

            return prospCode;
        }

        /// <summary>
        /// Looks for another prospect's details row that has the same ID number. Rows whose
        /// ProspCode matches the given code through NOT LIKE are excluded, so the prospect's own
        /// row does not count. A failed query reports false.
        /// </summary>
        private bool IDNumberExists(string prospectCode, string idNumber)
        {
            bool retVal = false;

            ResponseStatus responseStatus;
            string queryString = "SELECT ProspCode FROM ProspectDetails WHERE IdNumber = @idNumber AND ProspCode NOT LIKE @code";

            List<Parameter> parameters = new List<Parameter>();
            Parameter param = new Parameter("idNumber", idNumber, System.Data.SqlDbType.VarChar);
            parameters.Add(param);

            param = new Parameter("code", prospectCode, System.Data.SqlDbType.VarChar);
            parameters.Add(param);

            DataTable prospectData = GetRows(queryString, parameters, out responseStatus);

            if (responseStatus.RequestSuccessful && prospectData.Rows.Count > 0)
            {
                retVal = true;
            }

            return retVal;
        }
        #endregion

        /// <summary>
        /// Reads every master row, optionally with its joined details. loadLinkedObjects then loads
        /// categories, status descriptions and values, and distributes links. These helpers run
        /// only after all models exist, because LoadLinkedObjectInstances iterates
        /// ProspectModelList.
        /// </summary>
        public ProspectModels GetAllProspects(bool loadDetails, bool loadLinkedObjects)
        {
            ProspectModels prospectModels = new ProspectModels();

            ResponseStatus responseStatus = new ResponseStatus();

            DataTable pospectData = GetProspectData(true, loadDetails, ref responseStatus);

            if (responseStatus.RequestSuccessful)
            {
                foreach (DataRow row in pospectData.Rows)
                {
                    // With loadDetails, the same joined row supplies both the master fields and
                    // the details fields.
                    ProspectModel prospectModel = GetProspectInstanceFromDataRow(row);

                    if (loadDetails)
                    {
                        GetProspectDetailsInstanceFromDataRow(row, prospectModel);
                    }

                    prospectModels.ProspectModelList.Add(prospectModel);
                }

                if (loadLinkedObjects)
                {
                    LoadProspectCategories(prospectModels);
                    LoadPersonStatusDescriptions(prospectModels);
                    LoadPersonStatusValues(prospectModels);

                    LoadLinkedObjectInstances(prospectModels);
                }
            }

            // The status is attached whether or not the read succeeded. On failure
            // ProspectModelList remains as the new ProspectModels left it.
            prospectModels.Response = responseStatus;

            return prospectModels;
        }

        /// <summary>
        /// Uses the same query as GetAllProspects filtered by code and keeps only the first row. If
        /// no row matches, the caller receives a fresh ProspectModel carrying just the response.
        /// loadLinkedObjects here attaches only the category.
        /// </summary>
        public ProspectModel GetProspectByCode(string code, bool loadDetails, bool loadLinkedObjects)
        {
            ProspectModel retProspect = new ProspectModel();

            ResponseStatus responseStatus = new ResponseStatus();

            DataTable prospectData = GetProspectData(true, loadDetails, ref responseStatus, code);

            if (responseStatus.RequestSuccessful && prospectData.Rows.Count > 0)
            {
                retProspect = GetProspectInstanceFromDataRow(prospectData.Rows[0]);

                if (loadDetails)
                {
                    GetProspectDetailsInstanceFromDataRow(prospectData.Rows[0], retProspect);
                }

                if (loadLinkedObjects)
                {
                    LoadSingleProspectCategory(retProspect);
                }
            }

            retProspect.Response = responseStatus;

            return retProspect;
        }

        /// <summary>
        /// Reads every ProspectDetails row, not only those for the prospects passed in, and
        /// attaches each row to the model whose Code is exactly equal to the row's ProspCode; the
        /// comparison is case-sensitive. Details rows with no matching model are skipped, and
        /// models with no details row keep their current ProspectDetailsInstance.
        /// </summary>
        public void LoadAllProspectDetails(ProspectModels prospectModels)
        {
            ResponseStatus responseStatus = new ResponseStatus();

            DataTable pospectData = GetProspectData(false, true, ref responseStatus);

            if (responseStatus.RequestSuccessful)
            {
                foreach (DataRow detailsRow in pospectData.Rows)
                {
                    ProspectModel prospectModel = prospectModels.ProspectModelList.Find(c => c.Code == TryParseHelper.TryParseString(detailsRow["ProspCode"].ToString()));

                    if (prospectModel != null)
                    {
                        GetProspectDetailsInstanceFromDataRow(detailsRow, prospectModel);
                    }
                }
            }
        }

        /// <summary>
        /// Returns one bare model per details row, carrying only Code and the details; master
        /// fields are not read. The list is empty if the query fails.
        /// </summary>
        public List<ProspectModel> GetAllProspectDetails()
        {
            List<ProspectModel> prospectModels = new List<ProspectModel>();

            ResponseStatus responseStatus = new ResponseStatus();

            DataTable pospectData = GetProspectData(false, true, ref responseStatus);

            if (responseStatus.RequestSuccessful)
            {
                foreach (DataRow detailsRow in pospectData.Rows)
                {
                    ProspectModel prospectModel = new ProspectModel();
                    prospectModel.Code = TryParseHelper.TryParseString(detailsRow["ProspCode"].ToString());

                    GetProspectDetailsInstanceFromDataRow(detailsRow, prospectModel);

                    prospectModels.Add(prospectModel);
                }
            }

            return prospectModels;
        }

        /// <summary>
        /// Paged listing delegated to ProspectListRelations.LoadPaged, followed by details and
        /// linked data loaded here. Outcome reporting differs from the other reads: success is
        /// decided at the end by whether ResponseError is empty, so an empty page or any caught
        /// exception marks the response as unsuccessful.
        /// </summary>
        public ProspectModels GetAllRelationsProspects(ZalvoviaDataSet zalvoviaDataSet
            , int pageSize = 0
            , string searchValue = ""
            , int searchType = -1
            , string lastValue = ""
            , List<int> categoryFilters = null
            , int activeStateFilter = 0
            , int statusOneFilter = -1
            , int statusTwoFilter = -1
            , int statusThreeFilter = -1)
        {
            ProspectModels prospectModels = new ProspectModels();

            ResponseStatus responseStatus = new ResponseStatus();

            try
            {

                // "none" is treated as no search, as is any negative searchType, whatever the
                // text. For example, ("none", 2) and ("abc", -1) both search for "". Otherwise the
                // value is upper-cased and trimmed before paging.
                if (searchValue == "none" || searchType < 0)
                {
                    searchValue = "";
                }
                else
                {
                    searchValue = searchValue.ToUpper().Trim();
                }

                // lastValue is the paging cursor and is dropped when pageSize is not positive. For
                // example, pageSize 0 with lastValue "smi003" becomes "", with pageSize 20, which
                // returns the first page.
                if (lastValue == "none" || pageSize <= 0)
                {
                    lastValue = "";
                }
                else
                {
                    lastValue = lastValue.ToUpper().Trim();
                }

                if (pageSize <= 0)
                {
                    pageSize =20;
                }

                ProspectListRelations prospectListRelations = new ProspectListRelations(this.DataSet);
                List<ProspectModel> prospectLedgers = prospectListRelations.LoadPaged(pageSize
                    , searchValue
                    , searchType
                    , lastValue
                    , activeStateFilter
                    , categoryFilters
                    , statusOneFilter
                    , statusTwoFilter
                    , statusThreeFilter);

                if (prospectLedgers.Count > 0)
                {
                    foreach (ProspectModel prospectLedger in prospectLedgers)
                    {
                        prospectModels.ProspectModelList.Add(prospectLedger);
                    }

                    // Runs only when the page has rows; it attaches details to the paged models by
                    // exact code.
                    LoadAllProspectDetails(prospectModels);

                    prospectModels.ServerPageSize = pageSize;
                    prospectModels.LastPage = prospectListRelations.LastPage;
                }
                else
                {
                    // An empty page is reported as an error and also flagged as the last page, so
                    // a caller's paging loop ends.
                    responseStatus.ResponseError = "No prospects found.";
                    prospectModels.LastPage = true;
                }

                // Reference lists and links are loaded even for an empty page, so the returned
                // object still carries categories, descriptions and values.
                LoadProspectCategories(prospectModels);
                LoadPersonStatusDescriptions(prospectModels);
                LoadPersonStatusValues(prospectModels);

                LoadLinkedObjectInstances(prospectModels);

                prospectListRelations.CloseConnection();
            }
            catch(Exception ex)
            {
                responseStatus.ResponseError = "Error loading prospects: " + ex.Message;
            }

            // The only place RequestSuccessful is set in this method; it is true exactly when no
            // error message was recorded above.
            responseStatus.RequestSuccessful = responseStatus.ResponseError.Length == 0;           
            prospectModels.Response = responseStatus;

            return prospectModels;
        }

        /// <summary>
        /// Generates a code, inserts the master row, then writes the details row. NewRecordCode is
        /// set whenever the master insert succeeded, even if the details save then failed, because
        /// the master row is already stored under that code.
        /// </summary>
        public ResponseStatus SaveNewProspect(ProspectModel prospectModel)
        {
            ResponseStatus responseStatus = new ResponseStatus();

            string prospCodePrefix = "";

            string surname = "";

            // The surname is preferred, then the first name. Only A to Z letters after
            // upper-casing count, up to three of them. For example, "O'Brien" gives "OBR", and
            // accented letters are skipped.
            if (prospectModel.Surname.Length > 0)
            {
                surname = prospectModel.Surname.ToUpper();
            }
            else if (prospectModel.FirstName.Length > 0)
            {
                surname = prospectModel.FirstName.ToUpper();
            }

            if (surname.Length > 0)
            {
                foreach (char c in surname.ToCharArray())
                {
                    if (c >= 'A' && c <= 'Z')
                    {
                        prospCodePrefix = prospCodePrefix + c.ToString();
                    }

                    if (prospCodePrefix.Length >= 3)
                    {
                        break;
                    }
                }
            }

            // Short prefixes are padded with 'A': "Li" becomes "LIA", and a prospect with no
            // usable name letters gets "AAA".
            if (prospCodePrefix.Length < 3)
            {
                prospCodePrefix = prospCodePrefix.PadRight(3, 'A');
            }

            string prospCode = GenerateNewProspectCode(prospCodePrefix);

            // GenerateNewProspectCode always returns prefix plus digits, so this check is true on
            // every path shown here.
            if (prospCode.Length > 0)
            {
                // Save prospect master and get the response status
                responseStatus = SaveProspectMaster(prospectModel, prospCode);

                if (responseStatus.RequestSuccessful)
                {
                    // A prospect saved without details still gets an empty details row under the
                    // new code, because SaveProspectDetails runs in both branches.
                    if (prospectModel.ProspectDetailsInstance == null)
                    {
                        prospectModel.ProspectDetailsInstance = new ProspectDetailsRelations();
                        prospectModel.ProspectDetailsInstance.ProspCode = prospCode;
                    }
                    else
                    {
                        // An ID number already used by a different prospect is blanked silently
                        // rather than rejecting the save, and the cleared value is also visible on
                        // the caller's model.
                        if (prospectModel.ProspectDetailsInstance.IDNumber.Length > 0 && IDNumberExists(prospCode, prospectModel.ProspectDetailsInstance.IDNumber))
                        {
                            prospectModel.ProspectDetailsInstance.IDNumber = "";
                        }
                    }

                    try
                    {
                        SaveProspectDetails(prospCode, prospectModel.ProspectDetailsInstance);
                    }
                    catch (Exception ex)
                    {
                        responseStatus.ResponseError = ex.Message;
                        responseStatus.RequestSuccessful = false;
                    }

                    responseStatus.NewRecordCode = prospCode;
                }
            }
            else
            {
                responseStatus.ResponseError = "Prospect Code generation failed.";
            }

            return responseStatus;
        }

        /// <summary>
        /// Same sequence as SaveNewProspect but keyed by the model's existing Code. The master save
        /// takes the UPDATE branch because Code is non-empty, and the details row is then deleted
        /// and re-inserted.
        /// </summary>
        public ResponseStatus UpdateProspect(ProspectModel prospectModel)
        {
            ResponseStatus responseStatus = SaveProspectMaster(prospectModel, prospectModel.Code);

            if (responseStatus.RequestSuccessful)
            {
                if (prospectModel.ProspectDetailsInstance == null)
                {
                    prospectModel.ProspectDetailsInstance = new ProspectDetailsRelations();
                    prospectModel.ProspectDetailsInstance.ProspCode = prospectModel.Code;
                }
                else
                {
                    // IDNumberExists excludes this prospect's own code, so keeping its current ID
                    // number does not clear it; only a match on another prospect does.
                    if (prospectModel.ProspectDetailsInstance.IDNumber.Length > 0 && IDNumberExists(prospectModel.Code, prospectModel.ProspectDetailsInstance.IDNumber))
                    {
                        prospectModel.ProspectDetailsInstance.IDNumber = "";
                    }
                }

                try
                {
                    SaveProspectDetails(prospectModel.Code, prospectModel.ProspectDetailsInstance);
                }
                catch (Exception ex)
                {
                    responseStatus.ResponseError = ex.Message;
                    responseStatus.RequestSuccessful = false;
                }
            }

            return responseStatus;
        }

        /// <summary>
        /// Removes the master row and then related rows in five other tables, all keyed by the same
        /// code. The results of the ModifyRows calls are not collected, and nothing is returned to
        /// the caller.
        /// </summary>
        public void DeleteProspect(string prospCode)
        {
            string queryString = "DELETE FROM ProspectMaster WHERE Number = @prospCode";

            List<Parameter> parameters = new List<Parameter>();
            Parameter param = new Parameter("prospCode", prospCode, System.Data.SqlDbType.VarChar);
            parameters.Add(param);

            ModifyRows(queryString, parameters);

            queryString = "DELETE FROM ProspectDetails WHERE ProspCode = @prospCode";
            ModifyRows(queryString, parameters);

            queryString = "DELETE FROM AdditionalEmailProspects WHERE ProspCode = @prospCode";
            ModifyRows(queryString, parameters);

            // ProspStatusLinks names its key column Code rather than ProspCode, but the same
            // @prospCode parameter supplies it.
            queryString = "DELETE FROM ProspStatusLinks WHERE Code = @prospCode";
            ModifyRows(queryString, parameters);

            queryString = "DELETE FROM ProspectCorrespondence WHERE ProspCode = @prospCode";
            ModifyRows(queryString, parameters);

            queryString = "DELETE FROM ItemLocation WHERE ItemCode = @prospCode AND ItemType = @itemType";
            // @itemType is appended to the shared list only now. Both ItemLocation and
            // ItemCountryLocation deletes use it, so only entries whose ItemType is "Prospect" are
            // removed.
            param = new Parameter("itemType", "Prospect", System.Data.SqlDbType.VarChar);
            parameters.Add(param);
            ModifyRows(queryString, parameters);

            queryString = "DELETE FROM ItemCountryLocation WHERE ItemCode = @prospCode AND ItemType = @itemType";
            ModifyRows(queryString, parameters);
        }
    }
}
