using SeldeMex.General;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ObveTia.Classes;

/// <summary>
/// Description:    This class holds all the supplier database logic
/// </summary>
namespace SeldeMex.Property
{
	/// <summary>
	/// Supplier data access over the SupplierMaster, SupplierDetails and SupplierCategoriesServices
	/// tables. Every constructor sets KeepConnectionOpen, so the several queries run by one call
	/// share a connection.
	/// </summary>
	public class SupplierTableProperty : ZalvoviaTable
	{
		/// <summary>
		/// Constructor that uses the dataset code to create a connection to the database. This allows for a DB connection to multiple companies.
		/// </summary>
		/// <param name="dataSetCode">string: Dataset code of the company whose database is used.</param>
		public SupplierTableProperty(string dataSetCode) : base(dataSetCode) { KeepConnectionOpen = true; }

		/// <summary>
		/// Constructor to open the database connection
		/// </summary>
		/// <param name="zalvoviaDataSet">ObroFenSettings.Classes.ZalvoviaDataSet: Gets data sourse and database information.</param>
		public SupplierTableProperty(ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet) { KeepConnectionOpen = true; }

		/// <summary>
		/// Private method that executes and return results of the sql query. 
		/// Different queries is created based on the properties provided.
		/// </summary>
		/// <param name="fromZalvovia">Boolean: Return only zalvovia supplier fields or all fields. Utilises the SupplierMaster table.</param>		
		/// <param name="loadDetails">Boolean: Loads supplier details and links it to the zalvovia suppliers (limited to zalvovia suppliers)</param>		
		/// <param name="response">ref ResponseStatus: Returns the response status of the database action.</param>
		/// <param name="suppCode">Optional String: Use this to search for specific supplier by code. Must match the code exactly.</param>
		/// <example>
		///     <code>
		///		    this.GetSupplierData(true, false, ref response);
		///         this.GetSupplierData(true, false, ref response, "FERRARI");
		///	    </code>
		/// </example>
		private DataTable GetSupplierData(bool fromZalvovia, bool loadDetails, ref ResponseStatus response, string suppCode = "")
		{
			// Filled only when a supplier code is given. With an empty code the query has no
			// placeholder, so an empty list matches it.
			List<Parameter> parameters = new List<Parameter>();
			string getDataSetQuery;

			// SupplierMaster queries always use the SM alias, so the WHERE and ORDER BY clauses
			// below can name SM.Number whether or not details are joined.
			if(fromZalvovia)
			{
				// The LEFT JOIN keeps master rows that have no SupplierDetails row. Their detail
				// columns come back as DBNull and are left to the TryParse helpers.
				if (loadDetails)
					getDataSetQuery = "SELECT SM.*, SD.* FROM SupplierMaster SM LEFT JOIN SupplierDetails SD ON SM.Number = SD.Code";
				else
					getDataSetQuery = "SELECT * FROM SupplierMaster SM";

				// An empty code lists every supplier in code order. A non-empty code must match
				// Number exactly and is not trimmed.
				if(suppCode.Length > 0) 
					getDataSetQuery += " WHERE SM.Number = @suppCode";
				else
					getDataSetQuery += " ORDER BY SM.Number";
			}
			else
			{
				// Reads details without the master table, so the rows carry no Number column. Read
				// them by the Code column.
				getDataSetQuery = "SELECT * FROM SupplierDetails";

				if (suppCode.Length > 0)
					getDataSetQuery += " WHERE Code = @suppCode";
				else
					getDataSetQuery += " ORDER BY Code";
			}

			// This test must agree with the ones above. A placeholder without its parameter, or a
			// parameter without its placeholder, would break the query.
			if (suppCode.Length > 0)
			{
				Parameter codeParam = new Parameter("suppCode", suppCode, SqlDbType.VarChar);
				parameters.Add(codeParam);
			}

			return this.GetRows(getDataSetQuery, parameters, out response);
		}

