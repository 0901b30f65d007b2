/*
 * Reads and writes additional contact-person rows for a customer, supplier or prospect. The person
 * type is fixed at construction and decides everything that varies between them. Prospects use the
 * AdditionalEmailProspects table keyed by ProspCode; customers and suppliers share
 * AdditionalEmail, keyed by LinkCode and told apart by the Cust bit (true for customer, false for
 * supplier). Reads build a parameterised SELECT, run it through the inherited GetRows and turn
 * each row into a model with GetInstanceFromRow. SaveContactPerson builds one parameter list, then
 * picks the INSERT or UPDATE text by whether Number is zero, so the parameter names and both query
 * texts must stay in step.
 */
using SeldeMex.General;
using ObveTia.Classes;
using System.Collections.Generic;
using System.Data;

namespace SeldeMex.Relations
{
    /// <summary>
    /// An instance is tied to one person type for its lifetime; to work with another type, create
    /// another table object.
    /// </summary>
    public class AdditionalEmailTable : ZalvoviaTable
    {
        #region "Local Variables"

        /// <summary>
        /// Set once in the constructor and read by every query builder and the row mapper, so one
        /// instance never mixes the two table layouts.
        /// </summary>
        private readonly EnumPersonType _personType;

        #endregion "Local Variables"

        #region "Constructors"

        public AdditionalEmailTable(EnumPersonType personType, string dataSetCode) : base(dataSetCode)
        {
            // Both constructors set this the same way and differ only in how the base class is
            // given its data set.
            KeepConnectionOpen = true;
            this._personType = personType;
        }

        public AdditionalEmailTable(EnumPersonType personType, ObroFenSettings.Classes.ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
            KeepConnectionOpen = true;
            this._personType = personType;
        }

        #endregion "Constructors"

        #region "Helper Methods"

        /// <summary>
        /// Maps a row from either table into a model. Shared columns are read the same way for
        /// every type, but the person link goes to CustCode, SuppCode or ProspCode depending on the
        /// type, and the other two keep the model's defaults. For example, a supplier row with
        /// LinkCode S01 sets only SuppCode. Columns are read by name, and the DataRow indexer
        /// throws for a column the result set lacks.
        /// </summary>
        private AdditionalEmailModel GetInstanceFromRow(DataRow row)
        {
            AdditionalEmailModel additionalEmailModel = new AdditionalEmailModel()
            {
                Number = TryParseHelper.TryParseInt(row["Number"]),
                EmailAddress = TryParseHelper.TryParseString(row["Email"]),
                PersonDesc = TryParseHelper.TryParseString(row["Person"]),
                Position = TryParseHelper.TryParseString(row["Position"]),
                Cell = TryParseHelper.TryParseString(row["Cell"]),
                Remarks = TryParseHelper.TryParseString(row["Remarks"]),
                Default = TryParseHelper.TryParseBool(row["Default"]),
                IdNumber = TryParseHelper.TryParseString(row["IdNumber"]),
                Telephone = TryParseHelper.TryParseString(row["Telephone"]),
                Fax = TryParseHelper.TryParseString(row["Fax"]),
                SendEmail = TryParseHelper.TryParseBool(row["SendEmail"]),
                Address1 = TryParseHelper.TryParseString(row["Address1"]),
                Address2 = TryParseHelper.TryParseString(row["Address2"]),
                Address3 = TryParseHelper.TryParseString(row["Address3"]),
                Address4 = TryParseHelper.TryParseString(row["Address4"]),
                Address5 = TryParseHelper.TryParseString(row["Address5"])
            };

            // Customer and supplier rows both store their code in LinkCode, so the type alone
            // decides which model field receives it.
            switch (this._personType)
            {
                case EnumPersonType.Customer:
                    additionalEmailModel.CustCode = TryParseHelper.TryParseString(row["LinkCode"]);
                    break;

                case EnumPersonType.Supplier:
                    additionalEmailModel.SuppCode = TryParseHelper.TryParseString(row["LinkCode"]);
                    break;

                case EnumPersonType.Prospect:
                    additionalEmailModel.ProspCode = TryParseHelper.TryParseString(row["ProspCode"]);
                    break;
            }

            return additionalEmailModel;
        }

