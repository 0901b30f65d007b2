using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using System;
using System.Collections.Generic;

namespace ObroFen.Classes
{
    /// <summary>
    /// Helper methods for controllers.
    /// </summary>
    public static class ControllerHelper
    {
        /// <summary>
        /// These texts are returned to callers as ResponseError values.
        /// </summary>
        private const string DATASET_ZALVOVIA_SOFTWARE_ERROR = "Dataset does not use Zalvovia Software.";

        private const string DATASET_NOT_FOUND_ERROR = "Dataset does not exist.";

        private const string ZALVOVIA_DB_EVO_SETTING_ERROR = "Zalvovia database does not contain Evolution connection settings.";

        private const string SETTINGS_DB_EVO_SETTING_ERROR = "Dataset configuration does not contain Evolution connection settings.";

        private const string DATASET_RELATIONS_ONLY_ERROR = "The requested operation is only supported for Zalvovia Relations datasets.";

        private const string ZALVOVIA_DB_XERO_SETTING_ERROR = "Zalvovia database does not contain Xero connection settings.";

        /// <summary>
        /// Gets the Evolution connection settings from the Zalvovia database.
        /// </summary>
        /// <param name="zalvoviaDataSet"></param>
        /// <returns></returns>
        private static PastelEvoSetting GetPastelEvoSettingFromZalvoviaDB(ZalvoviaDataSet zalvoviaDataSet)
        {
            // Used for datasets that use Zalvovia. The settings are read from that dataset's own
            // database.
            var pastelEvoSettingsTable = new PastelEvoSettingsTable(zalvoviaDataSet);
            return pastelEvoSettingsTable.GetPastelEvoSetting();
        }

        /// <summary>
        /// Gets the Evolution connection settings from the Zalvovia settings database.
        /// </summary>
        /// <param name="zalvoviaDataSet"></param>
        /// <returns></returns>
        private static PastelEvoSetting GetPastelEvoSettingFromSettingsDB(ZalvoviaDataSet zalvoviaDataSet)
        {
            // Used for datasets that do not use Zalvovia. The settings come from the shared
            // settings database, keyed by dataset ID.
            var zalvoviaEvoConnInfoTable = new EvoConnInfoTable();
            var evoConnInfo = zalvoviaEvoConnInfoTable.GetByZalvoviaDataSetID(zalvoviaDataSet.ZalvoviaDataSetID);

            var pastelEvoSetting = new PastelEvoSetting() { Response = new ResponseStatus() };

            // An ID of 0 is treated as "no row found". The default setting is then returned
            // without the success flag set here.
            if(evoConnInfo.EvoConnInfoID != 0)
            {
                // Only this path marks the response successful. Callers check that flag before
                // opening an Evolution connection.
                pastelEvoSetting = new PastelEvoSetting()
                {
                    ServerName = evoConnInfo.ServerName,
                    ServerUser = evoConnInfo.ServerUser,
                    ServerPass = evoConnInfo.ServerPass,
                    EvolutionDBName = evoConnInfo.CompanyDBName,
                    UseDefaultEvoCommon = evoConnInfo.UseDefaultEvoCommon,
                    CommonServerName = evoConnInfo.CommonServerName,
                    CommonServerUser = evoConnInfo.CommonServerUser,
                    CommonServerPass = evoConnInfo.CommonServerPass,
                    CommonDBName = evoConnInfo.CommonDBName,
                    EvoBranchID = evoConnInfo.EvoBranchID,
                    Response = new ResponseStatus()
                    {
                        RequestSuccessful = true
                    }
                };
            }
            return pastelEvoSetting;
        }

        /// <summary>
        /// Gets the Xero connections settings from the Zalvovia database.
        /// </summary>
        /// <param name="zalvoviaDataSet"></param>
        /// <returns></returns>
        private static XeroSetting GetXeroSettingFromZalvoviaDB(ZalvoviaDataSet zalvoviaDataSet)
        {
            var xeroSettingsTable = new XeroSettingsTable(zalvoviaDataSet);
            return xeroSettingsTable.GetXeroSetting();
        }

        /// <summary>
        /// Gets 'no settings' internal error response for when Zalvovia database is used.
        /// </summary>
        /// <returns></returns>
        private static ResponseStatus GetZalvoviaDBEvoSettingErrorResponse()
        {
            return new ResponseStatus() { ResponseError = ZALVOVIA_DB_EVO_SETTING_ERROR };
        }

        /// <summary>
        /// Gets 'no settings' internal error response for when Zalvovia settings database is used.
        /// </summary>
        /// <returns></returns>
        private static ResponseStatus GetSettingsDBEvoSettingErrorResponse()
        {
            return new ResponseStatus() { ResponseError = SETTINGS_DB_EVO_SETTING_ERROR };
        }

        /// <summary>
        /// Gets 'no settings' internal error response for Xero when no settings exist in the Zalvovia database.
        /// </summary>
        /// <returns></returns>
        private static ResponseStatus GetZalvoviaDBXeroSettingErrorResponse()
        {
            return new ResponseStatus() { ResponseError = ZALVOVIA_DB_XERO_SETTING_ERROR };
        }