		/// <summary>
		/// Creates a new instance of SupplierModel based on the SupplierMaster table contents and return it.
		/// </summary>
		/// <param name="row">DataRow: Contains all the necessary information to create and instantiate the supplier model.</param>		
		/// <returns>SupplierModel</returns>
		private SupplierModel GetSupplierInstanceFromDataRow(DataRow row)
		{
			// Every named column must exist in the row. The SupplierMaster queries return them
			// all, but a SupplierDetails-only row would not.
			SupplierModel supModelProperty = new SupplierModel()
			{
				Code = TryParseHelper.TryParseString(row["Number"]),
				Description = TryParseHelper.TryParseString(row["Description"]),
				Cellphone = TryParseHelper.TryParseString(row["Cellphone"]),
				Telephone = TryParseHelper.TryParseString(row["Telephone"]),
				Fax = TryParseHelper.TryParseString(row["Fax"]),
				Email = TryParseHelper.TryParseString(row["Email"])
			};

			// Five slots in each list. The columns are numbered from one, so i = 0 reads Address1
			// and i = 4 reads Address5. SaveSupplierMaster later reads these lists by index 0 to
			// 4.
			for (int i = 0; i < 5; i++)
			{                
                supModelProperty.Address.Add(TryParseHelper.TryParseString(row["Address" + (i+1).ToString()]));
                supModelProperty.DeliveryAddress.Add(TryParseHelper.TryParseString(row["DeliveryAddress" + (i + 1).ToString()]));
                supModelProperty.UserFields.Add(TryParseHelper.TryParseString(row["UserDefined" + (i + 1).ToString()]));
			}
			return supModelProperty;
		}

		/// <summary>
		/// Populates supplier instance with data from the data row
		/// </summary>
		/// <param name="row">DataRow: Contains all the data neccessary to populate the instance.</param>		
		/// <param name="supplierModel">SupplierModel: Supplier instance to populate.</param>
		private void GetSupplierDetailsFromDataRow(DataRow row, SupplierModel supplierModel)
		{
			// Replaces any earlier details object. IsInactive is always false because no column is
			// read for it, and SuppCode comes from the model, not the row.
			supplierModel.SupplierDetailsPropertyInstance = new SupplierDetailsProperty()
			{
				SuppCode = supplierModel.Code,
				IsInactive = false,
				Type = TryParseHelper.TryParseInt(row["Type"]),
				LinkedCust = TryParseHelper.TryParseString(row["LinkedCust"]),
				LinkedSupp = TryParseHelper.TryParseString(row["LinkedSupp"]),
				UseTax = TryParseHelper.TryParseBool(row["UseTax"]),
				TaxNumber = TryParseHelper.TryParseString(row["TaxNumber"])
			};
		}

		/// <summary>
		/// Loads the whole category list once for a set of suppliers. On failure it sets an empty
		/// list, so later Count checks never meet null.
		/// </summary>
		private void LoadSupplierCategories(SupplierModels supplierModels)
		{
			SupplierCategoryModels response = new SupplierCategoryTable(DataSet, DBManager) { KeepConnectionOpen = true }.GetAllZalvoviaSupplierCategories();

			if (response.Response.RequestSuccessful)
				supplierModels.SupplierCategoryModelList = response.SupplierCategoryModelList;
			else
				supplierModels.SupplierCategoryModelList = new List<SupplierCategoryModel>();
		}