        private string GetTableName()
        {
            // Customers and suppliers share one table; only prospects have their own.
            string tableName = (this._personType != EnumPersonType.Prospect) ? "AdditionalEmail" : "AdditionalEmailProspects";

            return tableName;
        }

        /// <summary>
        /// Gives the column that links a contact to its owner. Customer and supplier both map to
        /// LinkCode, so the Cust condition added by GetAllContactPersons is what separates them. A
        /// type outside the three cases yields an empty string.
        /// </summary>
        private string GetPersonFKFieldName()
        {
            string personFKFieldName = "";
            switch (this._personType)
            {
                case EnumPersonType.Customer:
                case EnumPersonType.Supplier:
                    personFKFieldName = "LinkCode";
                    break;

                case EnumPersonType.Prospect:
                    personFKFieldName = "ProspCode";
                    break;
            }

            return personFKFieldName;
        }

        /// <summary>
        /// Builds the INSERT with its column list and VALUES list in matching order. The person
        /// columns are Cust and LinkCode for customers and suppliers, or ProspCode for prospects.
        /// The OUTPUT INSERTED.[Number] clause makes the statement return the new row's generated
        /// Number as a single integer, which fits the scalar save call in SaveContactPerson.
        /// </summary>
        private string GetNewRecordQuery()
        {
            string newRecordQuery = "INSERT INTO " + GetTableName() + " (Email, Person, Position, ";

            if (this._personType != EnumPersonType.Prospect)
            {
                newRecordQuery += "Cust, LinkCode, ";
            }
            else
            {
                newRecordQuery += "ProspCode, ";
            }

            // [Default] is bracketed because DEFAULT is a reserved word in SQL Server.
            newRecordQuery += "Cell, Remarks, [Default], IdNumber, Telephone, Fax, SendEmail, Address1, Address2, Address3, Address4, Address5) output INSERTED.[Number] VALUES (@email, @person, @position, ";

            if (this._personType != EnumPersonType.Prospect)
            {
                newRecordQuery += "@cust, @linkCode, ";
            }
            else
            {
                newRecordQuery += "@prospCode, ";
            }

            newRecordQuery += "@cell, @remarks, @defaultValue, @idNumber, @telephone, @fax, @sendEmail, @address1, @address2, @address3, @address4, @address5)";

            return newRecordQuery;
        }

        private string GetExistingRecordQuery()
        {
            string existingRecordQuery = "UPDATE " + GetTableName() + " SET Email = @email, Person = @person, Position = @position, ";

            if (this._personType != EnumPersonType.Prospect)
            {
                existingRecordQuery += "Cust = @cust, LinkCode = @linkCode, ";
            }
            else
            {
                existingRecordQuery += "ProspCode = @prospCode, ";
            }

            existingRecordQuery += "Cell = @cell, Remarks = @remarks, [Default] = @defaultValue, IdNumber = @idNumber, Telephone = @telephone, Fax = @fax, SendEmail = @sendEmail, " +
                "Address1 = @address1, Address2 = @address2, Address3 = @address3, Address4 = @address4, Address5 = @address5 WHERE [Number] = @number";

            return existingRecordQuery;
        }

