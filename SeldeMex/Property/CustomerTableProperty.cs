/*
 * Reads and writes customer records in CustomerMaster and its companion tables (CustomerDetails,
 * CorporateCustomer, CustomerMonthlyBillingDetails, CustomerTaxRef) through the inherited GetRows
 * and ModifyRows. Every read goes through GetCustomerData. GetCustomerInstanceFromDataRow maps
 * each returned row into a CustomerModel, and GetCustomerDetailsFromDataRow adds the detail and
 * flag values when details are requested. Category links come either from one bulk category load
 * matched in memory or from a per-customer lookup. Saving writes the master row first, then
 * replaces each companion row by delete-then-insert keyed on the code argument, which callers pass
 * separately from the model.
 */
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using System.Collections.Generic;
using System.Data;

namespace SeldeMex.Property
{
	public class CustomerTableProperty : ZalvoviaTable
	{
		public CustomerTableProperty(string dataSetCode) : base(dataSetCode)
		{
			KeepConnectionOpen = true;
		}

		public CustomerTableProperty(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
		{
			KeepConnectionOpen = true;
		}

		/// <summary>
		/// fromZalvovia selects CustomerMaster as the driving table; otherwise CustomerDetails
		/// drives the query, so a customer with no details row is not returned. An empty custCode
		/// returns every row, ordered by code, and binds no parameter.
		/// </summary>
		private DataTable GetCustomerData(bool fromZalvovia, bool loadDetails, ref ResponseStatus response, string custCode = "")
		{
			List<Parameter> parameters = new List<Parameter>();

			string query;

			if (fromZalvovia)
			{
				if (loadDetails)
					query = "SELECT CM.*, CD.*, CC.ClientCode AS CorpCustCode, CMBD.Number As MonthlyBillingCustCode, CTR.RefNum FROM ((((CustomerMaster CM LEFT JOIN CustomerDetails CD ON CM.Number = CD.CustCode) LEFT JOIN CorporateCustomer CC ON CC.ClientCode = CM.Number) LEFT JOIN CustomerMonthlyBillingDetails CMBD ON CMBD.Number = CM.Number) LEFT JOIN CustomerTaxRef CTR ON CTR.Number = CM.Number)";
				else
					query = @"SELECT * FROM CustomerMaster CM";

				// The WHERE and the ORDER BY exclude each other: a single-code lookup adds only
				// the filter, while a full load is sorted by customer number.
				if (custCode.Length > 0)
					query += " WHERE CM.Number = @custCode";
				else
					query += " ORDER BY CM.Number";
			}
			else
			{
				query = "SELECT CD.*, CC.ClientCode AS CorpCustCode, CMBD.Number As MonthlyBillingCustCode, CTR.RefNum FROM (((CustomerDetails CD LEFT JOIN CorporateCustomer CC ON CC.ClientCode = CD.CustCode) LEFT JOIN CustomerMonthlyBillingDetails CMBD ON CMBD.Number = CD.CustCode) LEFT JOIN CustomerTaxRef CTR ON CTR.Number = CD.CustCode)";

				if (custCode.Length > 0)
					query += " WHERE CD.CustCode = @custCode";
				else
					query += " ORDER BY CD.CustCode";
			}

			// The parameter is bound under the same condition that put @custCode into the query
			// text, so the two stay in step.
			if (custCode.Length > 0)
			{
				Parameter param = new Parameter("custCode", custCode, SqlDbType.VarChar);
				parameters.Add(param);
			}

			return GetRows(query, parameters, out response);
		}

		/// <summary>
		/// Reads the master columns (Number, Address1-5, DAddress1-5, UserDefined1-5), so only rows
		/// from the fromZalvovia queries can be mapped here.
		/// </summary>
		private CustomerModel GetCustomerInstanceFromDataRow(DataRow row)
		{
			CustomerModel instance = new CustomerModel()
			{
				Code = TryParseHelper.TryParseString(row["Number"]),
				Description = TryParseHelper.TryParseString(row["Description"]),
				Cellphone = TryParseHelper.TryParseString(row["Cellphone"]),
				Telephone = TryParseHelper.TryParseString(row["Telephone"]),
				Fax = TryParseHelper.TryParseString(row["Fax"]),
				Email = TryParseHelper.TryParseString(row["Email"]),
				Category = TryParseHelper.TryParseInt(row["Category"]),
			};

			// Adds five entries to each of the three lists, one per numbered column.
			// SaveCustomerMaster later reads indexes 0 to 4 of the same lists.
			for (int cnt = 0; cnt < 5; cnt++)
			{
				instance.Address.Add(TryParseHelper.TryParseString(row["Address" + (cnt + 1).ToString()]));
				instance.DeliveryAddress.Add(TryParseHelper.TryParseString(row["DAddress" + (cnt + 1).ToString()]));
				instance.UserFields.Add(TryParseHelper.TryParseString(row["UserDefined" + (cnt + 1).ToString()]));
			}

			return instance;
		}

		/// <summary>
		/// Reads the detail and flag columns that both the master-driven and the details-driven
		/// queries return under the same names, so rows from either query can be passed in.
		/// </summary>
		private void GetCustomerDetailsFromDataRow(DataRow row, CustomerModel customerModel)
		{
			customerModel.CustomerDetailsPropertyInstance = new CustomerDetailsProperty()
			{
				CustCode = customerModel.Code,
				IsInactive = TryParseHelper.TryParseBool(row["IsInActive"]),
				DefaultPersonID = TryParseHelper.TryParseInt(row["DefaultPersonID"]),
				AccessSuspended = TryParseHelper.TryParseBool(row["AccessSuspended"]),
				PaymentReferenceNumber = TryParseHelper.TryParseString(row["PaymentReferenceNumber"]),
				ContractMonthStartDay = TryParseHelper.TryParseInt(row["ContractMonthStartDay"]),
			};

			// An out-of-range contract day falls back to 1: a stored 0 or 32 becomes 1, while 15
			// is kept.
			if (customerModel.CustomerDetailsPropertyInstance.ContractMonthStartDay < 1 || customerModel.CustomerDetailsPropertyInstance.ContractMonthStartDay > 31)
				customerModel.CustomerDetailsPropertyInstance.ContractMonthStartDay = 1;

			// The comparison is trimmed and case-insensitive, so a CorpCustCode of " ab1 " matches
			// the code "AB1". The flags are only set to true here and never reset to false.
			if (TryParseHelper.TryParseString(row["CorpCustCode"]).Trim().ToLower() == customerModel.Code.Trim().ToLower())
				customerModel.CorporateCustomer = true;

			if (TryParseHelper.TryParseString(row["MonthlyBillingCustCode"]).Trim().ToLower() == customerModel.Code.Trim().ToLower())
				customerModel.UseMonthlyBilling = true;

			customerModel.TaxRefNo = TryParseHelper.TryParseString(row["RefNum"]);
		}

		private void LoadCustomerCategories(CustomerModels customerModels)
		{
			// Built from this table's DataSet and DBManager rather than a data set code.
			CustomerCategoryTable categoryTable = new CustomerCategoryTable(DataSet, DBManager) { KeepConnectionOpen = true };

			CustomerCategoryModels customerCategoryModels = categoryTable.GetAllZalvoviaCustomerCategories();

			// On failure an empty list is stored, and LoadLinkedObjectInstances then leaves every
			// CategoryInstance untouched.
			if (customerCategoryModels.Response.RequestSuccessful)
				customerModels.CustomerCategoryModelList = customerCategoryModels.CustomerCategoryModelList;
			else
				customerModels.CustomerCategoryModelList = new List<CustomerCategoryModel>();
		}

		private void LoadSingleCustomerCategory(CustomerModel customerModel)
		{
			CustomerCategoryTable categoryTable = new CustomerCategoryTable(DataSet, DBManager) { KeepConnectionOpen = true };

			CustomerCategoryModel customerCategoryModel = categoryTable.GetZalvoviaCustomerCategoryByID(customerModel.Category);

			// If the lookup fails, CategoryInstance keeps its earlier value. The stored category's
			// Response is cleared, which leaves the customer's own Response as the status.
			if (customerCategoryModel.Response.RequestSuccessful)
			{
				customerModel.CategoryInstance = customerCategoryModel;
				customerModel.CategoryInstance.Response = null;
			}
		}

		private ResponseStatus SaveCustomerMaster(CustomerModel customerModel, string code)
		{
			List<Parameter> parameters = new List<Parameter>();
			string query;
			// An empty model Code means a new customer, so the row is inserted. Otherwise the row
			// whose Number equals the code argument is updated. In both cases the key comes from
			// the code argument, not from the model.
			if (customerModel.Code.Length == 0)
				query = "INSERT INTO CustomerMaster ([Number], Description, Address1, Address2, Address3, Address4, Address5, Category, CellPhone, DAddress1, DAddress2, DAddress3, DAddress4, DAddress5, Email, ExemptRef, Fax, Telephone, UserDefined1, UserDefined2, UserDefined3, UserDefined4, UserDefined5) VALUES (@code, @desc, @address1, @address2, @address3, @address4, @address5, @category, @cell, @delivery1, @delivery2, @delivery3, @delivery4, @delivery5, @email, @exemptRef, @fax, @telephone, @userField1, @userField2, @userField3, @userField4, @userField5)";
			else
				query = "UPDATE CustomerMaster SET Address1 = @address1, Address2 = @address2, Address3 = @address3, Address4 = @address4, Address5 = @address5, Category = @category, CellPhone = @cell, DAddress1 = @delivery1, DAddress2 = @delivery2, DAddress3 = @delivery3, DAddress4 = @delivery4, DAddress5 = @delivery5, Description = @desc, Email = @email, ExemptRef = @exemptRef, Fax = @fax, Telephone = @telephone, UserDefined1 = @userField1, UserDefined2 = @userField2, UserDefined3 = @userField3, UserDefined4 = @userField4, UserDefined5 = @userField5 WHERE Number = @code";

			Parameter parameter = new Parameter("code", code, SqlDbType.VarChar);
			parameters.Add(parameter);
			parameter = new Parameter("desc", customerModel.Description, SqlDbType.VarChar);
			parameters.Add(parameter);

			// Address, DeliveryAddress and UserFields must each hold at least five entries, or the
			// indexing throws.
			for (int cnt = 0; cnt < 5; cnt++)
			{
				parameter = new Parameter("address" + (cnt + 1).ToString(), customerModel.Address[cnt], SqlDbType.VarChar);
				parameters.Add(parameter);
				parameter = new Parameter("delivery" + (cnt + 1).ToString(), customerModel.DeliveryAddress[cnt], SqlDbType.VarChar);
				parameters.Add(parameter);
				parameter = new Parameter("userField" + (cnt + 1).ToString(), customerModel.UserFields[cnt], SqlDbType.VarChar);
				parameters.Add(parameter);
			}

			parameter = new Parameter("category", customerModel.Category, SqlDbType.Int);
			parameters.Add(parameter);
			parameter = new Parameter("cell", customerModel.Cellphone, SqlDbType.VarChar);
			parameters.Add(parameter);
			parameter = new Parameter("email", customerModel.Email, SqlDbType.VarChar);
			parameters.Add(parameter);
			// ExemptRef is written as an empty string on both insert and update.
			parameter = new Parameter("exemptRef", "", SqlDbType.VarChar);
			parameters.Add(parameter);
			parameter = new Parameter("fax", customerModel.Fax, SqlDbType.VarChar);
			parameters.Add(parameter);
			parameter = new Parameter("telephone", customerModel.Telephone, SqlDbType.VarChar);
			parameters.Add(parameter);

			return ModifyRows(query, parameters);
		}

		public CustomerModels GetAllZalvoviaCustomers(bool loadDetails, bool loadLinkedObjects)
		{
			CustomerModels customerModels = new CustomerModels();
			ResponseStatus response = new ResponseStatus();
			DataTable customerData = GetCustomerData(true, loadDetails, ref response);

			// On failure the list stays empty, and the failed response is still returned to the
			// caller.
			if (response.RequestSuccessful)
			{
				foreach (DataRow row in customerData.Rows)
				{
					CustomerModel customerModel = GetCustomerInstanceFromDataRow(row);

					if (loadDetails)
						GetCustomerDetailsFromDataRow(row, customerModel);

					customerModels.CustomerModelList.Add(customerModel);
				}

				// Categories are loaded first because LoadLinkedObjectInstances matches against
				// CustomerCategoryModelList.
				if (loadLinkedObjects)
				{
					LoadCustomerCategories(customerModels);
					LoadLinkedObjectInstances(customerModels);
				}
			}

			customerModels.Response = response;
			return customerModels;
		}

		public CustomerModel GetZalvoviaCustomerByCode(string custCode, bool loadDetails, bool loadLinkedObjects)
		{
			CustomerModel customerModel = new CustomerModel();
			ResponseStatus response = new ResponseStatus();
			DataTable customerData = GetCustomerData(true, loadDetails, ref response, custCode);

			if (response.RequestSuccessful && customerData.Rows.Count > 0)
			{
				// Rows[0] is read only when the query succeeds and returned a row; if the code
				// matches nothing an empty model is returned.
				customerModel = GetCustomerInstanceFromDataRow(customerData.Rows[0]);

				if (loadDetails)
					GetCustomerDetailsFromDataRow(customerData.Rows[0], customerModel);

				// A single customer gets its category by ID lookup rather than the bulk load used
				// for the full list.
				if (loadLinkedObjects)
					LoadSingleCustomerCategory(customerModel);
			}

			customerModel.Response = response;
			return customerModel;
		}

		public void LoadAllCustomerDetails(CustomerModels customerModels)
		{
			ResponseStatus response = new ResponseStatus();
			// Uses the details-driven query, so only customers with a CustomerDetails row are
			// visited. Other customers in the list keep their existing details.
			DataTable customerData = GetCustomerData(false, true, ref response);

			if (response.RequestSuccessful)
				foreach (DataRow row in customerData.Rows)
				{
					// A plain == match, case-sensitive and untrimmed, unlike the flag comparisons
					// in GetCustomerDetailsFromDataRow. Rows that match no loaded customer are
					// skipped.
					CustomerModel customerModel = customerModels.CustomerModelList.Find(c => c.Code == TryParseHelper.TryParseString(row["CustCode"].ToString()));

					if (customerModel != null)
						GetCustomerDetailsFromDataRow(row, customerModel);
				}
		}

		public void LoadSingleCustomerDetails(CustomerModel customerModel)
		{
			ResponseStatus response = new ResponseStatus();
			// Fills details into an already loaded customer. Nothing changes when the query fails
			// or the customer has no details row.
			DataTable customerData = GetCustomerData(false, true, ref response, customerModel.Code);

			if (response.RequestSuccessful && customerData.Rows.Count > 0)
				GetCustomerDetailsFromDataRow(customerData.Rows[0], customerModel);
		}

		/// <summary>
		/// The related tables are written only after the master save succeeds. Each of them is
		/// written, and the first that fails is returned in place of the master's status.
		/// </summary>
		public ResponseStatus SaveZalvoviaCustomer(CustomerModel customerModel, string code)
		{
			ResponseStatus response = SaveCustomerMaster(customerModel, code);

			if (response.RequestSuccessful)
			{
				List<ResponseStatus> relatedResponses = new List<ResponseStatus>();
				// The companion saves run in this order whatever their results. With two failures,
				// for example corporate and tax, the corporate status is the one reported.
				relatedResponses.Add(SaveCorporateCustomer(code, customerModel.CorporateCustomer));
				relatedResponses.Add(SaveMonthlyBilling(code, customerModel.UseMonthlyBilling));
				relatedResponses.Add(SaveCustomerTaxReferenceNumber(code, customerModel.TaxRefNo));

				// A missing details object is replaced by a default one for the code, so a
				// CustomerDetails row is written after every successful master save.
				if (customerModel.CustomerDetailsPropertyInstance == null)
					customerModel.CustomerDetailsPropertyInstance = new CustomerDetailsProperty()
					{
						CustCode = code,
					};

				relatedResponses.Add(SaveCustomerDetails(code, customerModel.CustomerDetailsPropertyInstance));
				response = relatedResponses.Find(r => !r.RequestSuccessful) ?? response;
			}

			return response;
		}

		/// <summary>
		/// Delete-then-insert leaves at most one CorporateCustomer row per code from this path. The
		/// delete's own status is not examined; the result reflects only the insert, and only when
		/// the flag is set.
		/// </summary>
		public ResponseStatus SaveCorporateCustomer(string code, bool corporateCustomer)
		{
			string query = "DELETE FROM CorporateCustomer WHERE ClientCode = @code";
			List<Parameter> parameters = new List<Parameter>();
			Parameter parameter = new Parameter("code", code, SqlDbType.VarChar);
			parameters.Add(parameter);
			ModifyRows(query, parameters);

			// With the flag cleared, the delete alone is the save.
			ResponseStatus response = new ResponseStatus { RequestSuccessful = true };
			if (corporateCustomer)
			{
				query = "INSERT INTO CorporateCustomer(ClientCode) VALUES(@code)";
				// The same parameter list, holding only @code, serves both the delete and the
				// insert.
				response = ModifyRows(query, parameters);
			}
			return response;
		}

		/// <summary>
		/// Follows the same delete-then-optional-insert pattern as SaveCorporateCustomer, for the
		/// monthly billing flag.
		/// </summary>
		public ResponseStatus SaveMonthlyBilling(string code, bool useMonthlyBilling)
		{
			string query = "DELETE FROM CustomerMonthlyBillingDetails WHERE Number = @code";
			List<Parameter> parameters = new List<Parameter>();
			Parameter parameter = new Parameter("code", code, SqlDbType.VarChar);
			parameters.Add(parameter);
			ModifyRows(query, parameters);

			// With the flag cleared, the delete alone is the save.
			ResponseStatus response = new ResponseStatus { RequestSuccessful = true };
			if (useMonthlyBilling)
			{
				query = "INSERT INTO CustomerMonthlyBillingDetails(Number) VALUES(@code)";
				response = ModifyRows(query, parameters);
			}
			return response;
		}

		public ResponseStatus SaveCustomerTaxReferenceNumber(string code, string taxRefNo)
		{
			// Unlike the two flag savers, this always inserts a row, even when taxRefNo is empty.
			// @taxRefNo is added after the delete has run, so the delete binds only @code.
			string query = "DELETE FROM CustomerTaxRef WHERE Number = @code";
			List<Parameter> parameters = new List<Parameter>();
			Parameter parameter = new Parameter("code", code, SqlDbType.VarChar);
			parameters.Add(parameter);
			ModifyRows(query, parameters);

			query = "INSERT INTO CustomerTaxRef(Number, RefNum) VALUES(@code, @taxRefNo)";
			parameter = new Parameter("taxRefNo", taxRefNo, SqlDbType.VarChar);
			parameters.Add(parameter);
			return ModifyRows(query, parameters);
		}

		public ResponseStatus SaveCustomerDetails(string code, CustomerDetailsProperty customerDetails)
		{
			// The old details row is removed and replaced. The values come from customerDetails,
			// but the key is the code argument rather than customerDetails.CustCode.
			string query = "DELETE FROM CustomerDetails WHERE CustCode = @code";
			List<Parameter> parameters = new List<Parameter>();
			Parameter parameter = new Parameter("code", code, SqlDbType.VarChar);
			parameters.Add(parameter);
			ModifyRows(query, parameters);

			query = "INSERT INTO CustomerDetails(CustCode, IsInactive, DefaultPersonID, AccessSuspended, PaymentReferenceNumber, ContractMonthStartDay) VALUES(@code, @isInactive, @defaultPersonID, @accessSuspended, @payRefNo, @contractDay)";
			parameter = new Parameter("isInactive", customerDetails.IsInactive, SqlDbType.Bit);
			parameters.Add(parameter);
			parameter = new Parameter("defaultPersonID", customerDetails.DefaultPersonID, SqlDbType.Int);
			parameters.Add(parameter);
			parameter = new Parameter("accessSuspended", customerDetails.AccessSuspended, SqlDbType.Bit);
			parameters.Add(parameter);
			parameter = new Parameter("payRefNo", customerDetails.PaymentReferenceNumber, SqlDbType.VarChar);
			parameters.Add(parameter);
			parameter = new Parameter("contractDay", customerDetails.ContractMonthStartDay, SqlDbType.Int);
			parameters.Add(parameter);
			return ModifyRows(query, parameters);
		}

		/// <summary>
		/// Does nothing when the category list is empty. Otherwise each customer's CategoryInstance
		/// is overwritten with the category whose Code parses to its Category number, or with
		/// Find's default when none matches.
		/// </summary>
		public void LoadLinkedObjectInstances(CustomerModels customerModels)
		{
			foreach (CustomerModel customerModel in customerModels.CustomerModelList)
				if (customerModels.CustomerCategoryModelList.Count > 0)
					customerModel.CategoryInstance = customerModels.CustomerCategoryModelList.Find(c => TryParseHelper.TryParseInt(c.Code) == customerModel.Category);
		}
	}
}
