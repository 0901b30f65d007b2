/*
 * Reads, creates and updates property work orders for a Zalvovia data set. A route flag sends a
 * new order either to the regular work order table or to a separate temporary work order table,
 * and the item code in the route is stamped onto the posted order first. Updates load the stored
 * order with its lines and are allowed only while its PNNum is empty. After that, the order is
 * refused as no longer editable.
 */
namespace ObroFen.ControllersProperty {
    using ObroFen.Classes;
    using System.Net.Http;
    using System.Web.Http;
    using SeldeMex.Property;
    using ObveTia.Classes;
    using ObroFenSettings.Classes;

    [RoutePrefix("api/workorders")]
    [Authorize]
    public class WorkOrderController : ApiController {
        [HttpGet]
        [Route("{dataSetCode}/{workOrderNumber:int}/{loadLines:bool}")]
        public WorkOrderHeader Get(string dataSetCode, int workOrderNumber, bool loadLines) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            WorkOrderHeader result = new WorkOrderHeader();
            
            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.UsesZalvovia) {
                    WorkOrderHeaderTable workOrderHeaderTable = new WorkOrderHeaderTable(zalvoviaDataSet);
                    // loadLines from the route is passed through unchanged to decide whether lines
                    // are read.
                    result = workOrderHeaderTable.GetWorkOrderByNumber(workOrderNumber, loadLines);
                } else {
                    result.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            } else {
                result.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return result;
        }

        [HttpPost]
        [Route("{dataSetCode}/{itemCode}/{tempWorkOrder:bool}")]
        public ResponseStatus Post(string dataSetCode, string itemCode, bool tempWorkOrder, WorkOrderHeader workOrder) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ResponseStatus result;

            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.UsesZalvovia) {
                    // The route's item code replaces any ItemID in the body before either save, so
                    // both tables receive the same item.
                    workOrder.ItemID = itemCode;

                    // tempWorkOrder picks the table: false saves through the regular work order
                    // table, and true saves through the temporary work order table.
                    if (!tempWorkOrder) {
                        WorkOrderHeaderTable workOrderHeaderTable = new WorkOrderHeaderTable(zalvoviaDataSet);
                        result = workOrderHeaderTable.SaveNewWorkOrder(workOrder);
                    } else {
                        TempWorkOrderHeaderTable workOrderHeaderTable = new TempWorkOrderHeaderTable(zalvoviaDataSet);
                        result = workOrderHeaderTable.SaveTempWorkOrder(workOrder);
                    }
                    
                } else {
                    result = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            } else {
                result = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return result;
        }

        [HttpPut]
        [Route("{dataSetCode}/{itemCode}/{workOrderNumber:int}")]
        public ResponseStatus Put(string dataSetCode, string itemCode, int workOrderNumber, WorkOrderHeader workOrder) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ResponseStatus result = new ResponseStatus();

            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.UsesZalvovia) {
                    WorkOrderHeaderTable workOrderHeaderTable = new WorkOrderHeaderTable(zalvoviaDataSet);
                    // The stored order is read with its lines, and UpdateExistingWorkOrder
                    // receives both it and the incoming order, so the table works from the stored
                    // state and the incoming changes together.
                    WorkOrderHeader existingWorkOrder = workOrderHeaderTable.GetWorkOrderByNumber(workOrderNumber, true);

                    // An empty PNNum is the only state that allows editing. Once it holds any
                    // value, the update is refused with an error status and nothing is written.
                    if (existingWorkOrder.PNNum.Length == 0) {
                        result = workOrderHeaderTable.UpdateExistingWorkOrder(existingWorkOrder, workOrder);
                    } else {
                        result.ResponseError = "Work Order " + workOrderNumber.ToString() + " has been updated and cannot be edited.";
                    }
                } else {
                    result = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            } else {
                result = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return result;
        }

    }
}