        /// <summary>
        /// Turns the model into named parameters whose names match the placeholders in both query
        /// builders. Customers send cust = true with CustCode as linkCode, suppliers send cust =
        /// false with SuppCode, and prospects send only prospCode. The same list serves both insert
        /// and update, so every placeholder in either text needs an entry here.
        /// </summary>
        private List<Parameter> GetParameters(AdditionalEmailModel additionalEmailModel)
        {
            List<Parameter> parameters = new List<Parameter>();
            Parameter parameter = new Parameter("email", additionalEmailModel.EmailAddress, SqlDbType.VarChar);
            parameters.Add(parameter);
            parameter = new Parameter("person", additionalEmailModel.PersonDesc, SqlDbType.VarChar);
            parameters.Add(parameter);
            parameter = new Parameter("position", additionalEmailModel.Position, SqlDbType.VarChar);
            parameters.Add(parameter);

            switch (this._personType)
            {
                case EnumPersonType.Customer:
                    parameter = new Parameter("cust", true, SqlDbType.Bit);
                    parameters.Add(parameter);
                    parameter = new Parameter("linkCode", additionalEmailModel.CustCode, SqlDbType.VarChar);
                    parameters.Add(parameter);
                    break;

                case EnumPersonType.Supplier:
                    parameter = new Parameter("cust", false, SqlDbType.Bit);
                    parameters.Add(parameter);
                    parameter = new Parameter("linkCode", additionalEmailModel.SuppCode, SqlDbType.VarChar);
                    parameters.Add(parameter);
                    break;

                case EnumPersonType.Prospect:
                    parameter = new Parameter("prospCode", additionalEmailModel.ProspCode, SqlDbType.VarChar);
                    parameters.Add(parameter);
                    break;
            }

            parameter = new Parameter("cell", additionalEmailModel.Cell, SqlDbType.VarChar);
            parameters.Add(parameter);
            parameter = new Parameter("remarks", additionalEmailModel.Remarks, SqlDbType.VarChar);
            parameters.Add(parameter);
            parameter = new Parameter("defaultValue", additionalEmailModel.Default, SqlDbType.Bit);
            parameters.Add(parameter);
            parameter = new Parameter("idNumber", additionalEmailModel.IdNumber, SqlDbType.VarChar);
            parameters.Add(parameter);
            parameter = new Parameter("telephone", additionalEmailModel.Telephone, SqlDbType.VarChar);
            parameters.Add(parameter);
            parameter = new Parameter("fax", additionalEmailModel.Fax, SqlDbType.VarChar);
            parameters.Add(parameter);
            parameter = new Parameter("sendEmail", additionalEmailModel.SendEmail, SqlDbType.Bit);
            parameters.Add(parameter);

            // Empty address lines are stored as NULL rather than as an empty string, while other
            // text fields are sent as they are. For example, an Address1 of "" becomes a null
            // address1 parameter, but a Cell of "" stays an empty string.
            if (additionalEmailModel.Address1.Length > 0)
            {
                parameter = new Parameter("address1", additionalEmailModel.Address1, SqlDbType.VarChar);
                parameters.Add(parameter);
            }
            else
            {
                parameter = new Parameter("address1", null, SqlDbType.VarChar);
                parameters.Add(parameter);
            }

            if (additionalEmailModel.Address2.Length > 0)
            {
                parameter = new Parameter("address2", additionalEmailModel.Address2, SqlDbType.VarChar);
                parameters.Add(parameter);
            }
            else
            {
                parameter = new Parameter("address2", null, SqlDbType.VarChar);
                parameters.Add(parameter);
            }

            if (additionalEmailModel.Address3.Length > 0)
            {
                parameter = new Parameter("address3", additionalEmailModel.Address3, SqlDbType.VarChar);
                parameters.Add(parameter);
            }
            else
            {
                parameter = new Parameter("address3", null, SqlDbType.VarChar);
                parameters.Add(parameter);
            }

            if (additionalEmailModel.Address4.Length > 0)
            {
                parameter = new Parameter("address4", additionalEmailModel.Address4, SqlDbType.VarChar);
                parameters.Add(parameter);
            }
            else
            {
                parameter = new Parameter("address4", null, SqlDbType.VarChar);
                parameters.Add(parameter);
            }

            if (additionalEmailModel.Address5.Length > 0)
            {
                parameter = new Parameter("address5", additionalEmailModel.Address5, SqlDbType.VarChar);
                parameters.Add(parameter);
            }
            else
            {
                parameter = new Parameter("address5", null, SqlDbType.VarChar);
                parameters.Add(parameter);
            }

            // Added only for an existing record. A new model has Number 0 and takes the INSERT
            // path, whose text has no @number placeholder.
            if (additionalEmailModel.Number != 0)
            {
                parameter = new Parameter("number", additionalEmailModel.Number, SqlDbType.Int);
                parameters.Add(parameter);
            }

            return parameters;
        }

