/*
 * Provides list, fetch, save, update and delete for maintenance items in one data set named in the
 * route. Each action resolves the data set and answers a missing or non-Zalvovia one with a
 * prepared error response. Otherwise it delegates to a MaintenanceItemTable built for that data
 * set and returns its result unchanged. The read actions use the table as constructed. The write
 * actions switch KeepConnectionOpen on, run one table call, and then call CloseConnection.
 */
using SeldeMex.Property;
using ObroFen.Classes;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using System.Web.Http;

namespace ObroFen.ControllersProperty
{
    /// <summary>
    /// Routes sit under api/maintenanceitems and need an authenticated caller. Ids are constrained
    /// to int, so a non-numeric id segment matches no route here.
    /// </summary>
    [RoutePrefix("api/maintenanceitems")]
    [Authorize]
    public class MaintenanceItemController : ApiController
    {
        /// <summary>
        /// Returns every maintenance item. For a missing or non-Zalvovia data set, the empty list
        /// comes back with only Response filled.
        /// </summary>
        [HttpGet]
        [Route("{dataSetCode}")]
        public MaintenanceList Get(string dataSetCode)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            MaintenanceList records = new MaintenanceList();

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.UsesZalvovia)
                {
                    MaintenanceItemTable maintenanceItemTable = new MaintenanceItemTable(zalvoviaDataSet);
                    records = maintenanceItemTable.GetAllMaintenanceItems();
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
        /// Fetches a single item by numeric id. When the data set check fails, the new
        /// MaintenanceBase is returned with only its Response set.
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
                    MaintenanceItemTable maintenanceItemTable = new MaintenanceItemTable(zalvoviaDataSet);
                    record = maintenanceItemTable.GetMaintenanceItem(id);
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
        /// POST and PUT share the same route and the same body type, so the HTTP verb alone decides
        /// whether the item is saved as new or updated.
        /// </summary>
        [HttpPost]
        [Route("{dataSetCode}")]
        public ResponseStatus Post(string dataSetCode, MaintenanceBase item)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            // response has no initial value because every branch below assigns it, which the
            // compiler checks before the return.
            ResponseStatus response;

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.UsesZalvovia)
                {
                    // KeepConnectionOpen is set in the initializer, before the save runs, and
                    // CloseConnection follows right after. Any further table call added to this
                    // action belongs between these two lines.
                    MaintenanceItemTable maintenanceItemTable = new MaintenanceItemTable(zalvoviaDataSet) { KeepConnectionOpen = true };
                    response = maintenanceItemTable.SaveMaintenanceItem(item);
                    maintenanceItemTable.CloseConnection();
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
        [HttpPut]
        [Route("{dataSetCode}")]
        public ResponseStatus Put(string dataSetCode, MaintenanceBase item)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ResponseStatus response;

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.UsesZalvovia)
                {
                    // The update uses the same keep-open and close sequence as the save. The
                    // item's identity comes from the body, because the route carries only the data
                    // set code.
                    MaintenanceItemTable maintenanceItemTable = new MaintenanceItemTable(zalvoviaDataSet) { KeepConnectionOpen = true };
                    response = maintenanceItemTable.UpdateMaintenanceItem(item);
                    maintenanceItemTable.CloseConnection();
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
        /// Deletes by numeric id. The outcome, including any failure inside the table, is reported
        /// in the ResponseStatus that the table returns.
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
                    MaintenanceItemTable maintenanceItemTable = new MaintenanceItemTable(zalvoviaDataSet) { KeepConnectionOpen = true };
                    response = maintenanceItemTable.DeleteMaintenanceItem(id);
                    maintenanceItemTable.CloseConnection();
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
