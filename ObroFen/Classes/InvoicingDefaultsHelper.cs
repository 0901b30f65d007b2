/*
 * Gathers invoicing defaults (user, salesman, cost code, store and tax rate) from whichever
 * accounting back end the dataset's ThirdPartyInterface selects, Pastel Accounting or Evolution,
 * and collects them in one InvoicingDefaultsModel. LoadInvoicingDefaults is the entry point: it
 * calls the private Set...Instance methods in turn, and each one builds the matching table object,
 * looks up a single record and stores it on the model only when the lookup reports success. A
 * lookup that is skipped or fails leaves that model property as the model's constructor set it.
 * Callers read the filled model through InvoicingDefaultsInstance after LoadInvoicingDefaults has
 * run.
 */
using PastelDBContext.Classes;
using EvolutionDBContext.Classes;
using ObveTia.Classes;
using ObroFenSettings.Classes;

namespace ObroFen.Classes
{
    public class InvoicingDefaultsHelper
    {
        private readonly InvoicingDefaultsModel _defaultsModel;
        private readonly PastelEvoSetting _pastelEvoSetting;
        private readonly ZalvoviaDataSet _zalvoviaDataSet;
        /// <summary>
        /// Passed to every table constructor: Pastel Accounting tables get the value as it is, and
        /// Evolution tables get its negation. It is not readonly because LoadInvoicingDefaults sets
        /// it to true after the first lookup.
        /// </summary>
        private bool _companyConnected;

        public InvoicingDefaultsHelper(ZalvoviaDataSet zalvoviaDataSet, PastelEvoSetting pastelEvoSetting, bool companyConnected = false)
        {
            _defaultsModel = new InvoicingDefaultsModel();
            _pastelEvoSetting = pastelEvoSetting;
            _companyConnected = companyConnected;
            _zalvoviaDataSet = zalvoviaDataSet;
        }

        /// <summary>
        /// Looks up one user by ID. When the interface is neither of the two handled values, or the
        /// Evolution setting is null or unsuccessful, no lookup runs and the success test below is
        /// made on the newly constructed PastelUserModel. The other Set...Instance methods follow
        /// the same pattern.
        /// </summary>
        private void SetPastelUserInstance(int pastelUserID)
        {
            PastelUserModel pastelUser = new PastelUserModel();
            switch ((EnumThirdPartyInterface)_zalvoviaDataSet.ThirdPartyInterface)
            {
                case EnumThirdPartyInterface.PastelAccounting:
                    PastelAccountUserTable pastelAccountUserTable = new PastelAccountUserTable(_zalvoviaDataSet.PastelPath, _companyConnected);
                    pastelUser = pastelAccountUserTable.GetPastelUserByID(pastelUserID);
                    break;

                case EnumThirdPartyInterface.PastelEvolution:
                    if (_pastelEvoSetting != null && _pastelEvoSetting.Response.RequestSuccessful)
                    {
                        EvolutionAgentTable evolutionAgentTable = new EvolutionAgentTable(_pastelEvoSetting, !_companyConnected);
                        pastelUser = evolutionAgentTable.GetAgentByID(pastelUserID);
                    }
                    break;
            }

            if (pastelUser.Response.RequestSuccessful)
            {
                // The Response is cleared before storing, so the stored instance carries no status
                // of its own, and the overall status lives on _defaultsModel.Response.
                pastelUser.Response = null;
                _defaultsModel.PastelUserInstance = pastelUser;
            }
        }

        /// <summary>
        /// Looks up a salesman by code; Evolution stores salesmen as sales reps.
        /// </summary>
        private void SetSalesManInstance(string salesManCode)
        {
            SalesManModel salesMan = new SalesManModel();
            switch ((EnumThirdPartyInterface)_zalvoviaDataSet.ThirdPartyInterface)
            {
                case EnumThirdPartyInterface.PastelAccounting:
                    PastelSalesManTable pastelSalesManTable = new PastelSalesManTable(_zalvoviaDataSet.PastelPath, _companyConnected);
                    salesMan = pastelSalesManTable.GetSalesManByCode(salesManCode);
                    break;

                case EnumThirdPartyInterface.PastelEvolution:
                    if (_pastelEvoSetting != null && _pastelEvoSetting.Response.RequestSuccessful)
                    {
                        EvolutionSalesRepTable evolutionSalesRepTable = new EvolutionSalesRepTable(_pastelEvoSetting, !_companyConnected);
                        salesMan = evolutionSalesRepTable.GetSalesRepByCode(salesManCode);
                    }
                    break;
            }

            if (salesMan.Response.RequestSuccessful)
            {
                salesMan.Response = null;
                _defaultsModel.SalesManInstance = salesMan;
            }
        }

