/*
 * Manages maintenance locations for one data set named in the route. Every route also carries a
 * locationType number that is handed to MaintenanceLocTable's constructor, so listing, fetching,
 * saving, updating and deleting all go through a table built for that type. Each action first
 * resolves the data set and returns a prepared error response when it is missing or not Zalvovia.
 * Write actions keep the table's connection open for their single call and close it afterward.
 */
using SeldeMex.Property;
using ObroFen.Classes;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using System.Web.Http;

namespace ObroFen.ControllersProperty
{
    /// <summary>
    /// Routes sit under api/maintenancelocations and need an authenticated caller. Both
    /// locationType and id must be integers for a route to match.
    /// </summary>
    [RoutePrefix("api/maintenancelocations")]
    [Authorize]
    public class MaintenanceLocController : ApiController
    {
        /// <summary>
        /// locationType reaches the table as a plain int with no validation. Any integer that
        /// satisfies the route constraint is accepted.
        /// </summary>
        [HttpGet]
        [Route("{dataSetCode}/{locationType:int}")]
        public MaintenanceList Get(string dataSetCode, int locationType)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            // Starts empty so that the failure branches can return it with only Response set.
            MaintenanceList records = new MaintenanceList();

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.UsesZalvovia)
                {
                    MaintenanceLocTable maintenanceLocTable = new MaintenanceLocTable(zalvoviaDataSet, locationType);
                    records = maintenanceLocTable.GetAllMaintenanceLocations();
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
        /// Takes three segments: the data set code, then the numeric location type, then the
        /// numeric record id.
        /// </summary>
        [HttpGet]
        [Route("{dataSetCode}/{locationType:int}/{id:int}")]
        public MaintenanceBase Get(string dataSetCode, int locationType, int id)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            // When the data set check fails, this placeholder is returned with only Response
            // filled.
            MaintenanceBase record = new MaintenanceBase();

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.UsesZalvovia)
                {
                    MaintenanceLocTable maintenanceLocTable = new MaintenanceLocTable(zalvoviaDataSet, locationType);
                    record = maintenanceLocTable.GetMaintenanceLocation(id);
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
        /// The location type comes from the route and is fixed on the table before the save runs.
        /// </summary>
        [HttpPost]
        [Route("{dataSetCode}/{locationType:int}")]
        public ResponseStatus Post(string dataSetCode, int locationType, MaintenanceBase maintenance)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ResponseStatus response;

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.UsesZalvovia)
                {
                    // KeepConnectionOpen is set before the save and CloseConnection follows
                    // immediately. Any extra table call added here belongs between the two.
                    MaintenanceLocTable maintenanceLocTable = new MaintenanceLocTable(zalvoviaDataSet, locationType) { KeepConnectionOpen = true };
                    response = maintenanceLocTable.SaveMaintenanceLocation(maintenance);
                    maintenanceLocTable.CloseConnection();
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
        /// Shares its route with POST, so the HTTP verb alone picks between saving a new location
        /// and updating an existing one.
        /// </summary>
        [HttpPut]
        [Route("{dataSetCode}/{locationType:int}")]
        public ResponseStatus Put(string dataSetCode, int locationType, MaintenanceBase maintenance)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ResponseStatus response;

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.UsesZalvovia)
                {
                    // Uses the same keep-open and close sequence as the save, with the type again
                    // taken from the route.
                    MaintenanceLocTable maintenanceLocTable = new MaintenanceLocTable(zalvoviaDataSet, locationType) { KeepConnectionOpen = true };
                    response = maintenanceLocTable.UpdateMaintenanceLocation(maintenance);
                    maintenanceLocTable.CloseConnection();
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
        /// Both the location type and the id come from the route. The type is given to the table's
        /// constructor before the delete runs.
        /// </summary>
        [HttpDelete]
        [Route("{dataSetCode}/{locationType:int}/{id:int}")]
        public ResponseStatus Delete(string dataSetCode, int locationType, int id)
        {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ResponseStatus response;

            if (zalvoviaDataSet != null)
            {
                if (zalvoviaDataSet.UsesZalvovia)
                {
                    MaintenanceLocTable maintenanceLocTable = new MaintenanceLocTable(zalvoviaDataSet, locationType) { KeepConnectionOpen = true };
                    response = maintenanceLocTable.DeleteMaintenanceLocation(id);
                    maintenanceLocTable.CloseConnection();
                }
                else
                {
                    response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            }
            else
            {
                // This error response is returned without any table being created, so no
                // connection is opened.
                response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return response;
        }
    }
}
