// Stands in for CaldeZo.Tables (the Xero companion's tables over the Xero mirror database): ContactsTable and
// ContactGroupsTable read the tables of XeroMirror.sql through System.Data.SqlClient with parameterised SQL.
// A database error is thrown as the SqlException (the app's callers catch it and report its message).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using CaldeZo.Models;

namespace CaldeZo.Tables
{
    /// <summary>The connection and value reading shared by the tables.</summary>
    public abstract class MirrorTable
    {
        private XeroDBCredentials _credentials;

        protected void SetCredentials(XeroDBCredentials credentials)
        {
            _credentials = credentials ?? throw new ArgumentNullException(nameof(credentials));
        }

        /// <summary>A SQL Server login built the way XeroDBManager builds its own connection.</summary>
        protected SqlConnection OpenConnection()
        {
            if (_credentials == null)
                throw new InvalidOperationException(GetType().Name + " is not initialized with Xero database credentials.");
            var builder = new SqlConnectionStringBuilder
            {
                DataSource = _credentials.ServerName ?? "",
                PersistSecurityInfo = true,
                UserID = _credentials.UserName ?? "",
                Password = _credentials.Password ?? "",
                InitialCatalog = _credentials.DatabaseName ?? ""
            };
            var connection = new SqlConnection(builder.ConnectionString);
            connection.Open();
            return connection;
        }

        protected static SqlCommand Command(SqlConnection connection, string sql, params (string Name, object Value, SqlDbType Type)[] parameters)
        {
            SqlCommand command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (var p in parameters)
                command.Parameters.Add(new SqlParameter(p.Name, p.Type) { Value = p.Value ?? DBNull.Value });
            return command;
        }

        protected static string Text(IDataRecord record, string column)
        {
            object value = record[column];
            return value == null || value is DBNull ? "" : Convert.ToString(value);
        }

        protected static int Int(IDataRecord record, string column)
        {
            object value = record[column];
            return value == null || value is DBNull ? 0 : Convert.ToInt32(value);
        }
    }

    /// <summary>Reads one contact of a tenant from Contacts, with its ContactAddresses, ContactPhoneNumbers and
    /// ContactGroupLinks rows.</summary>
    public class ContactsTable : MirrorTable
    {
        public void Initialize(XeroDBCredentials credentials)
        {
            Initialize(credentials, true);
        }

        /// <summary>The supplier lists pass false. What the flag selects is not visible from the callers; it
        /// changes nothing here.</summary>
        public void Initialize(XeroDBCredentials credentials, bool option)
        {
            SetCredentials(credentials);
        }

        /// <summary>The first contact of the tenant whose code is <paramref name="code"/> (a NULL code counts as
        /// ""), or null when there is none. Lists that are not asked for stay empty.</summary>
        public XeroContactModel GetContactByCode(string code, string tenantId, bool loadAddresses, bool loadPhoneNumbers, bool loadGroupLinks)
        {
            using (SqlConnection connection = OpenConnection())
            {
                XeroContactModel contact = null;
                int contactId = 0;
                using (SqlCommand command = Command(connection,
                    "SELECT TOP 1 * FROM Contacts WHERE TenantID = @tenantID AND ISNULL(ContactCode, '') = @contactCode ORDER BY ContactID",
                    ("@tenantID", tenantId, SqlDbType.VarChar), ("@contactCode", code ?? "", SqlDbType.VarChar)))
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        contactId = Int(reader, "ContactID");
                        contact = new XeroContactModel
                        {
                            CustUserDefinedField1 = Text(reader, "CustUserDefinedField1"),
                            CustUserDefinedField2 = Text(reader, "CustUserDefinedField2"),
                            CustUserDefinedField3 = Text(reader, "CustUserDefinedField3"),
                            CustUserDefinedField4 = Text(reader, "CustUserDefinedField4"),
                            CustUserDefinedField5 = Text(reader, "CustUserDefinedField5"),
                            SuppUserDefinedField1 = Text(reader, "SuppUserDefinedField1"),
                            SuppUserDefinedField2 = Text(reader, "SuppUserDefinedField2"),
                            SuppUserDefinedField3 = Text(reader, "SuppUserDefinedField3"),
                            SuppUserDefinedField4 = Text(reader, "SuppUserDefinedField4"),
                            SuppUserDefinedField5 = Text(reader, "SuppUserDefinedField5")
                        };
                    }
                }
                if (contact == null) return null;

