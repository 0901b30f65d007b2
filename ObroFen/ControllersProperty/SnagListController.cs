/*
 * Handles snag list layouts and inspections for a Zalvovia data set: reading a layout by ID or by
 * property, building a new inspection from a property's layout, and listing inspections for an
 * item over a date range. It also reads, saves, updates and deletes single inspections.
 * Inspections that carry a tenant code get the tenant's name through GetCustomerDescription, which
 * asks the data set's linked accounting system, Pastel or Evolution, for the customer. Update and
 * delete first read the stored inspection and refuse to act once it is completed.
 */
namespace ObroFen.ControllersProperty {
    using ObroFen.Classes;
    using System;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Web.Http;
    using SeldeMex.Property;
    using ObveTia.Classes;
    using ObroFenSettings.Classes;
    using PastelDBContext.Classes;
    using EvolutionDBContext.Classes;

    [RoutePrefix("api/snaglists")]
    [Authorize]
    public class SnagListController : ApiController {

        /// <summary>
        /// Looks up a tenant's description by customer code in the accounting system linked to the
        /// data set. The result starts as the text "Customer not found." and is replaced only when
        /// the lookup reports success. A missing customer, a failed Evolution settings load, or an
        /// interface type other than Pastel and Evolution all yield that text instead of an error,
        /// so callers cannot tell these cases apart.
        /// </summary>
        private string GetCustomerDescription(ZalvoviaDataSet zalvoviaDataSet, string custCode) {
            string result = "Customer not found.";

            switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface) {
                case EnumThirdPartyInterface.Pastel:
                    PastelCustomerTable pastelCustomerTable = new PastelCustomerTable(zalvoviaDataSet.PastelPath, false);
                    // The three false flags are passed straight to the table's lookup, and this
                    // method only uses Description from the result.
                    CustomerModel pastelCustomerModel = pastelCustomerTable.GetCustomerByCode(zalvoviaDataSet, custCode, false, false, false);

                    if (pastelCustomerModel.Response.RequestSuccessful) {
                        result = pastelCustomerModel.Description;
                    }
                    break;

                case EnumThirdPartyInterface.Evolution:
                    // Evolution needs its connection settings first; if they cannot be loaded, no
                    // table is opened and the default text stays.
                    PastelEvoSetting pastelEvoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);

                    if (pastelEvoSetting.Response.RequestSuccessful) {
                        EvolutionCustomerTable evoCustomerTable = new EvolutionCustomerTable(pastelEvoSetting, false, true);
                        CustomerModel evoCustomerModel = evoCustomerTable.GetCustomerByCode(zalvoviaDataSet, custCode, false, false, false);
                        // The Evolution table is closed as soon as the single lookup is done,
                        // before the model's response is checked.
                        evoCustomerTable.CloseConnection();

                        if (evoCustomerModel.Response.RequestSuccessful) {
                            result = evoCustomerModel.Description;
                        }
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// Returns the snag list layout setup by snag list layout ID.
        /// </summary>
        /// <param name="snagListLayoutID">The ID of the snag list layout.</param>
        /// <returns>SnagListLayout containing the details of the snag list layout.</returns>
        [HttpGet]
        [ActionName("GetSnagListLayoutByID")]
        [Route("GetSnagListLayoutByID/{dataSetCode}/{snagListLayoutID:int}/")]
        public SnagListLayout GetSnagListLayoutByID(string dataSetCode, int snagListLayoutID) {
            // Every action follows the same pattern: a null data set gives a "data set not found"
            // response, a data set that does not use Zalvovia gives a software error response, and
            // only otherwise is the table class used.
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            // This empty layout is returned as it is only on the two error paths, where just its
            // Response is set.
            SnagListLayout result = new SnagListLayout();

            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.UsesZalvovia) {
                    SnagListLayoutTable snagListLayoutTable = new SnagListLayoutTable(zalvoviaDataSet);

                    // The true flag is passed through to the table's lookup;
                    // GetPropertySnagListLayout below takes no such flag.
                    result = snagListLayoutTable.GetSnagListLayoutByID(snagListLayoutID, true);
                } else {
                    result.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            } else {
                result.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return result;
        }
        
        /// <summary>
        /// Returns the snag list layout setup by property code.
        /// </summary>
        /// <param name="propertyCode">The code of the property.</param>
        /// <returns>SnagListLayout containing the details of the snag list layout.</returns>
        [HttpGet]
        [ActionName("GetPropertySnagListLayout")]
        [Route("GetPropertySnagListLayout/{dataSetCode}/{propertyCode}/")]
        public SnagListLayout GetPropertySnagListLayout(string dataSetCode, string propertyCode) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            SnagListLayout result = new SnagListLayout();

            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.UsesZalvovia) {
                    SnagListLayoutTable snagListLayoutTable = new SnagListLayoutTable(zalvoviaDataSet);

                    // Whatever Response the table sets on the layout is returned to the caller
                    // unchanged.
                    result = snagListLayoutTable.GetPropertySnagListLayout(propertyCode);
                } else {
                    result.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            } else {
                result.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return result;
        }

