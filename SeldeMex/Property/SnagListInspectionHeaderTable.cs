/*
 * Reads, creates, saves and deletes snag-list inspection headers in the SnagListInspectionHeader
 * table, and hands each header's lines to a SnagListInspectionLinesTable built over the same data
 * set or data set code. GenerateNewInspection builds an unsaved header from a layout: it copies
 * the layout's titles and flattens the layout's areas and area items into lines. Because that
 * header's ID is still 0, SaveSnagListInspection then inserts it and writes the lines under the
 * new ID. Loads map each row through GetInstanceFromRow and then fill in contract details from
 * ContractTable. Outcomes come back in the object's Response or in the returned ResponseStatus, so
 * callers check RequestSuccessful.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;

namespace SeldeMex.Property
{
    public class SnagListInspectionHeaderTable : ZalvoviaTable
    {
        /// <summary>
        /// Built from the same constructor argument as this table, so header and line queries use
        /// the same data set.
        /// </summary>
        private SnagListInspectionLinesTable _snagListInspectionLinesTable;

        public SnagListInspectionHeaderTable(string dataSetCode) : base(dataSetCode)
        {
            _snagListInspectionLinesTable = new SnagListInspectionLinesTable(dataSetCode);
        }

        public SnagListInspectionHeaderTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
            _snagListInspectionLinesTable = new SnagListInspectionLinesTable(zalvoviaDataSet);
        }

        /// <summary>
        /// Maps one header row to an object. TenantCode, OccupationDate, MoveOutDate and the lines
        /// are not read from this row; the callers fill them in afterwards through SetContractInfo
        /// and the line table.
        /// </summary>
        private SnagListInspectionHeader GetInstanceFromRow(DataRow row)
        {
            return new SnagListInspectionHeader
            {
                SnagListInspectionID = TryParseHelper.TryParseInt(row["SnagListInspectionID"]),
                SnagListLayoutID = TryParseHelper.TryParseInt(row["SnagListLayoutID"]),
                ContractID = TryParseHelper.TryParseInt(row["ContractID"]),
                BookingNumber = TryParseHelper.TryParseInt(row["BookingNumber"]),
                HeaderText = TryParseHelper.TryParseString(row["HeaderText"]),
                OptionOneTitle = TryParseHelper.TryParseString(row["OptionOneTitle"]),
                OptionTwoTitle = TryParseHelper.TryParseString(row["OptionTwoTitle"]),
                DateCreated = TryParseHelper.TryParseDate(row["DateCreated"]),
                DateLastUpdated = TryParseHelper.TryParseDate(row["DateLastUpdated"]),
                DateSigned = TryParseHelper.TryParseDate(row["DateSigned"]),
                Completed = TryParseHelper.TryParseBool(row["Completed"]),
                ItemCode = TryParseHelper.TryParseString(row["ItemCode"])
            };
        }

        private string ConstructSaveQuery(bool newRecord)
        {
            var queryString = "";

            if (newRecord)
            {
                queryString = "INSERT INTO SnagListInspectionHeader (SnagListLayoutID, ContractID, BookingNumber, HeaderText, "
                    + "OptionOneTitle, OptionTwoTitle, DateCreated, DateLastUpdated, DateSigned, Completed, ItemCode) output "
                    + "INSERTED.SnagListInspectionID VALUES (@snagListLayoutID, @contractID, @bookingNumber, @headerText, "
                    + "@optionOneTitle, @optionTwoTitle, @dateCreated, @dateLastUpdated, @dateSigned, @completed, @itemCode)";
            }
            else
            {
                queryString = "UPDATE SnagListInspectionHeader SET SnagListLayoutID = @snagListLayoutID, ContractID = @contractID, "
                    + "BookingNumber = @bookingNumber, HeaderText = @headerText, OptionOneTitle = @optionOneTitle, OptionTwoTitle = @optionTwoTitle, "
                    + "DateCreated = @dateCreated, DateLastUpdated = @dateLastUpdated, DateSigned = @dateSigned, Completed = @completed, "
                    + "ItemCode = @itemCode WHERE SnagListInspectionID = @snagListInspectionID";
            }

            return queryString;
        }

        /// <summary>
        /// Builds the eleven column parameters that both statements use. Their names must match the
        /// @ placeholders in ConstructSaveQuery.
        /// </summary>
        private List<Parameter> ConstructSaveParameters(SnagListInspectionHeader snagListInspection)
        {
            var parameters = new List<Parameter>();
            var newParameter = new Parameter("snagListLayoutID", snagListInspection.SnagListLayoutID, SqlDbType.Int);
            parameters.Add(newParameter);

            newParameter = new Parameter("contractID", snagListInspection.ContractID, SqlDbType.Int);
            parameters.Add(newParameter);

            newParameter = new Parameter("bookingNumber", snagListInspection.BookingNumber, SqlDbType.Int);
            parameters.Add(newParameter);

            newParameter = new Parameter("headerText", snagListInspection.HeaderText, SqlDbType.VarChar);
            parameters.Add(newParameter);

            newParameter = new Parameter("optionOneTitle", snagListInspection.OptionOneTitle, SqlDbType.VarChar);
            parameters.Add(newParameter);

            newParameter = new Parameter("optionTwoTitle", snagListInspection.OptionTwoTitle, SqlDbType.VarChar);
            parameters.Add(newParameter);

            newParameter = new Parameter("dateCreated", snagListInspection.DateCreated, SqlDbType.DateTime);
            parameters.Add(newParameter);

            newParameter = new Parameter("dateLastUpdated", snagListInspection.DateLastUpdated, SqlDbType.DateTime);
            parameters.Add(newParameter);

            newParameter = new Parameter("dateSigned", snagListInspection.DateSigned, SqlDbType.DateTime);
            parameters.Add(newParameter);

            newParameter = new Parameter("completed", snagListInspection.Completed, SqlDbType.Bit);
            parameters.Add(newParameter);

            newParameter = new Parameter("itemCode", snagListInspection.ItemCode, SqlDbType.VarChar);
            parameters.Add(newParameter);

            // Only an existing header gets the key parameter, and only the UPDATE uses it. This
            // test and newRecord in SaveSnagListInspection both turn on an ID of 0, so the chosen
            // query and its parameters stay in step.
            if(snagListInspection.SnagListInspectionID != 0)
            {
                newParameter = new Parameter("snagListInspectionID", snagListInspection.SnagListInspectionID, SqlDbType.Int);
                parameters.Add(newParameter);
            }

            return parameters;
        }

        /// <summary>
        /// Fills a header's contract fields in place. With ContractID 0 it looks up the contract
        /// for the header's ItemCode at today's date; otherwise it loads the given contract by ID.
        /// </summary>
        private void SetContractInfo(SnagListInspectionHeader snagListInspection)
        {
            var contractTable = new ContractTable(DataSet);
            DBModelsProperty.DBContract dbContract;

            if(snagListInspection.ContractID == 0)
            {
                dbContract = contractTable.GetContractByDate(DateTime.Now.Date, snagListInspection.ItemCode);
            }
            else
            {
                dbContract = contractTable.GetContractByID(snagListInspection.ContractID);
            }

            // Only a found contract, one with a nonzero ID, changes the header. ContractID is then
            // set as well, so a later save stores the link. An item with no contract today keeps
            // ContractID 0.
            if(dbContract.ID != 0)
            {
                snagListInspection.ContractID = dbContract.ID;
                snagListInspection.TenantCode = dbContract.CustomerCode;
                snagListInspection.OccupationDate = dbContract.DateStart;
                snagListInspection.MoveOutDate = dbContract.DateEnd;
            }
        }

        private void SetBookingInfo(SnagListInspectionHeader snagListInspection)
        {
        }

        /// <summary>
        /// Builds an inspection in memory only and writes nothing. SnagListInspectionID stays 0, so
        /// SaveSnagListInspection will insert it. ContractID also starts at 0, so SetContractInfo
        /// searches by today's date for the given item code.
        /// </summary>
        public SnagListInspectionHeader GenerateNewInspection(SnagListLayout snagListLayout, string itemCode)
        {
            var newInspection = new SnagListInspectionHeader();
            newInspection.SnagListLayoutID = snagListLayout.SLLayoutID;
            newInspection.ItemCode = itemCode;
            SetContractInfo(newInspection);

            if (newInspection.ContractID == 0)
            {
                SetBookingInfo(newInspection);
            }

            //copy the areas and their items over too
            newInspection.HeaderText = snagListLayout.HeaderText;
            newInspection.OptionOneTitle = snagListLayout.OptionOneTitle;
            newInspection.OptionTwoTitle = snagListLayout.OptionTwoTitle;

            // Areas become one flat list of lines. Each area adds one Area line numbered by
            // AreaNumber, followed by one AreaItem line per item that carries the parent's
            // SLAreaID. For example, areas with 2 and 0 items give Area, AreaItem, AreaItem, Area.
            if(snagListLayout.SnagListAreas != null && snagListLayout.SnagListAreas.Count > 0)
            {
                foreach(var area in snagListLayout.SnagListAreas)
                {
                    var line = new SnagListInspectionLine();
                    line.LineType = EnumSnagListInspectionLineType.Area;
                    line.LineNumber = area.AreaNumber;
                    line.LineText = area.AreaTitle;
                    line.AreaID = area.SLAreaID;
                    newInspection.SnagListInspectionLines.Add(line);

                    if(area.SnagListAreaItems != null && area.SnagListAreaItems.Count > 0)
                    {
                        foreach(var item in area.SnagListAreaItems)
                        {
                            line = new SnagListInspectionLine();
                            line.LineType = EnumSnagListInspectionLineType.AreaItem;
                            line.LineNumber = item.LineNumber;
                            line.LineText = item.ItemTitle;
                            line.AreaID = area.SLAreaID;
                            line.AreaItemID = item.SLAItemID;
                            newInspection.SnagListInspectionLines.Add(line);
                        }
                    }
                }
            }

            // Success is set whether or not a contract was found and whether or not the layout had
            // any areas.
            newInspection.Response = new ResponseStatus { RequestSuccessful = true };
            return newInspection;
        }

        /// <summary>
        /// Loads one header by key. If the read fails, it returns an empty header whose Response
        /// carries the failure. Lines are loaded by a second query unless loadLines is false.
        /// </summary>
        public SnagListInspectionHeader GetSnagListInspectionByID(int id, bool loadLines = true)
        {
            var queryString = "SELECT * FROM SnagListInspectionHeader WHERE SnagListInspectionID = @id";
            var parameters = new List<Parameter>();
            var newParameter = new Parameter("id", id, SqlDbType.Int);
            parameters.Add(newParameter);

            var dt = GetRows(queryString, parameters, out ResponseStatus responseStatus);
            var snagListInspection = new SnagListInspectionHeader();

            if (responseStatus.RequestSuccessful)
            {
                snagListInspection = GetInstanceFromRow(dt.Rows[0]);

                // ContractID is nonzero on this branch, so SetContractInfo reloads that contract
                // by ID rather than searching by date.
                if(snagListInspection.ContractID != 0)
                {
                    SetContractInfo(snagListInspection);
                }
                else if(snagListInspection.BookingNumber != 0)
                {
                    SetBookingInfo(snagListInspection);
                }

                if(loadLines)
                {
                    snagListInspection.SnagListInspectionLines = _snagListInspectionLinesTable.GetAllLinesByInspectionID(snagListInspection.SnagListInspectionID);
                }
            }

            snagListInspection.Response = responseStatus;
            return snagListInspection;
        }

        /// <summary>
        /// Returns one item's headers created within the date range, newest first. Each header can
        /// cost further reads for its contract and its lines; passing loadLines as false skips one
        /// line query per header.
        /// </summary>
        public SnagListInspections GetSnagListsByDateRange(string itemCode, DateTime dateRangeStart, DateTime dateRangeEnd, bool loadLines = true)
        {
            var queryString = "SELECT * FROM SnagListInspectionHeader WHERE ItemCode = @itemCode AND DateCreated >= @dateRangeStart AND DateCreated < @dateRangeEnd ORDER BY DateCreated DESC";
            var snagListInspections = new SnagListInspections();
            var parameters = new List<Parameter>();
            var newParameter = new Parameter("itemCode", itemCode, SqlDbType.VarChar);
            parameters.Add(newParameter);

            // The start is cut to midnight and the end is taken as midnight after the end day, so
            // with DateCreated < end, the whole end day is included; for example an end of the 5th
            // at any hour matches up to but not including the 6th 00:00:00.
            newParameter = new Parameter("dateRangeStart", dateRangeStart.Date, SqlDbType.DateTime);
            parameters.Add(newParameter);

            newParameter = new Parameter("dateRangeEnd", dateRangeEnd.Date.AddDays(1), SqlDbType.DateTime);
            parameters.Add(newParameter);

            var dt = GetRows(queryString, parameters, out ResponseStatus responseStatus);

            // A failed read or an empty result leaves the collection empty. Response holds the
            // read's status either way.
            if (responseStatus.RequestSuccessful && dt.Rows.Count > 0)
            {
                foreach(DataRow row in dt.Rows)
                {
                    var snagListInspectionHeader = GetInstanceFromRow(row);

                    if (snagListInspectionHeader.ContractID != 0)
                    {
                        SetContractInfo(snagListInspectionHeader);
                    }
                    else if (snagListInspectionHeader.BookingNumber != 0)
                    {
                        SetBookingInfo(snagListInspectionHeader);
                    }

                    if (loadLines)
                    {
                        snagListInspectionHeader.SnagListInspectionLines = _snagListInspectionLinesTable.GetAllLinesByInspectionID(snagListInspectionHeader.SnagListInspectionID);
                    }

                    snagListInspections.SnagListInspectionHeaders.Add(snagListInspectionHeader);
                }
            }

            snagListInspections.Response = responseStatus;
            return snagListInspections;
        }

        /// <summary>
        /// Inserts when SnagListInspectionID is 0 and updates otherwise, then saves every line
        /// under the header's ID if saveLines is true. Lines are written only after the header save
        /// succeeds and leaves a nonzero ID, so no lines are written for a header that failed to
        /// save.
        /// </summary>
        public ResponseStatus SaveSnagListInspection(SnagListInspectionHeader snagListInspection, bool saveLines = true)
        {
            var newRecord = (snagListInspection.SnagListInspectionID == 0);
            ResponseStatus responseStatus;
            var queryString = ConstructSaveQuery(newRecord);
            var parameters = ConstructSaveParameters(snagListInspection);

            if (newRecord)
            {
                responseStatus = SaveNewRecordIntScalar(queryString, parameters);
            }
            else
            {
                responseStatus = ModifyRows(queryString, parameters);
            }

            if (newRecord)
            {
                // The new key is copied back onto the caller's object, so saving the same object a
                // second time updates the row rather than inserting another.
                snagListInspection.SnagListInspectionID = responseStatus.NewRecordID;
            }

            if (responseStatus.RequestSuccessful && snagListInspection.SnagListInspectionID != 0 && saveLines)
            {
                //save each of the inspection lines
                foreach(var item in snagListInspection.SnagListInspectionLines)
                {
                    // Each line is stamped before it is saved, because generated lines start
                    // without an inspection ID and the line UPDATE also matches on it. The line's
                    // own ID decides insert or update, and the line results are not added to the
                    // returned status.
                    item.SnagListInspectionID = snagListInspection.SnagListInspectionID;
                    _snagListInspectionLinesTable.SaveSnagListInspectionLine(item);
                }
            }

            return responseStatus;
        }

        /// <summary>
        /// Deletes the header first and removes its lines only if that delete succeeded. The
        /// returned status is the header delete's.
        /// </summary>
        public ResponseStatus DeleteSnagListInspection(int snagListInspectionID)
        {
            var queryString = "DELETE FROM SnagListInspectionHeader WHERE SnagListInspectionID = @snagListInspectionID";
            var parameters = new List<Parameter>();
            var newParameter = new Parameter("snagListInspectionID", snagListInspectionID, SqlDbType.Int);
            parameters.Add(newParameter);

            var responseStatus = ModifyRows(queryString, parameters);

            if(responseStatus.RequestSuccessful)
            {
                _snagListInspectionLinesTable.DeleteSnagListInspectionLines(snagListInspectionID);
            }

            return responseStatus;
        }
    }
}
