/*
 * Saves a work order header as a new TempWorkOrderHeader row and then saves its lines through a
 * TempWorkOrderLineTable built from the same data set code or data set object. SaveTempWorkOrder
 * first checks the header and then every line, so nothing is inserted while any check fails. It
 * then builds the header parameters, inserts the header and reads back the new row's Number. That
 * number is written into WONumber and into each line's WorkOrderCode before the lines are saved in
 * order. GetParameters fills in a blank InvNum or Source on the passed object itself, so the
 * caller's instance keeps those defaults after the call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;

namespace SeldeMex.Property
{
    /// <summary>
    /// Provides methods for manipulating temp work order header data in the TempWorkOrderHeader table.
    /// </summary>
    public class TempWorkOrderHeaderTable : ZalvoviaTable
    {
        /// <summary>
        /// Used both to validate lines before the header insert and to insert them afterwards; each
        /// constructor builds it from the same source given to the base class.
        /// </summary>
        private TempWorkOrderLineTable _workOrderLineTable;

        public TempWorkOrderHeaderTable(string dataSetCode) : base(dataSetCode)
        {
            _workOrderLineTable = new TempWorkOrderLineTable(dataSetCode);
        }

        public TempWorkOrderHeaderTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
            _workOrderLineTable = new TempWorkOrderLineTable(zalvoviaDataSet);
        }

        /// <summary>
        /// Validate that the WorkOrder contains valid/required data.
        /// </summary>
        /// <param name="workOrderHeader">WorkOrderHeader instance to validate.</param>
        /// <returns>Message stating any reason the WorkOrderHeader is invalid.</returns>
        private string ValidateWorkOrderHeader(WorkOrderHeader workOrderHeader)
        {
            // An empty string means valid. Only the first failing check is reported, so a header
            // with both SupplierID and ItemID empty returns only the supplier message.
            string error = "";

            if (workOrderHeader.SupplierID.Length == 0)
            {
                error = "Work Order supplier code is empty.";
            }
            else if (workOrderHeader.ItemID.Length == 0)
            {
                error = "Work Order item code is empty.";
            }

            return error;
        }

        /// <summary>
        /// Get the required parameters to insert a work order header into the database.
        /// </summary>
        /// <param name="workOrderHeader">WorkOrderHeader instance.</param>
        /// <returns>List of SQL parameters.</returns>
        private List<Parameter> GetParameters(WorkOrderHeader workOrderHeader)
        {
            List<Parameter> parameters = new List<Parameter>();

            // Parameter names must match the @ placeholders in the INSERT in SaveTempWorkOrder.
            // The .Date call drops the time part of WODate.
            Parameter param = new Parameter("woDate", workOrderHeader.WODate.Date, SqlDbType.Date);
            parameters.Add(param);
            param = new Parameter("supplierID", workOrderHeader.SupplierID, SqlDbType.VarChar);
            parameters.Add(param);
            param = new Parameter("itemID", workOrderHeader.ItemID, SqlDbType.VarChar);
            parameters.Add(param);

            if (workOrderHeader.InvNum.Length == 0)
            {
                // If blank, default to "None".
                workOrderHeader.InvNum = "None";
            }
            // The default is written back into workOrderHeader, not only into the parameter.
            param = new Parameter("invNum", workOrderHeader.InvNum, SqlDbType.VarChar);
            parameters.Add(param);

            if (workOrderHeader.Source.Length == 0)
            {
                // If we don't get a source, default to "Maintenance".
                workOrderHeader.Source = "Maintenance";
            }
            param = new Parameter("source", workOrderHeader.Source, SqlDbType.VarChar);
            parameters.Add(param);

            param = new Parameter("pnNum", workOrderHeader.PNNum, SqlDbType.VarChar);
            parameters.Add(param);

            // Both branches add an invDate parameter, so the @invDate placeholder is always bound;
            // a missing invoice date is sent as null.
            if (workOrderHeader.InvoiceDate != null)
            {
                param = new Parameter("invDate", ((DateTime)workOrderHeader.InvoiceDate).Date, SqlDbType.DateTime);
                parameters.Add(param);
            }
            else
            {
                param = new Parameter("invDate", null, SqlDbType.DateTime);
                parameters.Add(param);
            }

            param = new Parameter("serviceQuality", workOrderHeader.ServiceQuality, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("dueDate", workOrderHeader.DueDate.Date, SqlDbType.DateTime);
            parameters.Add(param);
            param = new Parameter("comeback", workOrderHeader.Comeback, SqlDbType.Bit);
            parameters.Add(param);
            param = new Parameter("remarks", workOrderHeader.Remarks, SqlDbType.VarChar);
            parameters.Add(param);

            if (workOrderHeader.CompletedDate != null)
            {
                param = new Parameter("completedDate", ((DateTime)workOrderHeader.CompletedDate).Date, SqlDbType.DateTime);
                parameters.Add(param);
            }
            else
            {
                param = new Parameter("completedDate", null, SqlDbType.DateTime);
                parameters.Add(param);
            }

            if (workOrderHeader.CompletedTime != null)
            {
                // Only the time of day is kept, set on the fixed date 1899-12-30 and dropping
                // milliseconds; for example, a CompletedTime of 14:05:30.250 on any day becomes
                // 1899-12-30 14:05:30.
                param = new Parameter("completedTime", new DateTime(1899, 12, 30,
                    ((DateTime)workOrderHeader.CompletedTime).Hour,
                    ((DateTime)workOrderHeader.CompletedTime).Minute,
                    ((DateTime)workOrderHeader.CompletedTime).Second), SqlDbType.DateTime);
                parameters.Add(param);
            }
            else
            {
                param = new Parameter("completedTime", null, SqlDbType.DateTime);
                parameters.Add(param);
            }

            param = new Parameter("woSuppNotes", workOrderHeader.WOSuppNotes, SqlDbType.VarChar);
            parameters.Add(param);
            param = new Parameter("projectCode", workOrderHeader.ProjectCode, SqlDbType.VarChar);
            parameters.Add(param);
            param = new Parameter("taxPerc", workOrderHeader.TaxPerc, SqlDbType.Money);
            parameters.Add(param);
            param = new Parameter("oldTaxSystem", workOrderHeader.OldTaxSystem, SqlDbType.Bit);
            parameters.Add(param);
            param = new Parameter("taxCode", workOrderHeader.TaxCode, SqlDbType.Int);
            parameters.Add(param);
            // Every new temp header starts with email status 0 and a null email error, whatever
            // the header holds.
            param = new Parameter("emailStatus", 0, SqlDbType.Int);
            parameters.Add(param);
            param = new Parameter("emailError", null, SqlDbType.VarChar);
            parameters.Add(param);
            // Taken from the local clock when the parameters are built, not from any value on the
            // header.
            param = new Parameter("createdDate", DateTime.Now, SqlDbType.DateTime);
            parameters.Add(param);
            // Records the header's WONumber as it was before the save, because SaveTempWorkOrder
            // may later overwrite WONumber with the new temp row's number.
            param = new Parameter("originalWONumber", workOrderHeader.WONumber, SqlDbType.Int);
            parameters.Add(param);

            return parameters;
        }

        /// <summary>
        /// Save a temp work order to the database.
        /// </summary>
        /// <param name="workOrderHeader">WorkOrderHeader instance to save.</param>
        /// <returns>ResponseStatus indicating whether the record was saved or not.</returns>
        public ResponseStatus SaveTempWorkOrder(WorkOrderHeader workOrderHeader)
        {
            ResponseStatus responseStatus = new ResponseStatus();
            // Lines are checked only if the header passes, so a header error hides any line
            // errors.
            string validationError = ValidateWorkOrderHeader(workOrderHeader);

            if (validationError.Length == 0)
            {
                // Check to see that all of the work order lines are valid.
                if (workOrderHeader.WorkOrderLines.Count > 0)
                {
                    foreach (var line in workOrderHeader.WorkOrderLines)
                    {
                        // validationError is reused here, and the loop stops at the first line
                        // that fails, so only that line's message is kept.
                        validationError = _workOrderLineTable.ValidateWorkOrderLine(line);
                        if (validationError.Length > 0)
                        {
                            break;
                        }
                    }
                }

                if (validationError.Length == 0)
                {
                    // Things are valid, save the record.
                    string query = "INSERT INTO TempWorkOrderHeader([Date], SupplierID, ItemID, InvNum, Source, PNNum, InvDate, ServiceQuality, DueDate, Comeback, Remarks, CompletedDate, CompletedTime, WOSuppNotes, ProjectCode, TaxPerc, OldTaxSystem, TaxCode, EmailStatus, EmailError, CreatedTimeStamp, OriginalWONumber) "
                        + "output INSERTED.Number VALUES (@woDate, @supplierID, @itemID, @invNum, @source, @pnNum, @invDate, @serviceQuality, @dueDate, @comeback, @remarks, @completedDate, @completedTime, @woSuppNotes, @projectCode, @taxPerc, @oldTaxSystem, @taxCode, @emailStatus, @emailError, @createdDate, @originalWONumber)";

                    List<Parameter> parameters = GetParameters(workOrderHeader);

                    // The query's OUTPUT INSERTED.Number clause returns the new row's number,
                    // which the code below reads from NewRecordID.
                    responseStatus = SaveNewRecordIntScalar(query, parameters);

                    // WONumber is only replaced when there are lines to link. A header saved with
                    // no lines succeeds but keeps its old WONumber in the object, and a
                    // NewRecordID of 0 skips the line saves.
                    if (responseStatus.RequestSuccessful && responseStatus.NewRecordID != 0 && workOrderHeader.WorkOrderLines.Count > 0)
                    {
                        workOrderHeader.WONumber = responseStatus.NewRecordID;

                        // Lines are saved one at a time with no shared transaction, so a failed
                        // line leaves the header and earlier lines in place. The first failing
                        // line's outcome is returned and later lines are not tried; the header
                        // number stays in WONumber.
                        foreach (var line in workOrderHeader.WorkOrderLines)
                        {
                            // All the temp work order lines must link to the header just saved.
                            line.WorkOrderCode = workOrderHeader.WONumber;
                            // ItemID is passed so the line table can look up the damage details
                            // for this item before it inserts the line.
                            ResponseStatus lineStatus = _workOrderLineTable.SaveNewWorkOrderLine(line, workOrderHeader.ItemID);
                            if (!lineStatus.RequestSuccessful)
                            {
                                // The returned status becomes the failing line's status, so the
                                // header's status, including its NewRecordID, is not returned to
                                // the caller.
                                responseStatus = lineStatus;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    // Reached when a line failed validation. The message is the first failing
                    // line's, and no header or line has been inserted.
                    responseStatus.ResponseError = validationError;
                }
            }
            else
            {
                // Reached when the header failed validation. Lines were not checked and nothing
                // was inserted.
                responseStatus.ResponseError = validationError;
            }

            return responseStatus;
        }
    }
}