        /// <summary>
        /// Returns a new snag list inspection setup by property code.
        /// </summary>
        /// <param name="propertyCode">The code of the property.</param>
        /// <returns>SnagListInspectionHeader containing the details of the new snag list inspection.</returns>
        [HttpGet]
        [ActionName("GetNewSnagListInspection")]
        [Route("GetNewSnagListInspection/{dataSetCode}/{propertyCode}/")]
        public SnagListInspectionHeader GetNewSnagListInspection(string dataSetCode, string propertyCode) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            SnagListInspectionHeader result = new SnagListInspectionHeader();

            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.UsesZalvovia) {
                    SnagListLayoutTable snagListLayoutTable = new SnagListLayoutTable(zalvoviaDataSet);
                    // A new inspection is built from the property's layout, so the layout is
                    // loaded first, and its success decides whether an inspection is generated at
                    // all.
                    SnagListLayout newSnagListLayout = snagListLayoutTable.GetPropertySnagListLayout(propertyCode);

                    if (newSnagListLayout.Response.RequestSuccessful) {
                        SnagListInspectionHeaderTable snagListInspectionHeaderTable = new SnagListInspectionHeaderTable(zalvoviaDataSet);
                        result = snagListInspectionHeaderTable.GenerateNewInspection(newSnagListLayout, propertyCode);
                        if (result.TenantCode.Length > 0) {
                            // Only a non-empty tenant code triggers the accounting-system lookup;
                            // an inspection without a tenant keeps whatever description the
                            // generator set.
                            result.TenantDescription = GetCustomerDescription(zalvoviaDataSet, result.TenantCode);
                        }
                    } else {
                        // On a layout failure, the layout's own Response is copied onto the empty
                        // header, so the caller sees why no inspection was generated.
                        result.Response = newSnagListLayout.Response;
                    }
                } else {
                    result.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            } else {
                result.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return result;
        }