        #endregion "Helper Methods"

        #region "Public Methods"

        public AdditionalEmailModels GetAllContactPersons(string personCode)
        {
            AdditionalEmailModels emailModels = new AdditionalEmailModels();

            List<Parameter> parameters = new List<Parameter>();
            string query = "SELECT * FROM " + GetTableName() + " WHERE " + this.GetPersonFKFieldName() + " = @personCode";

            // Customers and suppliers share LinkCode in one table, so without this condition a
            // customer query would also return supplier contacts that have the same code.
            if (this._personType != EnumPersonType.Prospect)
            {
                query += " AND Cust = @cust";
            }

            Parameter parameter = new Parameter("personCode", personCode, SqlDbType.VarChar);
            parameters.Add(parameter);

            if (this._personType != EnumPersonType.Prospect)
            {
                if (this._personType == EnumPersonType.Customer)
                {
                    parameter = new Parameter("cust", true, SqlDbType.Bit);
                }
                else
                {
                    parameter = new Parameter("cust", false, SqlDbType.Bit);
                }

                parameters.Add(parameter);
            }

            // The status comes back through the out parameter and is attached to the result
            // whether or not the read succeeded.
            var dataTable = GetRows(query, parameters, out ResponseStatus responseStatus);

            if (responseStatus.RequestSuccessful)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    var additionalEmail = GetInstanceFromRow(row);
                    emailModels.AdditionalModelList.Add(additionalEmail);
                }
            }

            emailModels.Response = responseStatus;
            return emailModels;
        }

        /// <summary>
        /// Fetches one contact by Number within this type's table. The match uses Number alone,
        /// with no Cust or link condition.
        /// </summary>
        public AdditionalEmailModel GetContactPersonByID(int id)
        {
            AdditionalEmailModel additionalEmailModel = new AdditionalEmailModel();
            List<Parameter> parameters = new List<Parameter>();
            string query = "SELECT * FROM " + GetTableName() + " WHERE Number = @id";
            Parameter parameter = new Parameter("id", id, SqlDbType.Int);
            parameters.Add(parameter);
            var dataTable = GetRows(query, parameters, out ResponseStatus responseStatus);
            if (responseStatus.RequestSuccessful)
            {
                // Exactly one row is required. Zero rows or more than one both replace the status
                // with a new one whose only set field is the not-found message, and the returned
                // model is then a default instance.
                if (dataTable.Rows.Count == 1)
                {
                    additionalEmailModel = GetInstanceFromRow(dataTable.Rows[0]);
                }
                else
                {
                    responseStatus = new ResponseStatus()
                    {
                        ResponseError = "Additional Contact Person with number " + id.ToString() + " not found."
                    };
                }
            }
            additionalEmailModel.Response = responseStatus;
            return additionalEmailModel;
        }

        /// <summary>
        /// Chooses insert or update by Number. A Number of 0 means a new record and returns the
        /// status from SaveNewRecordIntScalar; any other value updates the row with that Number
        /// through ModifyRows. Parameters are built before the branch, so the Number rule in
        /// GetParameters applies to both paths.
        /// </summary>
        public ResponseStatus SaveContactPerson(AdditionalEmailModel additionalEmailModel)
        {
            List<Parameter> parameters = this.GetParameters(additionalEmailModel);
            string query;
            if (additionalEmailModel.Number == 0)
            {
                query = this.GetNewRecordQuery();
                return this.SaveNewRecordIntScalar(query, parameters);
            }
            query = this.GetExistingRecordQuery();
            return this.ModifyRows(query, parameters);
        }

        #endregion "Public Methods"
    }
}