        /// <summary>
        /// Gets a dataset by code.
        /// </summary>
        /// <param name="dataSetCode"></param>
        /// <returns></returns>
        public static ZalvoviaDataSet GetZalvoviaDataSet(string dataSetCode)
        {
            // Codes are matched case-insensitively by normalising, e.g. " abc1 " becomes "ABC1". A
            // null code throws here.
            dataSetCode = dataSetCode.Trim().ToUpper();

            var zalvoviaDataSetsTable = new ZalvoviaDataSetsTable();
            return zalvoviaDataSetsTable.GetZalvoviaDataSetByCode(dataSetCode);
        }

        /// <summary>
        /// Gets a list of all datasets using Zalvovia software.
        /// </summary>
        /// <returns></returns>
        public static List<ZalvoviaDataSet> GetAllZalvoviaDataSets(EnumZalvoviaClient zalvoviaClient)
        {
            var zalvoviaDataSetsTable = new ZalvoviaDataSetsTable();
            return zalvoviaDataSetsTable.GetAllZalvoviaDataSets(zalvoviaClient);
        }

        /// <summary>
        /// Gets the Evolution connection settings.
        /// </summary>
        /// <param name="zalvoviaDataSet"></param>
        /// <returns></returns>
        public static PastelEvoSetting GetPastelEvoSetting(ZalvoviaDataSet zalvoviaDataSet)
        {
            PastelEvoSetting pastelEvoSetting;
            // The branch must match GetPastelEvoSettingErrorResponse, so that a failure names the
            // store that was searched.
            if(zalvoviaDataSet.UsesZalvovia == true)
            {
                pastelEvoSetting = GetPastelEvoSettingFromZalvoviaDB(zalvoviaDataSet);
            }
            else
            {
                pastelEvoSetting = GetPastelEvoSettingFromSettingsDB(zalvoviaDataSet);           
            }
            return pastelEvoSetting;
        }

        /// <summary>
        /// Gets the Xero settings.
        /// </summary>
        /// <param name="zalvoviaDataSet"></param>
        /// <returns></returns>
        public static XeroSetting GetXeroSetting(ZalvoviaDataSet zalvoviaDataSet)
        {
            var xeroSettings = new XeroSetting();

            // Non-Zalvovia datasets keep the blank setting. They have no other Xero store.
            if(zalvoviaDataSet.UsesZalvovia == true)
            {
                xeroSettings = GetXeroSettingFromZalvoviaDB(zalvoviaDataSet);
            }

            return xeroSettings;
        }

        /// <summary>
        /// Gets the Evolution 'no settings' internal error response.
        /// </summary>
        /// <param name="zalvoviaDataSet"></param>
        /// <returns></returns>
        public static ResponseStatus GetPastelEvoSettingErrorResponse(ZalvoviaDataSet zalvoviaDataSet)
        {
            ResponseStatus responseStatus;
            if(zalvoviaDataSet.UsesZalvovia == true)
            {
                responseStatus = GetZalvoviaDBEvoSettingErrorResponse();
            }
            else
            {
                responseStatus = GetSettingsDBEvoSettingErrorResponse();
            }
            return responseStatus;
        }

        /// <summary>
        /// Gets the Xero 'no settings' internal error response.
        /// </summary>
        /// <param name="zalvoviaDataSet"></param>
        /// <returns></returns>
        public static ResponseStatus GetXeroSettingErrorResponse(ZalvoviaDataSet zalvoviaDataSet)
        {
            // The default text covers non-Zalvovia datasets, which GetXeroSetting never fills.
            var responseStatus = new ResponseStatus() { ResponseError = "Not supported." };

            if (zalvoviaDataSet.UsesZalvovia)
            {
                responseStatus = GetZalvoviaDBXeroSettingErrorResponse();
            }

            return responseStatus;
        }

        /// <summary>
        /// Gets the Zalvovia Dataset Zalvovia Software Error.
        /// </summary>
        /// <returns></returns>
        public static ObveTia.Classes.ResponseStatus GetZalvoviaSoftwareErrorResponse()
        {
            return new ResponseStatus() { ResponseError = DATASET_ZALVOVIA_SOFTWARE_ERROR };
        }

        /// <summary>
        /// Gets the Zalvovia Dataset not found error.
        /// </summary>
        /// <returns></returns>
        public static ObveTia.Classes.ResponseStatus GetDataSetNotFoundErrorResponse()
        {
            return new ResponseStatus() { ResponseError = DATASET_NOT_FOUND_ERROR };
        }

        /// <summary>
        /// Gets the Zalvovia Dataset not a relations only error.
        /// </summary>
        /// <returns></returns>
        public static ObveTia.Classes.ResponseStatus GetDataSetRelationsOnlyResponse()
        {
            return new ResponseStatus() { ResponseError = DATASET_RELATIONS_ONLY_ERROR };
        }
    }
}
