// Stands in for CaldeZo.Models (the Xero companion's contact models): only the members XeroDBContext calls.
using System.Collections.Generic;

namespace CaldeZo.Models
{
    /// <summary>Where the Xero mirror database is: a SQL Server login, as in XeroSetting.</summary>
    public class XeroDBCredentials
    {
        public string ServerName { get; set; } = "";
        public string DatabaseName { get; set; } = "";
        public string UserName { get; set; } = "";
        public string Password { get; set; } = "";
    }

    /// <summary>The callers spell the members differently; the spellings of one type share its number.
    /// Stored in ContactAddresses.AddressType as the name ('POBOX', 'STREET') or the number.</summary>
    public enum EnumXeroContactAddressType
    {
        POBOX = 1, Postal = 1,
        STREET = 2, Street = 2
    }

    /// <summary>Stored in ContactPhoneNumbers.PhoneNumberType as the name ('PHONE' or Xero's 'DEFAULT',
    /// 'FAX', 'MOBILE') or the number.</summary>
    public enum EnumXeroContactPhoneNumberType
    {
        PHONE = 1, Telephone = 1, Phone = 1,
        FAX = 2, Fax = 2,
        MOBILE = 3, Cellphone = 3, Mobile = 3
    }

    /// <summary>One mirrored contact with its addresses, phone numbers and group links (empty lists when not loaded).</summary>
    public class XeroContactModel
    {
        public string CustUserDefinedField1 { get; set; } = "";
        public string CustUserDefinedField2 { get; set; } = "";
        public string CustUserDefinedField3 { get; set; } = "";
        public string CustUserDefinedField4 { get; set; } = "";
        public string CustUserDefinedField5 { get; set; } = "";
        public string SuppUserDefinedField1 { get; set; } = "";
        public string SuppUserDefinedField2 { get; set; } = "";
        public string SuppUserDefinedField3 { get; set; } = "";
        public string SuppUserDefinedField4 { get; set; } = "";
        public string SuppUserDefinedField5 { get; set; } = "";
        public List<XeroContactAddressModel> ContactAddresses { get; set; } = new List<XeroContactAddressModel>();
        public List<XeroContactPhoneNumberModel> ContactPhoneNumbers { get; set; } = new List<XeroContactPhoneNumberModel>();
        public List<XeroContactGroupLinkModel> ContactGroupLinks { get; set; } = new List<XeroContactGroupLinkModel>();
    }

    public class XeroContactAddressModel
    {
        public EnumXeroContactAddressType AddressType { get; set; }
        public string AddressLine1 { get; set; } = "";
        public string AddressLine2 { get; set; } = "";
        public string AddressLine3 { get; set; } = "";
        public string AddressLine4 { get; set; } = "";
        public string City { get; set; } = "";

        /// <summary>True when any line or the city holds text.</summary>
        public bool ValidContactAddress()
        {
            foreach (string part in new[] { AddressLine1, AddressLine2, AddressLine3, AddressLine4, City })
            {
                if (!string.IsNullOrWhiteSpace(part)) return true;
            }
            return false;
        }
    }

    public class XeroContactPhoneNumberModel
    {
        public EnumXeroContactPhoneNumberType PhoneNumberType { get; set; }
        public string CountryCode { get; set; } = "";
        public string AreaCode { get; set; } = "";
        public string PhoneNumber { get; set; } = "";

        /// <summary>True when the number itself holds text.</summary>
        public bool ValidContactPhone()
        {
            return !string.IsNullOrWhiteSpace(PhoneNumber);
        }
    }

    public class XeroContactGroupLinkModel
    {
        public string XeroContactGroupID { get; set; } = "";
    }

    public class XeroContactGroupModel
    {
        /// <summary>The mirror's own number for the group (used by the app as the category code).</summary>
        public int ContactGroupID { get; set; }
        public string XeroContactGroupID { get; set; } = "";
        public string GroupName { get; set; } = "";
    }
}
