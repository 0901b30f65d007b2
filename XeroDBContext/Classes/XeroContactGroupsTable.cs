/*
 * Reads all Xero contact groups for the configured tenant through a ContactGroupsTable, using the
 * server, database and login details held in the XeroSetting given to the base class.
 */
using ObveTia.Classes;
using CaldeZo.Models;
using System.Collections;

namespace XeroDBContext.Classes
{
    public class XeroContactGroupsTable : XeroTable
    {
        public XeroContactGroupsTable(XeroSetting xeroSetting) : base(xeroSetting)
        {
        }

        /// <summary>
        /// Builds a new credentials object from the four connection fields of XeroSetting on each
        /// call.
        /// </summary>
        private XeroDBCredentials GetXeroDBCredentials()
        {
            XeroDBCredentials credentials = new XeroDBCredentials()
            {
                DatabaseName = XeroSetting.DatabaseName,
                Password = XeroSetting.ServerPass,
                ServerName = XeroSetting.ServerName,
                UserName = XeroSetting.ServerUser
            };

            return credentials;
        }

        public ArrayList GetContactGroups()
        {
            CaldeZo.Tables.ContactGroupsTable xeroTable = new CaldeZo.Tables.ContactGroupsTable();
            xeroTable.Initialize(GetXeroDBCredentials());

            // Returns an untyped ArrayList; the customer list classes iterate it as
            // XeroContactGroupModel items.
            return xeroTable.GetAllContactGroups(XeroSetting.XeroTenantID);
        }
    }
}