                if (loadAddresses)
                {
                    using (SqlCommand command = Command(connection,
                        "SELECT * FROM ContactAddresses WHERE ContactID = @contactID ORDER BY ContactAddressID",
                        ("@contactID", contactId, SqlDbType.Int)))
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            if (!TryParseType(Text(reader, "AddressType"), out EnumXeroContactAddressType type)) continue;
                            contact.ContactAddresses.Add(new XeroContactAddressModel
                            {
                                AddressType = type,
                                AddressLine1 = Text(reader, "AddressLine1"),
                                AddressLine2 = Text(reader, "AddressLine2"),
                                AddressLine3 = Text(reader, "AddressLine3"),
                                AddressLine4 = Text(reader, "AddressLine4"),
                                City = Text(reader, "City")
                            });
                        }
                    }
                }

                if (loadPhoneNumbers)
                {
                    using (SqlCommand command = Command(connection,
                        "SELECT * FROM ContactPhoneNumbers WHERE ContactID = @contactID ORDER BY ContactPhoneNumberID",
                        ("@contactID", contactId, SqlDbType.Int)))
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string typeText = Text(reader, "PhoneNumberType");
                            if (typeText.Trim().Equals("DEFAULT", StringComparison.OrdinalIgnoreCase)) typeText = "PHONE";
                            if (!TryParseType(typeText, out EnumXeroContactPhoneNumberType type)) continue;
                            contact.ContactPhoneNumbers.Add(new XeroContactPhoneNumberModel
                            {
                                PhoneNumberType = type,
                                CountryCode = Text(reader, "CountryCode"),
                                AreaCode = Text(reader, "AreaCode"),
                                PhoneNumber = Text(reader, "PhoneNumber")
                            });
                        }
                    }
                }

                if (loadGroupLinks)
                {
                    using (SqlCommand command = Command(connection,
                        "SELECT * FROM ContactGroupLinks WHERE ContactID = @contactID ORDER BY ContactGroupLinkID",
                        ("@contactID", contactId, SqlDbType.Int)))
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                            contact.ContactGroupLinks.Add(new XeroContactGroupLinkModel { XeroContactGroupID = Text(reader, "XeroContactGroupID") });
                    }
                }

                return contact;
            }
        }

        /// <summary>A type stored by name (any spelling, any case) or by number; other values (e.g. Xero's DDI) are skipped.</summary>
        private static bool TryParseType<T>(string text, out T value) where T : struct
        {
            return Enum.TryParse(text.Trim(), true, out value) && Enum.IsDefined(typeof(T), value);
        }
    }

    /// <summary>Reads a tenant's rows of ContactGroups.</summary>
    public class ContactGroupsTable : MirrorTable
    {
        public void Initialize(XeroDBCredentials credentials)
        {
            SetCredentials(credentials);
        }

        /// <summary>The tenant's groups as XeroContactGroupModel items, by name; an empty list when there are none.</summary>
        public ArrayList GetAllContactGroups(string tenantId)
        {
            var groups = new ArrayList();
            using (SqlConnection connection = OpenConnection())
            using (SqlCommand command = Command(connection,
                "SELECT * FROM ContactGroups WHERE TenantID = @tenantID ORDER BY GroupName, ContactGroupID",
                ("@tenantID", tenantId, SqlDbType.VarChar)))
            using (SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    groups.Add(new XeroContactGroupModel
                    {
                        ContactGroupID = Int(reader, "ContactGroupID"),
                        XeroContactGroupID = Text(reader, "XeroContactGroupID"),
                        GroupName = Text(reader, "GroupName")
                    });
                }
            }
            return groups;
        }
    }
}