        /// <summary>
        /// Pastel Accounting looks the code up as a job code, and Evolution looks it up as a
        /// project code.
        /// </summary>
        private void SetCostCodeInstance(string costCode)
        {
            CostCodeModel costCodeModel = new CostCodeModel();
            switch ((EnumThirdPartyInterface)_zalvoviaDataSet.ThirdPartyInterface)
            {
                case EnumThirdPartyInterface.PastelAccounting:
                    PastelCostCodeTable pastelCostCodeTable = new PastelCostCodeTable(_zalvoviaDataSet.PastelPath, _companyConnected);
                    costCodeModel = pastelCostCodeTable.GetCostCodeByJobCode(costCode);
                    break;

                case EnumThirdPartyInterface.PastelEvolution:
                    if (_pastelEvoSetting != null && _pastelEvoSetting.Response.RequestSuccessful)
                    {
                        EvolutionProjectTable evolutionProjectTable = new EvolutionProjectTable(_pastelEvoSetting, !_companyConnected);
                        costCodeModel = evolutionProjectTable.GetProjectByCode(costCode);
                    }
                    break;
            }

            if (costCodeModel.Response.RequestSuccessful)
            {
                costCodeModel.Response = null;
                _defaultsModel.CostCodeInstance = costCodeModel;
            }
        }

        /// <summary>
        /// Evolution looks the multi-store code up as a warehouse code.
        /// </summary>
        private void SetMultiStoreInstance(string multiStoreCode)
        {
            MultiStoreModel multiStoreModel = new MultiStoreModel();
            switch ((EnumThirdPartyInterface)_zalvoviaDataSet.ThirdPartyInterface)
            {
                case EnumThirdPartyInterface.PastelAccounting:
                    PastelMultiStoreTable pastelMultiStoreTable = new PastelMultiStoreTable(_zalvoviaDataSet.PastelPath, _companyConnected);
                    multiStoreModel = pastelMultiStoreTable.GetMultiStoreByCode(multiStoreCode);
                    break;

                case EnumThirdPartyInterface.PastelEvolution:
                    if (_pastelEvoSetting != null && _pastelEvoSetting.Response.RequestSuccessful)
                    {
                        EvolutionWarehouseTable evolutionWarehouseTable = new EvolutionWarehouseTable(_pastelEvoSetting, !_companyConnected);
                        multiStoreModel = evolutionWarehouseTable.GetWarehouseByCode(multiStoreCode);
                    }
                    break;
            }

            if (multiStoreModel.Response.RequestSuccessful)
            {
                multiStoreModel.Response = null;
                _defaultsModel.MultiStoreInstance = multiStoreModel;
            }
        }

        /// <summary>
        /// Evolution treats the number as a tax rate ID.
        /// </summary>
        private void SetTaxRateInstance(int taxRateNumber)
        {
            TaxRateModel taxRateModel = new TaxRateModel();
            switch ((EnumThirdPartyInterface)_zalvoviaDataSet.ThirdPartyInterface)
            {
                case EnumThirdPartyInterface.PastelAccounting:
                    PastelTaxRateTable pastelTaxRateTable = new PastelTaxRateTable(_zalvoviaDataSet.PastelPath, _companyConnected);
                    taxRateModel = pastelTaxRateTable.GetTaxRateByNumber(taxRateNumber);
                    break;

                case EnumThirdPartyInterface.PastelEvolution:
                    if (_pastelEvoSetting != null && _pastelEvoSetting.Response.RequestSuccessful)
                    {
                        EvolutionTaxRateTable evolutionTaxRateTable = new EvolutionTaxRateTable(_pastelEvoSetting, !_companyConnected);
                        taxRateModel = evolutionTaxRateTable.GetTaxRateByID(taxRateNumber);
                    }
                    break;
            }

            if (taxRateModel.Response.RequestSuccessful)
            {
                taxRateModel.Response = null;
                _defaultsModel.TaxRateInstance = taxRateModel;
            }
        }

        /// <summary>
        /// The user is always looked up. The string lookups are skipped when their code is the
        /// literal "none", and the tax rate lookup is skipped when taxRateNumber is negative, so a
        /// value of 0 is still looked up.
        /// </summary>
        public void LoadInvoicingDefaults(int pastelUserID, string salesManCode, string costCode, string multiStoreCode, int taxRateNumber)
        {
            SetPastelUserInstance(pastelUserID);
            // Only the user lookup uses the constructor's flag. With the default of false, that
            // lookup builds its Pastel table with false (or its Evolution table with true), and
            // every later lookup builds Pastel tables with true and Evolution tables with false.
            _companyConnected = true;

            if (salesManCode != "none")
            {
                SetSalesManInstance(salesManCode);
            }

            if (costCode != "none")
            {
                SetCostCodeInstance(costCode);
            }

            if (multiStoreCode != "none")
            {
                SetMultiStoreInstance(multiStoreCode);
            }

            if (taxRateNumber > -1)
            {
                SetTaxRateInstance(taxRateNumber);
            }

            // Marked successful even when every individual lookup failed or was skipped, so
            // callers must check each instance property to see what was actually found.
            _defaultsModel.Response = new ResponseStatus { RequestSuccessful = true };
        }

        /// <summary>
        /// Returns the same object on every call. A second LoadInvoicingDefaults replaces only the
        /// properties whose lookups succeed, and earlier values stay in the others.
        /// </summary>
        public InvoicingDefaultsModel InvoicingDefaultsInstance
        {
            get { return _defaultsModel; }
        }
    }
}