		/// <summary>
		/// Picks the category for one supplier. If the category list is empty or cannot be loaded,
		/// the supplier's service list is not loaded either.
		/// </summary>
		private void LoadSingleSupplierCategory(SupplierModel supplierModel)
		{
			List<SupplierCategoryModel> suppCategoryModelList = new List<SupplierCategoryModel>();
			SupplierCategoryModel suppCategoryModel = null;
			SupplierCategoryModels response = new SupplierCategoryTable(DataSet, DBManager) { KeepConnectionOpen = true }.GetAllZalvoviaSupplierCategories();

			if (response.Response.RequestSuccessful)
				suppCategoryModelList = response.SupplierCategoryModelList;

			if (suppCategoryModelList.Count > 0)
			{
				supplierModel.SupplierCategoryServiceList = this.GetSupplierCategoriesServices(supplierModel.Code);

				if(supplierModel.SupplierCategoryServiceList.Count > 0)
				{
					foreach (SupplierCategoryService supplierCategoryService in supplierModel.SupplierCategoryServiceList)
					{
						// Codes are compared after trimming and lowering case, so "abc " matches
						// "ABC".
						suppCategoryModel = suppCategoryModelList.Find(delegate (SupplierCategoryModel c) { return c.Code.Trim().ToLower() == supplierCategoryService.CategoryCode.Trim().ToLower(); });
						if (suppCategoryModel != null)
						{
							// Only the first service row with a known category sets the category.
							// Later matches are ignored.
							supplierModel.CategoryInstance = suppCategoryModel;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// An empty code returns the links of every supplier. The list is empty, never null, when
		/// the query fails.
		/// </summary>
		public List<SupplierCategoryService> GetSupplierCategoriesServices(string code = "")
		{
			string getDataSetQuery = "SELECT * FROM SupplierCategoriesServices";

			List<Parameter> parameters = new List<Parameter>();

			if (code.Length > 0)
			{
				getDataSetQuery += " WHERE SuppCode = @code";

				Parameter codeParam = new Parameter("code", code, SqlDbType.VarChar);
				parameters.Add(codeParam);
			}

			// A failed query gives an empty list, the same as a supplier with no links, so callers
			// cannot tell the two apart.
			DataTable data = this.GetRows(getDataSetQuery, parameters, out ResponseStatus response);

			List<SupplierCategoryService> suppCategoryServiceList = new List<SupplierCategoryService>();
			SupplierCategoryService supplierCategoryServiceInstance;

			if (response.RequestSuccessful)
			{
				foreach(DataRow row in data.Rows)
				{
					supplierCategoryServiceInstance = new SupplierCategoryService()
					{
						SuppCode = TryParseHelper.TryParseString(row["SuppCode"]),
						CategoryCode = TryParseHelper.TryParseString(row["CategoryCode"]),
						ServiceCode = TryParseHelper.TryParseString(row["ServiceCode"])
					};
					suppCategoryServiceList.Add(supplierCategoryServiceInstance);
				}
			}

			return suppCategoryServiceList;
		}

		/// <summary>
		/// Private method used to modify Zalvovia supplier fields or insert new Zalvovia record.
		/// </summary>
		/// <param name="supplierModel">SupplierModel: Contains all the data neccessary to populate the instance.</param>
		/// <returns>ResponseStatus</returns>
		/// <example>
		///     <code>
		///		    return SaveSupplierMaster(supplierModel, code);
		///	    </code>
		/// </example>
		private ResponseStatus SaveSupplierMaster(SupplierModel supplierModel, string code)
		{
			List<Parameter> parameters = new List<Parameter>();

			string insertUpdateQuery;

			// A model with an empty Code is inserted, and anything else is updated. Both paths
			// take the key from the code argument, not from supplierModel.Code.
			if (supplierModel.Code.Length == 0)
				insertUpdateQuery = "INSERT INTO SupplierMaster ([Number], Description, Address1, Address2, Address3, Address4, Address5, Telephone, CellPhone, Fax, DeliveryAddress1, DeliveryAddress2, DeliveryAddress3, DeliveryAddress4, DeliveryAddress5, UserDefined1, UserDefined2, UserDefined3, UserDefined4, UserDefined5, Email) VALUES (@code, @desc, @address1, @address2, @address3, @address4, @address5, @telephone, @cell, @fax, @delivery1, @delivery2, @delivery3, @delivery4, @delivery5, @userField1, @userField2, @userField3, @userField4, @userField5, @email)";
			else
				insertUpdateQuery = "UPDATE SupplierMaster SET Description = @desc, Address1 = @address1, Address2 = @address2, Address3 = @address3, Address4 = @address4, Address5 = @address5, Telephone = @telephone, CellPhone = @cell, Fax = @fax, DeliveryAddress1 = @delivery1, DeliveryAddress2 = @delivery2, DeliveryAddress3 = @delivery3, DeliveryAddress4 = @delivery4, DeliveryAddress5 = @delivery5, UserDefined1 = @userField1, UserDefined2 = @userField2, UserDefined3 = @userField3, UserDefined4 = @userField4, UserDefined5 = @userField5, Email = @email WHERE Number = @code";
			
			// The INSERT and UPDATE texts use the same parameter names, so one list serves both.
			Parameter param = new Parameter("code", code, SqlDbType.VarChar);
			parameters.Add(param);
			param = new Parameter("desc", supplierModel.Description, SqlDbType.VarChar);
			parameters.Add(param);

			// Address, DeliveryAddress and UserFields each need at least five entries, because
			// index 4 is read from each.
			for (int i = 0; i < 5; i++)
			{
				param = new Parameter("address" + (i + 1).ToString(), supplierModel.Address[i], SqlDbType.VarChar);
				parameters.Add(param);
				param = new Parameter("delivery" + (i + 1).ToString(), supplierModel.DeliveryAddress[i], SqlDbType.VarChar);
				parameters.Add(param);
				param = new Parameter("userField" + (i + 1).ToString(), supplierModel.UserFields[i], SqlDbType.VarChar);
				parameters.Add(param);
			}

			param = new Parameter("cell", supplierModel.Cellphone, SqlDbType.VarChar);
			parameters.Add(param);
			param = new Parameter("email", supplierModel.Email, SqlDbType.VarChar);
			parameters.Add(param);
			param = new Parameter("fax", supplierModel.Fax, SqlDbType.VarChar);
			parameters.Add(param);
			param = new Parameter("telephone", supplierModel.Telephone, SqlDbType.VarChar);
			parameters.Add(param);

			// The UPDATE matches on Number = code, so an unknown code changes no rows.
			return this.ModifyRows(insertUpdateQuery, parameters);
		}

		/// <summary>
		/// Private method used to link supplier category instance to list of supplier instance.
		/// </summary>
		/// <param name="supplierModels">SupplierModels: Contains SupplierModelList and the list of categories to link.</param>
		/// <returns>void</returns>
		/// <example>
		///     <code>
		///		    LoadLinkedObjectInstances(supplierModels);
		///	    </code>
		/// </example>
		private void LoadLinkedObjectInstances(SupplierModels supplierModels)
		{
			List<SupplierCategoryService> list = null;

			// Without loaded categories no supplier can be linked, so service rows are not even
			// fetched.
			if (supplierModels.SupplierCategoryModelList.Count > 0)
			{
				// One fetch of every supplier's links, then split in memory per supplier. This
				// avoids one query per supplier.
				list = this.GetSupplierCategoriesServices().ToList();

				if (list.Count > 0)
				{
					foreach (SupplierModel supplierModel in supplierModels.SupplierModelList)
					{
						// SuppCode is compared exactly here, but category codes are compared
						// trimmed and case-blind below.
						supplierModel.SupplierCategoryServiceList = list.Where(c => c.SuppCode == supplierModel.Code).ToList();

						if (supplierModel.SupplierCategoryServiceList.Count > 0)
						{
							SupplierCategoryModel supplierCategoryModel;

							foreach (SupplierCategoryService supplierCategoryService in supplierModel.SupplierCategoryServiceList)
							{
								supplierCategoryModel = supplierModels.SupplierCategoryModelList.Find(delegate (SupplierCategoryModel c) { return c.Code.Trim().ToLower() == supplierCategoryService.CategoryCode.Trim().ToLower(); });
								if (supplierCategoryModel != null)
								{
									supplierModel.CategoryInstance = supplierCategoryModel;
									break;
								}
							}
						}                        
					}
				}
			}
		}

		/// <summary>
		/// Public method used to get list of supplier records from the SupplierMaster joined with SupplierDetails on code. Can be used to load supplier details too.
		/// </summary>
		/// <param name="loadDetails">Boolean: Use this to load the details of the supplier too.</param>
		/// <param name="loadLinkedObjects">Boolean: Use this to load all the linked object instances to the supplier: SupplierCategory(s) and SupplierCategoryService(s) if items exist on Zalvovia DB.</param>
		/// <returns>SupplierModels</returns>
		/// <example>
		///     <code>
		///         SupplierModels supplierModels = new SupplierModels();
		///		    supplierModels = supplierDBManager.GetAllZalvoviaSuppliers(loadDetails, loadLinkedObjects);
		///	    </code>
		/// </example>
		public SupplierModels GetAllZalvoviaSuppliers(bool loadDetails, bool loadLinkedObjects)
		{
			SupplierModels result = new SupplierModels();
			ResponseStatus response = new ResponseStatus();

			// Always reads SupplierMaster. The details columns are present only when loadDetails
			// is true, and only then are they parsed.
			DataTable data = this.GetSupplierData(true, loadDetails, ref response);

			if (response.RequestSuccessful)
			{
				foreach (DataRow row in data.Rows)
				{                        
					SupplierModel supModelProperty = this.GetSupplierInstanceFromDataRow(row);
					if (loadDetails)
						this.GetSupplierDetailsFromDataRow(row, supModelProperty);

					result.SupplierModelList.Add(supModelProperty);
				}
				// Categories must be loaded before linking, because LoadLinkedObjectInstances
				// reads SupplierCategoryModelList.
				if (loadLinkedObjects)
				{
					this.LoadSupplierCategories(result);
					LoadLinkedObjectInstances(result);
				}
			}
			// The status is set on every path. On failure the list stays empty.
			result.Response = response;

			return result;
		}

		/// <summary>
		/// Public method used to get a supplier record from the SupplierMaster joined with SupplierDetails on code. Can be used to load supplier details too.
		/// </summary>
		/// <param name="suppCode">String: Supplier code of the suppler to return</param>
		/// <param name="loadDetails">Boolean: Use this to load the details of the supplier too.</param>
		/// <param name="loadLinkedObjects">Boolean: Use this to load all the linked object instances to the supplier: SupplierCategory(s) and SupplierCategoryService(s) if items exist on Zalvovia DB.</param>
		/// <returns>SupplierModel</returns>
		/// <example>
		///     <code>
		///         SupplierModel supplierModel = new SupplierModel();
		///		    supplierModel = supplierDBManager.GetZalvoviaSupplierByCode(suppCode, loadDetails, loadLinkedObjects);
		///	    </code>
		/// </example>
		public SupplierModel GetZalvoviaSupplierByCode(string suppCode, bool loadDetails, bool loadLinkedObjects)
		{
			SupplierModel result = new SupplierModel();
			ResponseStatus response = new ResponseStatus();

			DataTable data = this.GetSupplierData(true, loadDetails, ref response, suppCode);

			if (response.RequestSuccessful && data.Rows.Count > 0)
			{               
				// Takes only the first returned row.
				result = this.GetSupplierInstanceFromDataRow(data.Rows[0]);

				if (loadDetails)
					this.GetSupplierDetailsFromDataRow(data.Rows[0], result);
				
                if (loadLinkedObjects)
					this.LoadSingleSupplierCategory(result);
            }
			result.Response = response;

			return result;
		}

		/// <summary>
		/// Public method used to load the details of supplier list
		/// </summary>
		/// <param name="supplierModels">SupplierModels: List of supplier instances to populate</param>
		/// <example>
		///     <code>
		///		    supplierDBManager.LoadAllSupplierDetails(supplierModels);
		///	    </code>
		/// </example>
		public void LoadAllSupplierDetails(SupplierModels supplierModels)
		{           
			ResponseStatus response = new ResponseStatus();

			DataTable data = this.GetSupplierData(false, true, ref response);

			if (response.RequestSuccessful)
			{
				foreach (DataRow row in data.Rows)
				{
					// The lookup runs once per details row across the whole list. Rows whose code
					// matches no loaded supplier are skipped.
					SupplierModel supplierModel = supplierModels.SupplierModelList.Find(delegate (SupplierModel c) { return c.Code == TryParseHelper.TryParseString(row["Code"].ToString()); });
					if (supplierModel != null)
						GetSupplierDetailsFromDataRow(row, supplierModel);
				}
			}
		}

		/// <summary>
		/// Public method used to load a single supplier with other details
		/// </summary>
		/// <param name="supplierModel">SupplierModel: Supplier instance to populate</param>
		/// <example>
		///     <code>
		///		    supplierDBManager.LoadSingleSupplierDetails(supplierModel);
		///	    </code>
		/// </example>
		public void LoadSingleSupplierDetails(SupplierModel supplierModel)
		{
			ResponseStatus response = new ResponseStatus();

			// Reads SupplierDetails only, by exact code.
			DataTable data = this.GetSupplierData(false, true, ref response, supplierModel.Code);

			if (response.RequestSuccessful && data.Rows.Count > 0)
				GetSupplierDetailsFromDataRow(data.Rows[0], supplierModel);
		}

		/// <summary>
		/// Public method that saves a Zalvovia supplier to the zalvovia supplier master.
		/// </summary>
		/// <param name="supplierModel">SupplierModel: Contains all the data neccessary to insert into the database.</param>
		/// <returns>ResponseStatus</returns>
		/// <example>
		///     <code>
		///		    supplierDBManager.SaveZalvoviaSupplier(supplierModel, code);
		///	    </code>
		/// </example>
		public ResponseStatus SaveZalvoviaSupplier(SupplierModel supplierModel, string code)
		{
			// Details and links are written only after the master save reports success. Their own
			// outcome is not part of the returned status.
			ResponseStatus response = SaveSupplierMaster(supplierModel, code);

			if (response.RequestSuccessful)
			{
				// With no details loaded, a default details object is stored, so every saved
				// supplier gets a SupplierDetails row.
				if(supplierModel.SupplierDetailsPropertyInstance == null)
				{
					supplierModel.SupplierDetailsPropertyInstance = new SupplierDetailsProperty()
					{
						SuppCode = code 
					};
				}
				this.SaveSupplierDetails(code, supplierModel.SupplierDetailsPropertyInstance);
				this.SaveSupplierCategoriesServices(code, supplierModel.SupplierCategoryServiceList);
			}
            return response;
		}

		public void SaveSupplierDetails(string code, SupplierDetailsProperty supplierDetails)
		{
			// The old row is deleted and a new one inserted instead of updated, so at most one
			// details row per code is left. If the insert fails, the supplier has no details row.
			string deleteQuery = "DELETE FROM SupplierDetails WHERE Code = @code";

			List<Parameter> parameters = new List<Parameter>();
			Parameter param = new Parameter("code", code, SqlDbType.VarChar);
			parameters.Add(param);
			
			this.ModifyRows(deleteQuery, parameters);

			// The parameter list from the delete is reused, so @code is already present.
			string createQuery = "INSERT INTO SupplierDetails(Code, Type, LinkedCust, LinkedSupp, UseTax, TaxNumber) VALUES(@code, @type, @linkedCust, @linkedSupp, @useTax, @taxNumber)";

			param = new Parameter("type", supplierDetails.Type, SqlDbType.Int);
			parameters.Add(param);
			param = new Parameter("linkedCust", supplierDetails.LinkedCust, SqlDbType.VarChar);
			parameters.Add(param);
			param = new Parameter("linkedSupp", supplierDetails.LinkedSupp, SqlDbType.VarChar);
			parameters.Add(param);
			param = new Parameter("useTax", supplierDetails.UseTax, SqlDbType.Bit);
			parameters.Add(param);
			param = new Parameter("taxNumber", supplierDetails.TaxNumber, SqlDbType.VarChar);
			parameters.Add(param);
			
			this.ModifyRows(createQuery, parameters);
		}

		public void SaveSupplierCategoriesServices(string code, List<SupplierCategoryService> suppCategoryServiceList)
		{
			// All links of the supplier are removed first. A null or empty list therefore clears
			// them.
			string deleteQuery = "DELETE FROM SupplierCategoriesServices WHERE SuppCode = @code";

			List<Parameter> parameters = new List<Parameter>();
			Parameter param = new Parameter("code", code, SqlDbType.VarChar);
			parameters.Add(param);

			this.ModifyRows(deleteQuery, parameters);

            if (suppCategoryServiceList != null && suppCategoryServiceList.Count > 0)
            {
                foreach (SupplierCategoryService item in suppCategoryServiceList)
                {
                    // A link with both codes empty is not saved. A null code here would throw.
                    if (item.CategoryCode.Length > 0 || item.ServiceCode.Length > 0)
                    {
                        string createQuery = "INSERT INTO SupplierCategoriesServices(SuppCode, CategoryCode, ServiceCode) VALUES(@code, @categoryCode, @serviceCode)";

                        // A new list for each row, so each insert gets its own parameter values.
                        parameters = new List<Parameter>();
                        param = new Parameter("code", code, SqlDbType.VarChar);
                        parameters.Add(param);
                        param = new Parameter("categoryCode", item.CategoryCode, SqlDbType.VarChar);
                        parameters.Add(param);
                        param = new Parameter("serviceCode", item.ServiceCode, SqlDbType.VarChar);
                        parameters.Add(param);

                        this.ModifyRows(createQuery, parameters);
                    }
                }
            }
		}
	}
}
