/*
 * Reads suppliers from the SupplierMaster and SupplierDetails tables into SupplierModel objects
 * and writes them back. The private GetSupplierData builds every read query. The public Get and
 * Load methods turn its rows into models through the two row-mapping helpers. They can then attach
 * categories, status descriptions, status values and person links, fetched through other table
 * classes that share this instance's DataSet and DBManager. Saving writes the master row first
 * and, only if that succeeds, replaces the details row. This class and every helper table it
 * creates set KeepConnectionOpen to true.
 */
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace SeldeMex.Relations
{
    public class SupplierTableRelations : ZalvoviaTable
    {
        /// <summary>
        /// The two constructors differ only in how the base table is located: one takes a data set
        /// code, the other an existing ZalvoviaDataSet. Each sets KeepConnectionOpen, so every
        /// query issued through this instance runs with that flag on.
        /// </summary>
        public SupplierTableRelations(string dataSetCode)
            : base(dataSetCode)
        {
            KeepConnectionOpen = true;
        }

        public SupplierTableRelations(ZalvoviaDataSet zalvoviaDataSet)
            : base(zalvoviaDataSet)
        {
            KeepConnectionOpen = true;
        }

        #region DataRequest

        /// <summary>
        /// With fromZalvovia the query reads SupplierMaster, joined to SupplierDetails when
        /// loadDetails is set; otherwise it reads SupplierDetails only. An empty suppCode returns
        /// every row ordered by code, and a non-empty one filters on that code. suppCode must not
        /// be null, because Length is read.
        /// </summary>
        private DataTable GetSupplierData(bool fromZalvovia, bool loadDetails, ref ResponseStatus response, string suppCode = "")
        {
            var parameters = new List<Parameter>();
            var query = "";
            if (fromZalvovia)
            {
                if (loadDetails)
                {
                    // The details Category is also selected as DetailsCategory so the row mapper
                    // can tell it apart from the master Category column that SM.* brings in. The
                    // LEFT JOIN keeps suppliers that have no details row; their SD columns come
                    // back as DBNull.
                    query = "SELECT SM.*, SD.*, SD.Category AS DetailsCategory FROM SupplierMaster SM LEFT JOIN SupplierDetails SD ON SM.Number = SD.SuppCode";
                }
                else
                {
                    query = "SELECT * FROM SupplierMaster SM";
                }
                if (suppCode.Length > 0)
                {
                    query = query + " WHERE SM.Number = @suppCode";
                }
                else
                {
                    query = query + " ORDER BY SM.Number";
                }
            }
            else
            {
                query = "SELECT * FROM SupplierDetails";
                if (suppCode.Length > 0)
                {
                    query = query + " WHERE SuppCode = @suppCode";
                }
                else
                {
                    query = query + " ORDER BY SuppCode";
                }
            }
            // The parameter is added only when the filter clause was appended, so the unfiltered
            // ORDER BY query runs with an empty parameter list. Example: suppCode "S01" with
            // fromZalvovia false gives "SELECT * FROM SupplierDetails WHERE SuppCode = @suppCode"
            // and one VarChar parameter named suppCode.
            if (suppCode.Length > 0)
            {
                var parameter = new Parameter("suppCode", suppCode, SqlDbType.VarChar);
                parameters.Add(parameter);
            }

            // GetRows assigns response through out, which replaces whatever ResponseStatus the
            // caller passed in by ref.
            return GetRows(query, parameters, out response);
        }

        #endregion

        #region DataConversion/Load

        /// <summary>
        /// Maps the master columns of one row. Indexing a DataRow by a column it lacks throws, so
        /// this can only be used on SupplierMaster query results, not on rows from the details-only
        /// query.
        /// </summary>
        private SupplierModel GetSupplierInstanceFromDataRow(DataRow row)
        {
            var supplierModel = new SupplierModel
            {
                Code = TryParseHelper.TryParseString(row["Number"]),
                Description = TryParseHelper.TryParseString(row["Description"]),
                Cellphone = TryParseHelper.TryParseString(row["Cellphone"]),
                Telephone = TryParseHelper.TryParseString(row["Telephone"]),
                Fax = TryParseHelper.TryParseString(row["Fax"]),
                Email = TryParseHelper.TryParseString(row["Email"]),
                Category = TryParseHelper.TryParseInt(row["Category"])
            };
            // Appends five entries to each list in column order, so Address[0] holds Address1 and
            // Address[4] holds Address5. SaveSupplierMaster reads indices 0 to 4 back in the same
            // order.
            for (int i = 0; i < 5; i++)
            {
                supplierModel.Address.Add(TryParseHelper.TryParseString(row["Address" + (i + 1).ToString()]));
                supplierModel.DeliveryAddress.Add(TryParseHelper.TryParseString(row["DeliveryAddress" + (i + 1).ToString()]));
            }
            return supplierModel;
        }

        /// <summary>
        /// Method for getting an instance of the supplier detailsmodel from a row in the table.
        /// </summary>
        /// <param name="row">DataRow containing the supplier details</param>
        /// <param name="supplierModel">SupplierModel instance to set it in</param>
        private void GetSupplierDetailsInstanceFromDataRow(DataRow row, SupplierModel supplierModel)
        {
            // Replaces any details instance the model already had. SuppCode is taken from the
            // model's Code rather than from the row, so Code must be set before this call.
            // Category reads DetailsCategory when the joined query produced it. Otherwise it reads
            // the plain Category column, which in a details-only row belongs to SupplierDetails.
            supplierModel.SupplierDetailsRelationsInstance = new SupplierDetailsRelations
            {
                SuppCode = supplierModel.Code,
                Website = TryParseHelper.TryParseString(row["Website"]),
                LocationWWW = TryParseHelper.TryParseString(row["LocationWWW"]),
                LocationPath = TryParseHelper.TryParseString(row["LocationPath"]),
                Category = TryParseHelper.TryParseInt(row.Table.Columns.Contains("DetailsCategory") ? row["DetailsCategory"] : row["Category"]),
                EmailSMSOption = TryParseHelper.TryParseInt(row["EmailSMSOption"]),
                FlaggedUser = TryParseHelper.TryParseString(row["FlagedUser"]),
                FlagPriority = TryParseHelper.TryParseInt(row["FlagPriority"]),
                Coordinates = TryParseHelper.TryParseString(row["Coordinates"]),
                SuppFlagStageID = TryParseHelper.TryParseInt(row["SuppFlagStageID"]),
                SuppFlagStageIDMulti = TryParseHelper.TryParseString(row["SuppFlagStageIDMulti"]),
                IsInactive = TryParseHelper.TryParseBool(row["IsInactive"])
            };
        }

        /// <summary>
        /// Loads the full category list once for a whole batch. On failure an empty list is stored
        /// rather than null, which LoadLinkedObjectInstances relies on when it reads Count.
        /// </summary>
        private void LoadSupplierCategories(SupplierModels supplierModels)
        {
            var supplierCategoryTable = new SupplierCategoryTable(DataSet, DBManager);
            supplierCategoryTable.KeepConnectionOpen = true;
            var supplierCategoryModels = supplierCategoryTable.GetAllZalvoviaSupplierCategories();
            if (supplierCategoryModels.Response.RequestSuccessful)
            {
                supplierModels.SupplierCategoryModelList = supplierCategoryModels.SupplierCategoryModelList;
            }
            else
            {
                supplierModels.SupplierCategoryModelList = new List<SupplierCategoryModel>();
            }
        }

        /// <summary>
        /// Looks up the category using the master Category value converted to text, not the details
        /// Category. On failure CategoryInstance keeps whatever value it had before.
        /// </summary>
        private void LoadSingleSupplierCategory(SupplierModel supplierModel)
        {
            var supplierCategoryTable = new SupplierCategoryTable(DataSet, DBManager);
            supplierCategoryTable.KeepConnectionOpen = true;
            var supplierCategory = supplierCategoryTable.GetZalvoviaSupplierCategoryByCode(supplierModel.Category.ToString());
            if (supplierCategory.Response.RequestSuccessful)
            {
                supplierModel.CategoryInstance = supplierCategory;
                // After a successful lookup the stored category's own Response is cleared, leaving
                // the supplier's Response as the only status on the model.
                supplierModel.CategoryInstance.Response = null;
            }
        }

        /// <summary>
        /// Returns every supplier status value link, or an empty list when the request fails, so
        /// callers can read Count without a null check.
        /// </summary>
        private List<PersonStatusValueLinkModel> GetPersonStatusValueLinks()
        {
            var personStatusValueLinks = new List<PersonStatusValueLinkModel>();
            var personStatusLinkTable = new PersonStatusLinkTable(EnumPersonType.Supplier, DataSet, DBManager);
            personStatusLinkTable.KeepConnectionOpen = true;
            var personStatusValueLinkModels = personStatusLinkTable.GetAllPersonStatusLinks(true, "");
            if (personStatusValueLinkModels.Response.RequestSuccessful)
            {
                personStatusValueLinks = personStatusValueLinkModels.PersonStatusValueLinkModelList;
            }
            return personStatusValueLinks;
        }

        /// <summary>
        /// Same pattern as GetPersonStatusValueLinks: all supplier location links, or an empty list
        /// on failure.
        /// </summary>
        private List<PersonLocationLinkModel> GetPersonLocationLinks()
        {
            var personLocationLinks = new List<PersonLocationLinkModel>();
            var personLocationLinkTable = new PersonLocationLinkTable(EnumPersonType.Supplier, DataSet, DBManager);
            personLocationLinkTable.KeepConnectionOpen = true;
            var personLocationLinkModels = personLocationLinkTable.GetAllPersonLocationLinks(true, "");
            if (personLocationLinkModels.Response.RequestSuccessful)
            {
                personLocationLinks = personLocationLinkModels.PersonLocationLinkModelList;
            }
            return personLocationLinks;
        }

        #endregion

        #region DataSaving

        /// <summary>
        /// Chooses between insert and update from the model's Code, while the key written or
        /// matched is the code argument. An empty model Code inserts a new row numbered code; any
        /// other Code updates the row whose Number equals code. The model must hold at least five
        /// Address and five DeliveryAddress entries, or indexing past the end throws.
        /// </summary>
        private ResponseStatus SaveSupplierMaster(SupplierModel supplierModel, string code)
        {
            var parameters = new List<Parameter>();
            var query = "";
            if (supplierModel.Code.Length == 0)
            {
                query = "INSERT INTO SupplierMaster ([Number], Description, Address1, Address2, Address3, Address4, Address5, DeliveryAddress1, " +
                                                        "DeliveryAddress2, DeliveryAddress3,DeliveryAddress4, DeliveryAddress5, CellPhone, Telephone, Fax, Email, Category) VALUES " +
                                                        "(@code, @desc, @address1, @address2, @address3, @address4, @address5, @delivery1, @delivery2, @delivery3, @delivery4, @delivery5, @cell, @telephone, @fax, @email, @category)";
            }
            else
            {
                query = "UPDATE SupplierMaster SET " +
                                              "Description = @desc, Address1 = @address1, Address2 = @address2, Address3 = @address3, Address4 = @address4, Address5 = @address5, " +
                                              "DeliveryAddress1 = @delivery1, DeliveryAddress2 = @delivery2, DeliveryAddress3 = @delivery3, DeliveryAddress4 = @delivery4, DeliveryAddress5 = @delivery5, " +
                                              "CellPhone = @cell, Telephone = @telephone, Fax = @fax, Email = @email, Category = @category WHERE Number = @code";
            }

            var param = new Parameter("code", code, SqlDbType.VarChar);
            parameters.Add(param);
            param = new Parameter("desc", supplierModel.Description, SqlDbType.VarChar);
            parameters.Add(param);
            for (int i = 0; i < 5; i++)
            {
                param = new Parameter("address" + (i + 1).ToString(), supplierModel.Address[i], SqlDbType.VarChar);
                parameters.Add(param);
                param = new Parameter("delivery" + (i + 1).ToString(), supplierModel.DeliveryAddress[i], SqlDbType.VarChar);
                parameters.Add(param);
            }
            param = new Parameter("category", supplierModel.Category, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("cell", supplierModel.Cellphone, SqlDbType.VarChar);
            parameters.Add(param);
            param = new Parameter("email", supplierModel.Email, SqlDbType.VarChar);
            parameters.Add(param);
            param = new Parameter("fax", supplierModel.Fax, SqlDbType.VarChar);
            parameters.Add(param);
            param = new Parameter("telephone", supplierModel.Telephone, SqlDbType.VarChar);
            parameters.Add(param);
            // Returns the ModifyRows status, which SaveZalvoviaSupplier uses to decide whether the
            // details are saved.
            return ModifyRows(query, parameters);
        }

        #endregion

        #region Requests

        /// <summary>
        /// Get all supplier data from the Zalvovia database from the relevant tables, and convert it to a List of SupplierModel instances.
        /// </summary>
        public SupplierModels GetAllZalvoviaSuppliers(bool loadDetails, bool loadLinkedObjects)
        {
            var supplierModels = new SupplierModels();
            var response = new ResponseStatus();
            // Passing no code makes GetSupplierData return every master row ordered by Number.
            var dataTable = GetSupplierData(true, loadDetails, ref response);
            if (response.RequestSuccessful)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    // One model is created per returned row. With the join, a supplier that has
                    // more than one details row yields one model per details row.
                    SupplierModel supplierModel = GetSupplierInstanceFromDataRow(row);
                    if (loadDetails)
                    {
                        GetSupplierDetailsInstanceFromDataRow(row, supplierModel);
                    }
                    supplierModels.SupplierModelList.Add(supplierModel);
                }
                // The category list must be loaded before LoadLinkedObjectInstances, which matches
                // each supplier against SupplierCategoryModelList. The status descriptions and
                // values are only stored on the collection.
                if (loadLinkedObjects)
                {
                    LoadSupplierCategories(supplierModels);
                    LoadPersonStatusDescriptions(supplierModels);
                    LoadPersonStatusValues(supplierModels);
                    LoadLinkedObjectInstances(supplierModels);
                }
            }
            // Response is set even when the read failed. In that case nothing has been added to
            // the list, so callers must check Response first.
            supplierModels.Response = response;
            return supplierModels;
        }

        /// <summary>
        /// Get supplier data of a single specific Zalvovia supplier and convert it to a SupplierModel instance.
        /// </summary>
        /// <param name="custCode">string containing the supplier code of the supplier that should be retrieved.</param>
        public SupplierModel GetZalvoviaSupplierByCode(string custCode, bool loadDetails, bool loadLinkedObjects)
        {
            // A code that matches no row still gives a successful Response together with a new,
            // unfilled SupplierModel. Not-found must therefore be told apart by the returned
            // model's fields, not by RequestSuccessful.
            var supplierModel = new SupplierModel();
            var response = new ResponseStatus();
            var dataTable = GetSupplierData(true, loadDetails, ref response, custCode);
            if (response.RequestSuccessful && dataTable.Rows.Count > 0)
            {
                // Only the first row is mapped. With loadLinkedObjects the category is resolved
                // for this one supplier through LoadSingleSupplierCategory instead of loading the
                // full category list.
                supplierModel = GetSupplierInstanceFromDataRow(dataTable.Rows[0]);
                if (loadDetails)
                {
                    GetSupplierDetailsInstanceFromDataRow(dataTable.Rows[0], supplierModel);
                }
                if (loadLinkedObjects)
                {
                    LoadSingleSupplierCategory(supplierModel);
                }
            }
            supplierModel.Response = response;
            return supplierModel;
        }

        /// <summary>
        /// Get all details about the suppliers in the given SupplierModel list and load it into the instances of the list.
        /// </summary>
        public void LoadAllSupplierDetails(SupplierModels supplierModels)
        {
            // Reads all SupplierDetails rows ordered by SuppCode and attaches each to the model
            // with the same code. Rows whose code has no model are skipped, and if a code has
            // several rows the last one read wins.
            var response = new ResponseStatus();
            var dataTable = GetSupplierData(false, true, ref response);
            if (response.RequestSuccessful)
            {
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    // The match is an exact, case-sensitive string comparison, done as one linear
                    // search of the model list per details row.
                    var model = supplierModels.SupplierModelList.Find(c => c.Code == TryParseHelper.TryParseString(dataRow["SuppCode"].ToString()));
                    if (model != null)
                    {
                        GetSupplierDetailsInstanceFromDataRow(dataRow, model);
                    }
                }
            }

            // Runs even when the query failed, so afterwards every model has a details instance.
            // Missing ones get an empty instance that carries only the supplier code.
            foreach (SupplierModel supplierModel in supplierModels.SupplierModelList)
            {
                if (supplierModel.SupplierDetailsRelationsInstance == null)
                {
                    supplierModel.SupplierDetailsRelationsInstance = new SupplierDetailsRelations
                    {
                        SuppCode = supplierModel.Code
                    };
                }
            }
        }

        /// <summary>
        /// Get the details of all suppliers as a list of SupplierModels.
        /// </summary>
        public List<SupplierModel> GetAllSupplierDetails()
        {
            // Builds a fresh model for each details row, filling only Code and the details. On
            // failure an empty list is returned and the response itself is not exposed.
            var supplierModelList = new List<SupplierModel>();
            var response = new ResponseStatus();
            var dataTable = GetSupplierData(false, true, ref response);
            if (response.RequestSuccessful)
            {
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    var supplierModel = new SupplierModel { Code = TryParseHelper.TryParseString(dataRow["SuppCode"].ToString()) };
                    GetSupplierDetailsInstanceFromDataRow(dataRow, supplierModel);
                    supplierModelList.Add(supplierModel);
                }
            }
            return supplierModelList;
        }

        /// <summary>
        /// Get the details of a single supplier and load it into the given SupplierModel instance.
        /// </summary>
        public void LoadSingleSupplierDetails(SupplierModel supplierModel)
        {
            // Uses the model's Code as the filter and maps only the first row. On failure, or when
            // no row is found, the model is left unchanged.
            var response = new ResponseStatus();
            var dataTable = GetSupplierData(false, true, ref response, supplierModel.Code);
            if (response.RequestSuccessful && dataTable.Rows.Count > 0)
            {
                GetSupplierDetailsInstanceFromDataRow(dataTable.Rows[0], supplierModel);
            }
        }

        /// <summary>
        /// Save a supplier in the Zalvovia database.
        /// </summary>
        public ResponseStatus SaveZalvoviaSupplier(SupplierModel supplierModel, string code)
        {
            //Insert/update supplier in Master
            var response = SaveSupplierMaster(supplierModel, code);
            // Details are written only after the master save succeeded. The returned status is the
            // master's; the outcome of saving the details is not reported back.
            if (response.RequestSuccessful)
            {
                //Save details in SupplierDetails table
                if (supplierModel.SupplierDetailsRelationsInstance == null)
                {
                    supplierModel.SupplierDetailsRelationsInstance = new SupplierDetailsRelations
                    {
                        SuppCode = code
                    };
                }
                // SaveSupplierDetails keys the details row by code, not by the instance's
                // SuppCode, so a details instance loaded under another code is stored under code.
                SaveSupplierDetails(code, supplierModel.SupplierDetailsRelationsInstance);
            }
            return response;
        }

        /// <summary>
        /// Save the supplier details for a supplier in the Zalvovia database.
        /// </summary>
        public void SaveSupplierDetails(string code, SupplierDetailsRelations supplierDetails)
        {
            // Replaces the supplier's details by deleting every row with this code and then
            // inserting one new row. When both statements succeed, the code ends up with exactly
            // one details row.
            var query = "DELETE FROM SupplierDetails WHERE SuppCode = @code";
            var parameters = new List<Parameter>();
            var parameter = new Parameter("code", code, SqlDbType.VarChar);
            parameters.Add(parameter);
            ModifyRows(query, parameters);
            query = "INSERT INTO SupplierDetails (SuppCode, Website, LocationWWW, LocationPath, Category, " +
                    "EmailSMSOption, FlagedUser, FlagPriority, Coordinates, SuppFlagStageID, SuppFlagStageIDMulti, IsInactive) VALUES " +
                    "(@code, @website, @locationWWW, @locationPath, @category, @emailSMSOption, @flaggedUser, @flagPriority, @coordinates, " +
                    "@suppFlagStageID, @suppFlagStageIDMulti, @isInactive)";
            // The code parameter added for the DELETE stays in the same list and supplies @code to
            // the INSERT, so the list must not be recreated between the two statements.
            parameter = new Parameter("website", supplierDetails.Website, SqlDbType.VarChar);
            parameters.Add(parameter);
            parameter = new Parameter("locationWWW", supplierDetails.LocationWWW, SqlDbType.VarChar);
            parameters.Add(parameter);
            parameter = new Parameter("locationPath", supplierDetails.LocationPath, SqlDbType.VarChar);
            parameters.Add(parameter);
            parameter = new Parameter("category", supplierDetails.Category, SqlDbType.Int);
            parameters.Add(parameter);
            parameter = new Parameter("emailSMSOption", supplierDetails.EmailSMSOption, SqlDbType.Int);
            parameters.Add(parameter);
            parameter = new Parameter("flaggedUser", supplierDetails.FlaggedUser, SqlDbType.VarChar);
            parameters.Add(parameter);
            parameter = new Parameter("flagPriority", supplierDetails.FlagPriority, SqlDbType.Int);
            parameters.Add(parameter);
            parameter = new Parameter("coordinates", supplierDetails.Coordinates, SqlDbType.VarChar);
            parameters.Add(parameter);
            parameter = new Parameter("suppFlagStageID", supplierDetails.SuppFlagStageID, SqlDbType.Int);
            parameters.Add(parameter);
            parameter = new Parameter("suppFlagStageIDMulti", supplierDetails.SuppFlagStageIDMulti, SqlDbType.VarChar);
            parameters.Add(parameter);
            parameter = new Parameter("isInactive", supplierDetails.IsInactive, SqlDbType.Bit);
            parameters.Add(parameter);
            ModifyRows(query, parameters);
        }

        /// <summary>
        /// Stores all supplier status descriptions on the collection, or an empty list when the
        /// request fails.
        /// </summary>
        public void LoadPersonStatusDescriptions(SupplierModels supplierModels)
        {
            var personStatusDescriptionTable = new PersonStatusDescTable(EnumPersonType.Supplier, DataSet, DBManager);
            personStatusDescriptionTable.KeepConnectionOpen = true;
            var personStatusDescModels = personStatusDescriptionTable.GetAllPersonStatusDescriptions();
            if (personStatusDescModels.Response.RequestSuccessful)
            {
                supplierModels.PersonStatusDescModelList = personStatusDescModels.PersonStatusDescModelList;
            }
            else
            {
                supplierModels.PersonStatusDescModelList = new List<PersonStatusDescModel>();
            }
        }

        public void LoadPersonStatusValues(SupplierModels supplierModels)
        {
            // Stores all supplier status values on the collection, or an empty list when the
            // request fails.
            var personStatusValueTable = new PersonStatusValueTable(EnumPersonType.Supplier, -1, DataSet, DBManager);
            personStatusValueTable.KeepConnectionOpen = true;
            var personStatusValueModels = personStatusValueTable.GetAllPersonStatusValues();
            if (personStatusValueModels.Response.RequestSuccessful)
            {
                supplierModels.PersonStatusValueModelList = personStatusValueModels.PersonStatusValueModelList;
            }
            else
            {
                supplierModels.PersonStatusValueModelList = new List<PersonStatusValueModel>();
            }
        }

        /// <summary>
        /// Fetches both link lists once, then filters them in memory for each supplier. If
        /// SupplierModelList is null, nothing is done.
        /// </summary>
        public void LoadLinkedObjectInstances(SupplierModels supplierModels)
        {
            if (supplierModels.SupplierModelList != null)
            {
                var personStatusValueLinks = GetPersonStatusValueLinks();
                var personLocationLinks = GetPersonLocationLinks();
                foreach (var supplierModel in supplierModels.SupplierModelList)
                {
                    //Supplier Categories
                    if (supplierModels.SupplierCategoryModelList.Count > 0)
                    {
                        // Needs SupplierCategoryModelList to be non-null. Without a details
                        // instance the master Category is used. A code that does not parse gives the
                        // TryParseInt fallback value.
                        supplierModel.CategoryInstance = supplierModels.SupplierCategoryModelList.Find(c => (TryParseHelper.TryParseInt(c.Code) == (supplierModel.SupplierDetailsRelationsInstance?.Category ?? supplierModel.Category)));
                    }
                    //Person status values
                    if (personStatusValueLinks.Count > 0)
                    {
                        // Codes are compared after trimming and lowercasing both sides, so a link
                        // for " s01" is assigned to supplier "S01". When a fetched list is empty,
                        // the supplier's existing links are left as they were.
                        supplierModel.PersonStatusValueLinks = personStatusValueLinks.Where(c => c.PersonCode.Trim().ToLower() == supplierModel.Code.Trim().ToLower()).ToList();
                    }
                    //Person location links
                    if (personLocationLinks.Count > 0)
                    {
                        supplierModel.PersonLocationLinks = personLocationLinks.Where(c => c.PersonCode.Trim().ToLower() == supplierModel.Code.Trim().ToLower()).ToList();
                    }
                }
            }
        }

        #endregion
    }
}
