/*
 * Reads the company's tax rates from TaxDescription and TaxParameters, pairing entry i of the
 * descriptions with entry i of the percentages and numbering the pair i + 1. Both loads build
 * these objects from CompanyManager.CurrentCompany, so they rely on the base constructor having
 * selected the company. Problems are reported through ResponseStatus rather than thrown.
 */
using Zalvovia.NovPasSDK;
using ObveTia.Classes;
using System;

namespace PastelDBContext.Classes
{
    public class PastelTaxRateTable : PastelTable
    {
        public PastelTaxRateTable(string companyDataPath, bool companyConnected = false) : base(companyDataPath, companyConnected)
        {
        }

        #region reads
        /// <summary>
        /// Takes a zero-based index and stores a one-based number, so index 0 becomes tax rate 1.
        /// </summary>
        private TaxRateModel GetInstance(int index, string description, double percentage)
        {
            return new TaxRateModel()
            {
                TaxRateNumber = index + 1,
                TaxRateDescription = description,
                TaxRatePercentage = percentage
            };
        }
        #endregion reads

        #region loads
        public TaxRateModels GetAllTaxRates()
        {
            TaxRateModels taxRateModels = new TaxRateModels();

            ResponseStatus response = new ResponseStatus();

            TaxRateModel taxRateModel;

            int index = 0;

            if (CompanyConnected)
            {
                try
                {
                    TaxParameters pastelTaxParameters = new TaxParameters(CompanyManager.CurrentCompany);
                    TaxDescription pastelTaxDescription = new TaxDescription(CompanyManager.CurrentCompany);

                    // Descriptions are read in order and the loop stops at the first blank one, so
                    // no rate after a gap is returned. For example, descriptions "Standard",
                    // "Zero", "" give rates 1 and 2. Because index only advances on kept entries
                    // and the loop ends at the first blank, index always equals the entry's
                    // position, which keeps descriptions and percentages aligned.
                    foreach (string description in pastelTaxDescription.TaxDesc)
                    {
                        if (description.Trim().Length > 0)
                        {

                            taxRateModel = GetInstance(index, description, pastelTaxParameters.TaxPercentage[index]);

                            taxRateModels.TaxRateList.Add(taxRateModel);

                            index++;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    response.ResponseError = "Error loading Tax Rates: " + ex.Message;
                }
            }
            else
            {
                response.ResponseError = this.CompanyError;
            }

            response.RequestSuccessful = response.ResponseError.Length == 0;

            taxRateModels.Response = response;

            return taxRateModels;
        }

        public TaxRateModel GetTaxRateByNumber(int number)
        {
            TaxRateModel taxRateModel = new TaxRateModel();

            ResponseStatus response = new ResponseStatus();

            if (CompanyConnected)
            {
                // Numbers outside 1 to 99 are rejected before any company data is read. A valid
                // number n reads entry n - 1 of both lists, so number 5 reads index 4. Unlike the
                // bulk load, a blank description is not filtered out, and an index past the end of
                // either list raises an exception that ends up in ResponseError.
                if (number > 0 && number < 100)
                {
                    try
                    {
                        TaxParameters pastelTaxParameters = new TaxParameters(CompanyManager.CurrentCompany);
                        TaxDescription pastelTaxDescription = new TaxDescription(CompanyManager.CurrentCompany);

                        taxRateModel = GetInstance(number - 1, pastelTaxDescription.TaxDesc[number - 1], pastelTaxParameters.TaxPercentage[number - 1]);
                    }
                    catch (Exception ex)
                    {
                        response.ResponseError = "Error loading Tax Rate: " + ex.Message;
                    }
                }
                else
                {
                    response.ResponseError = "Invalid Tax Rate number (must be between 1 and 99)";
                }
            }
            else
            {
                response.ResponseError = this.CompanyError;
            }

            response.RequestSuccessful = response.ResponseError.Length == 0;

            taxRateModel.Response = response;

            return taxRateModel;
        }
        #endregion loads

    }
}
