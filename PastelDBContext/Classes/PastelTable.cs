/*
 * Base for the table classes. The constructor either selects the company at the given path in
 * CompanyManager, recording success or the error text, or, when told the company is already
 * connected, only marks itself connected.
 */
using Zalvovia.NovPasSDK;
using System;

namespace PastelDBContext.Classes
{
    public class PastelTable
    {
        public PastelTable(string companyDataPath, bool companyConnected = false)
        {
            this.CompanyDataPath = companyDataPath;

            if (!companyConnected)
            {
                try
                {
                    CompanyManager.SetCurrentCompany(companyDataPath);
                    this.CompanyConnected = true;
                }
                catch (Exception ex)
                {
                    this.CompanyError = "Error connecting to Pastel company at path '" + companyDataPath + "': " + ex.Message;
                }
            }
            else
            {
                this.CompanyConnected = true;
            }
        }

        public string CompanyDataPath { get; private set; }

        public bool CompanyConnected { get; private set; }

        public string CompanyError { get; private set; }

    }
}
