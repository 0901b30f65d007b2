/*
 * Provides list, fetch, save, update and delete for maintenance types in one data set named by the
 * route. Every action resolves the data set first and answers a missing or non-Zalvovia one with a
 * prepared error response. Otherwise it delegates to a MaintenanceTypeTable built for that data
 * set. Write actions turn KeepConnectionOpen on for their one table call and then close the
 * connection explicitly.
 */
using SeldeMex.Property;
using ObroFen.Classes;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using System.Web.Http;

namespace ObroFen.ControllersProperty
{
    /// <summary>
    /// Routes sit under api/maintenancetypes and need an authenticated caller. Ids must be integers
    /// for the id routes to match.
    /// </summary>
    [RoutePrefix("api/maintenancetypes")]
    [Authorize]
    public class MaintenanceTypeController : ApiController
    {
        [HttpGet]
        [Route("{dataSetCode}")]
        public MaintenanceList Get(string dataSetCode)
        {
            // Returns null for an unknown code, and that null selects the data-set-not-found
            // branch below.
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            // Empty list returned with only Response set when the data set is missing or not
            // Zalvovia.
            MaintenanceList records = new MaintenanceList();

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.UsesZalvovia)
                {
                    MaintenanceTypeTable maintenanceTypeTable = new MaintenanceTypeTable(zalvoviaDataSet);
                    records = maintenanceTypeTable.GetAllMaintenanceTypes();
                }
                else
                {
                    records.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            }
            else
            {
                records.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return records;
        }
        /// <summary>
        /// Fetches one maintenance type by numeric id. The placeholder MaintenanceBase is returned
        /// with only Response set when the data set check fails.
        /// </summary>
        [HttpGet]
        [Route("{dataSetCode}/{id:int}")]
        public MaintenanceBase Get(string dataSetCode, int id)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            MaintenanceBase record = new MaintenanceBase();

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.UsesZalvovia)
                {
                    MaintenanceTypeTable maintenanceTypeTable = new MaintenanceTypeTable(zalvoviaDataSet);
                    record = maintenanceTypeTable.GetMaintenanceType(id);
                }
                else
                {
                    record.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            }
            else
            {
                record.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return record;
        }
        /// <summary>
        /// POST and PUT share this route and body type, so the HTTP verb alone decides between
        /// saving a new type and updating an existing one.
        /// </summary>
        [HttpPost]
        [Route("{dataSetCode}")]
        public ResponseStatus Post(string dataSetCode, MaintenanceBase type)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            // response is assigned on every branch below, so it needs no starting value.
            ResponseStatus response;

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.UsesZalvovia)
                {
                    // KeepConnectionOpen is set before the save runs and CloseConnection follows
                    // right after. Further table calls in this action belong between these two
                    // lines.
                    MaintenanceTypeTable maintenanceTypeTable = new MaintenanceTypeTable(zalvoviaDataSet) { KeepConnectionOpen = true };
                    response = maintenanceTypeTable.SaveMaintenanceType(type);
                    maintenanceTypeTable.CloseConnection();
                }
                else
                {
                    response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            }
            else
            {
                response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return response;
        }
        /// <summary>
        /// The type to update is identified from the body, because the route carries only the data
        /// set code.
        /// </summary>
        [HttpPut]
        [Route("{dataSetCode}")]
        public ResponseStatus Put(string dataSetCode, MaintenanceBase type)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ResponseStatus response;

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.UsesZalvovia)
                {
                    // Uses the same open-then-close sequence as the save, wrapped around a single
                    // table call.
                    MaintenanceTypeTable maintenanceTypeTable = new MaintenanceTypeTable(zalvoviaDataSet) { KeepConnectionOpen = true };
                    response = maintenanceTypeTable.UpdateMaintenanceType(type);
                    maintenanceTypeTable.CloseConnection();
                }
                else
                {
                    response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            }
            else
            {
                response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return response;
        }
        /// <summary>
        /// Deletes by numeric id. Success or failure comes back in the ResponseStatus that the
        /// table returns.
        /// </summary>
        [HttpDelete]
        [Route("{dataSetCode}/{id:int}")]
        public ResponseStatus Delete(string dataSetCode, int id)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ResponseStatus response;

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.UsesZalvovia)
                {
                    // The connection is kept open only for the delete call and closed immediately
                    // afterward.
                    MaintenanceTypeTable maintenanceTypeTable = new MaintenanceTypeTable(zalvoviaDataSet) { KeepConnectionOpen = true };
                    response = maintenanceTypeTable.DeleteMaintenanceType(id);
                    maintenanceTypeTable.CloseConnection();
                }
                else
                {
                    response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            }
            else
            {
                response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return response;
        }
    }
}
