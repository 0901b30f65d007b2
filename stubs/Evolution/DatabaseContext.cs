// Stands in for the Evolution SDK's connection and licence entry point (the SDK is not served here). The licence
// check stays in force: SetLicense always refuses, since no valid Evolution licence exists here, so no company
// connection is ever made and the SDK's records stay out of reach.
using System;

namespace Pastel.Evolution
{
    public static class DatabaseContext
    {
        internal const string NoCompanyConnection = "No Evolution company connection.";

        public static void CreateCommonDBConnection(string server, string database, string user, string password, bool windowsAuthentication)
        {
            CommonDatabase = database;
        }

        /// <summary>Always throws: the licence can never be validated.</summary>
        public static void SetLicense(string serialNumber, string authenticationKey)
        {
            throw new InvalidOperationException("Evolution SDK licence could not be validated.");
        }

        public static void CreateConnection(string server, string database, string user, string password, bool windowsAuthentication)
        {
            CompanyDatabase = database;
        }

        public static void SetBranchContext(int branchID)
        {
            BranchID = branchID;
        }

        internal static string CommonDatabase { get; private set; }
        internal static string CompanyDatabase { get; private set; }
        internal static int BranchID { get; private set; }

        /// <summary>What every load by key, Save and Process meets: there is no licensed company connection.</summary>
        internal static InvalidOperationException NotConnected()
        {
            return new InvalidOperationException(NoCompanyConnection);
        }
    }
}