        /// <summary>
        /// Gets a snag list inspections by item code and date range.
        /// </summary>
        /// <param name="itemCode">The item code to filter the results by.</param>
        /// <param name="dateStart">The start date to filter the results by.</param>
        /// <param name="dateEnd">The end date to filter the results by.</param>
        /// <param name="loadLines">If true will load the snag list inspection lines also.</param>
        /// <returns>SnagListInspections containing the details of the snag list inspections by date range.</returns>
        [HttpGet]
        [ActionName("GetSnagListInspectionsByDate")]
        [Route("GetSnagListInspectionsByDate/{dataSetCode}/{itemCode}/{dateStart}/{dateEnd}/{loadLines:bool}/")]
        public SnagListInspections GetSnagListInspectionsByDate(string dataSetCode, string itemCode, string dateStart, string dateEnd, bool loadLines) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            SnagListInspections result = new SnagListInspections();

            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.UsesZalvovia) {
                    // Route dates must be exactly eight digits in year, month, day order, parsed
                    // with the invariant culture. Any other form makes ParseExact throw a
                    // FormatException, which is not caught here. Parsing happens only after the
                    // data set checks, so a bad data set code is reported before a bad date.
                    DateTime dtStart = DateTime.ParseExact(dateStart, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                    DateTime dtEnd = DateTime.ParseExact(dateEnd, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
                    SnagListInspectionHeaderTable snagListsTable = new SnagListInspectionHeaderTable(zalvoviaDataSet);

                    // Both dates carry a midnight time because the format has no time part; how
                    // the range bounds are applied is left to the table.
                    result = snagListsTable.GetSnagListsByDateRange(itemCode, dtStart, dtEnd, loadLines);
                    if (result.SnagListInspectionHeaders.Count > 0) {
                        // Each inspection with a tenant code gets its own customer lookup, and
                        // each lookup opens a new accounting-system table, so the cost grows with
                        // the number of inspections returned.
                        foreach (SnagListInspectionHeader snagListInspection in result.SnagListInspectionHeaders) {
                            if (snagListInspection.TenantCode.Length > 0) {
                                snagListInspection.TenantDescription = GetCustomerDescription(zalvoviaDataSet, snagListInspection.TenantCode);
                            }
                        }
                    }
                } else {
                    result.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            } else {
                result.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return result;
        }

        /// <summary>
        /// Gets snag list inspection by ID
        /// </summary>
        /// <param name="snagListInspectionID">The ID of the snag list inspection.</param>
        /// <param name="loadLines">If true will load the snag list inspection lines also.</param>
        /// <returns>SnagListInspectionHeader containing the details of the snag list inspection.</returns>
        [HttpGet]
        [Route("{dataSetCode}/{snagListInspectionID:int}/{loadLines:bool}")]
        public SnagListInspectionHeader Get(string dataSetCode, int snagListInspectionID, bool loadLines) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            SnagListInspectionHeader result = new SnagListInspectionHeader();

            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.UsesZalvovia) {
                    SnagListInspectionHeaderTable snagListInspectionHeaderTable = new SnagListInspectionHeaderTable(zalvoviaDataSet);

                    // loadLines is passed through, so the caller decides whether lines are loaded;
                    // the tenant description is filled in either way.
                    result = snagListInspectionHeaderTable.GetSnagListInspectionByID(snagListInspectionID, loadLines);
                    if (result.TenantCode.Length > 0) {
                        result.TenantDescription = GetCustomerDescription(zalvoviaDataSet, result.TenantCode);
                    }
                } else {
                    result.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            } else {
                result.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return result;
        }

        [HttpPost]
        [Route("{dataSetCode}/")]
        public ResponseStatus Post(string dataSetCode, SnagListInspectionHeader snagListInspection) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            // No default is needed, because every branch below assigns a ResponseStatus.
            ResponseStatus result;

            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.UsesZalvovia) {
                    SnagListInspectionHeaderTable snagListInspectionHeaderTable = new SnagListInspectionHeaderTable(zalvoviaDataSet);
                    // The posted header is saved as given, including whatever SnagListInspectionID
                    // it carries; this action does not change it.
                    result = snagListInspectionHeaderTable.SaveSnagListInspection(snagListInspection, true);
                } else {
                    result = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            } else {
                result = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return result;
        }

        [HttpPut]
        [Route("{dataSetCode}/{snagListInspectionID:int}")]
        public ResponseStatus Put(string dataSetCode, int snagListInspectionID, SnagListInspectionHeader snagListInspection) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            // Starts as an empty status, so the completed branch can set just its ResponseError.
            ResponseStatus result = new ResponseStatus();

            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.UsesZalvovia) {
                    // One table instance serves both the read of the stored record and the save,
                    // so both work against the same data set.
                    SnagListInspectionHeaderTable snagListInspectionHeaderTable = new SnagListInspectionHeaderTable(zalvoviaDataSet);
                    // The stored record is read to decide whether editing is allowed, because
                    // completed inspections cannot be changed. The body is then saved under the ID
                    // in the route, the record that was checked.
                    SnagListInspectionHeader existingWorkOrder = snagListInspectionHeaderTable.GetSnagListInspectionByID(snagListInspectionID, false);
                    if (!existingWorkOrder.Completed) {
                        snagListInspection.SnagListInspectionID = snagListInspectionID;
                        result = snagListInspectionHeaderTable.SaveSnagListInspection(snagListInspection, true);
                    } else {
                        // The refusal is reported by setting ResponseError on the status, and
                        // nothing is saved.
                        result.ResponseError = "Snag List Inspection with ID " + snagListInspectionID.ToString() + " has been completed and cannot be edited.";
                    }
                } else {
                    result = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            } else {
                result = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return result;
        }

        [HttpDelete]
        [Route("{dataSetCode}/{snagListInspectionID:int}")]
        public ResponseStatus Delete(string dataSetCode, int snagListInspectionID) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ResponseStatus result = new ResponseStatus();

            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.UsesZalvovia) {
                    SnagListInspectionHeaderTable snagListInspectionHeaderTable = new SnagListInspectionHeaderTable(zalvoviaDataSet);
                    // The stored inspection is read without lines, because only its Completed flag
                    // is needed for the check.
                    SnagListInspectionHeader existingWorkOrder = snagListInspectionHeaderTable.GetSnagListInspectionByID(snagListInspectionID, false);
                    if (!existingWorkOrder.Completed) {
                        // Deletion goes ahead only for an inspection not yet completed. A
                        // completed one is left in place, and the status carries the same message
                        // the update action uses.
                        result = snagListInspectionHeaderTable.DeleteSnagListInspection(snagListInspectionID);
                    } else {
                        result.ResponseError = "Snag List Inspection with ID " + snagListInspectionID.ToString() + " has been completed and cannot be edited.";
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
