/*
 * Reads and writes damage records for an item, turning rows from the Damages table and its lookup
 * tables into Damage objects and Damage objects back into SQL parameters. The list and
 * single-damage lookups share one base query. It merges booked damages, reached through Bookings,
 * with vacant entries, reached through DamagesVacant, adds part, type and location descriptions,
 * then left-joins the item's work-order lines. That base query is left open: it is only valid SQL
 * once a WHERE clause and then the work-order tail are appended, and the parameter list must be
 * built to match the placeholders that were emitted. Writes use the inherited GetRows, ModifyRows
 * and SaveNewRecordIntScalar helpers and report through a ResponseStatus, and a validation failure
 * is returned as ResponseError text without touching the database.
 */
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;
using System;
using System.Collections.Generic;
using System.Data;

namespace SeldeMex.Property
{
    public class DamagesTable : ZalvoviaTable
    {
        /// <summary>
        /// Both constructors only forward to ZalvoviaTable; this class keeps no fields, so every
        /// call builds its query and parameters afresh.
        /// </summary>
        public DamagesTable(string dataSetCode) : base(dataSetCode)
        {
        }

        public DamagesTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        {
        }

        #region Private Methods

        /// <summary>
        /// Returns only the head of a query. It opens "SELECT * FROM (" without closing it, and
        /// callers must append a WHERE on DOut columns followed by GetWorkOrdersBaseQuery, which
        /// supplies the closing ") Main".
        /// </summary>
        private string GetDamagesBaseQuery()
        {
            // The first UNION branch takes non-vacant damages (EntryVacant = @entryVacantValOne,
            // bound to false) and their client and item from the booking. The second takes vacant
            // damages (bound to true), getting ItemCode and the reservation number from
            // DamagesVacant. Its left joins keep a vacant damage even with no DamagesVacant or
            // booking row. The inner joins to Parts and TypeDamage then drop any damage whose part
            // or type code has no match.
            return "SELECT * FROM (" +
                        "SELECT DOut.DamageID As MainDamageId, DOut.Number As DamageNumber, DOut.ClientCode, DOut.ItemCode, DOut.PartDamaged, P.Description As PartDescription, DOut.TypeOfDamage, TD.Description As TypeDescription, DOut.Category, DOut.Importance, DOut.[Date], DOut.Repaired, DOut.PicWhere, DOut.ClientDescription, DOut.YCoordinate, DOut.XCoordinate, DOut.ReservationNum, DOut.BillStatus, (SELECT Location FROM MaintenanceLocations WHERE Id = DOut.LocationOneId) As Location1, (SELECT Location FROM MaintenanceLocations WHERE Id = DOut.LocationTwoId) As Location2, DOut.EntryVacant, DOut.DamageGUID, DOut.Description As DamageDesc " +
                        "FROM (((" +
                            "SELECT D.DamageID, D.Number, B.ClientCode, B.ItemCode, D.PartDamaged, D.TypeOfDamage, D.Category, D.Importance, D.[Date], D.Repaired, D.PicWhere, B.ClientDescription, D.YCoordinate, D.XCoordinate, D.ReservationNum, D.BillStatus, D.LocationOneId, D.LocationTwoId, D.EntryVacant, D.DamageGUID, D.Description " +
                            "FROM Damages D " +
                            "INNER JOIN Bookings B " +
                                "ON D.ReservationNum = B.BookingNumber " +
                            "WHERE D.EntryVacant = @entryVacantValOne " +
                        "UNION " +
                            "(SELECT DIn.DamageID, DIn.Number, BInn.ClientCode, DV.ItemCode, DIn.PartDamaged, DIn.TypeOfDamage, DIn.Category, DIn.Importance, DIn.[Date], DIn.Repaired, DIn.PicWhere, BInn.ClientDescription, DIn.YCoordinate, DIn.XCoordinate, DV.BillResNum, DIn.BillStatus, DIn.LocationOneId, DIn.LocationTwoId, DIn.EntryVacant, DIn.DamageGUID, DIn.Description " +
                            "FROM ((Damages DIn " +
                                "LEFT JOIN DamagesVacant DV " +
                                "On DIn.Number = DV.DamageNumber) " +
                                "LEFT JOIN Bookings BInn ON BInn.BookingNumber = DV.BillResNum) " +
                            "WHERE DIn.EntryVacant = @entryVacantValTwo)" +
                        ") DOut " +
                            "INNER JOIN Parts P " +
                                "On P.PartCode = DOut.PartDamaged) " +
                            "INNER JOIN TypeDamage TD " +
                                "ON TD.TypeCode = DOut.TypeOfDamage)";
        }

        private string GetWorkOrdersBaseQuery()
        {
                // Because this is a left join on the damage id, a damage with no work order still
                // appears with null Sub columns, and a damage linked to several work-order lines
                // appears once per line.
                return ") Main " +
                    "LEFT JOIN (SELECT WOH.InvNum, WOH.Number, WOH.ItemId, WOH.PNNum, WOL.DamageID, WOH.ComeBack " +
                            "FROM WorkOrderHeader WOH " +
                            "INNER JOIN WorkOrderLines WOL " +
                            "ON WOH.Number = WOL.WorkOrderCode " +
                            "WHERE WOH.ItemId = @itemCodeValue) Sub " +
                    "ON Main.MainDamageId = Sub.DamageId";
        }

        /// <summary>
        /// Builds the list query for one item. Each filter value adds clauses whose placeholders
        /// must match what GetDamageListParameters binds for the same filter.
        /// </summary>
        private string ConstructDamageListQuery(EnumDamageStatus damageFilter)
        {
            string query = GetDamagesBaseQuery();
            // This WHERE belongs to the inner select, before the ") Main" alias is closed, so it
            // filters by the item code taken from either the booking or the vacant record.
            query += " WHERE DOut.ItemCode = @itemCodeValue";


            // For every filter except None, damages are narrowed by their repaired flag.
            // GetDamageListParameters binds it as false for Available and true for every other
            // filter.
            if (damageFilter != EnumDamageStatus.None)
            {
                query += " AND DOut.Repaired = @repairedValue";

                // Available and Reserved skip the billing-status test. Billable and Billed keep
                // rows whose status is 0 or null, and NonBillable and Unbilled keep the opposite
                // set through NOT.
                if (damageFilter != EnumDamageStatus.Available && damageFilter != EnumDamageStatus.Reserved)
                {
                    if (damageFilter == EnumDamageStatus.Billable || damageFilter == EnumDamageStatus.Billed)
                        query += " AND ";
                    else if (damageFilter == EnumDamageStatus.NonBillable || damageFilter == EnumDamageStatus.Unbilled)
                        query += " AND NOT ";
                    query += "(DOut.BillStatus = @billStatusValue OR DOut.BillStatus IS NULL)";
                }
            }

            // The work-order tail must come after all inner WHERE clauses and before any filter on
            // Sub columns.
            query += GetWorkOrdersBaseQuery();

            // These conditions test Sub columns after the left join, so damages with no matching
            // work order have null InvNum and PNNum and are dropped for Reserved, Billable,
            // NonBillable, Billed and Unbilled. @subhireInvNumValue is bound to the literal
            // "None". Reserved keeps work orders whose invoice number equals it, and the billing
            // filters keep those whose invoice differs. An empty PNNum separates Billable and
            // NonBillable from Billed and Unbilled.
            if (damageFilter != EnumDamageStatus.None && damageFilter != EnumDamageStatus.Available)
            {
                if (damageFilter == EnumDamageStatus.Reserved)
                    query += " WHERE Sub.InvNum = @subhireInvNumValue AND Sub.PNNum = ''";
                else if (damageFilter == EnumDamageStatus.Billable || damageFilter == EnumDamageStatus.NonBillable)
                    query += " WHERE Sub.InvNum <> @subhireInvNumValue And Sub.PNNum = ''";
                else if (damageFilter == EnumDamageStatus.Billed || damageFilter == EnumDamageStatus.Unbilled)
                    query += " WHERE Sub.InvNum <> @subhireInvNumValue AND Sub.PNNum <> ''";
            }

            // Sorting by MainDamageId descending puts the most recent damage ids first.
            query += " ORDER BY MainDamageId DESC";

            return query;
        }

        /// <summary>
        /// Binds the two EntryVacant values that split the base query's UNION branches: false for
        /// the booking branch and true for the vacant branch.
        /// </summary>
        private List<Parameter> GetBaseParameters()
        {
            List<Parameter> parameters = new List<Parameter>();

            Parameter param = new Parameter("entryVacantValOne", false, SqlDbType.Bit);
            parameters.Add(param);

            param = new Parameter("entryVacantValTwo", true, SqlDbType.Bit);
            parameters.Add(param);

            return parameters;
        }

        /// <summary>
        /// Builds parameters in step with ConstructDamageListQuery. Take filter Billed: it binds
        /// itemCodeValue, repairedValue = true, billStatusValue = 0 and subhireInvNumValue =
        /// "None", and that query emits the repaired, billing and Sub invoice and PNNum clauses.
        /// Filter None binds only the base pair and the item code.
        /// </summary>
        private List<Parameter> GetDamageListParameters(EnumDamageStatus damageFilter, string itemCode)
        {
            List<Parameter> parameters = GetBaseParameters();

            Parameter param = new Parameter("itemCodeValue", itemCode, SqlDbType.VarChar);
            parameters.Add(param);

            if (damageFilter != EnumDamageStatus.None)
            {
                // Only Available looks for unrepaired damages; every other non-None filter wants
                // repaired ones.
                bool repairedValue = false;
                if (damageFilter != EnumDamageStatus.Available)
                    repairedValue = true;
                param = new Parameter("repairedValue", repairedValue, SqlDbType.Bit);
                parameters.Add(param);

                if (damageFilter != EnumDamageStatus.Available && damageFilter != EnumDamageStatus.Reserved)
                {
                    // Billing status 0 is the value the query compares against, alone or negated
                    // through NOT.
                    param = new Parameter("billStatusValue", 0, SqlDbType.Int);
                    parameters.Add(param);
                }
                // Every non-None filter except Available adds a Sub.InvNum clause, so this
                // parameter is bound exactly for those filters.
                if (damageFilter != EnumDamageStatus.Available)
                {
                    param = new Parameter("subhireInvNumValue", "None", SqlDbType.VarChar);
                    parameters.Add(param);
                }
            }

            return parameters;
        }

        /// <summary>
        /// Maps one row of the joined list query. Main columns come through their aliases, and the
        /// work-order fields come from Sub's InvNum, Number, ItemId, PNNum, DamageID and ComeBack,
        /// which are null when no work order joined. A few names differ in case from the query
        /// aliases (MainDamageID, Xcoordinate, Comeback) and resolve through DataTable's
        /// case-insensitive column lookup.
        /// </summary>
        private Damage GetInstanceFromRow(DataRow row)
        {
            return new Damage()
            {
                DamageNumber = row["DamageNumber"].TryParseInt(),
                DamageID = row["MainDamageID"].TryParseInt(),
                BookingClientCode = row["ClientCode"].TryParseString(),
                BookingClientDesc = row["ClientDescription"].TryParseString(),
                BookingItemCode = row["ItemCode"].TryParseString(),
                MaintenanceItemID = row["PartDamaged"].TryParseInt(),
                MaintenanceItemDesc = row["PartDescription"].TryParseString(),
                MaintenanceTypeID = row["TypeOfDamage"].TryParseInt(),
                MaintenanceTypeDesc = row["TypeDescription"].TryParseString(),
                Category = row["Category"].TryParseInt(),
                Importance = row["Importance"].TryParseInt(),
                RecordedDate = row["Date"].TryParseDate(),
                Repaired = row["Repaired"].TryParseBool(),
                PicWhere = row["PicWhere"].TryParseInt(),
                XCoordinate = row["Xcoordinate"].TryParseInt(),
                YCoordinate = row["Ycoordinate"].TryParseInt(),
                ReservationNum = row["ReservationNum"].TryParseInt(),
                BillStatus = row["BillStatus"].TryParseInt(),
                LocationOneDesc = row["Location1"].TryParseString(),
                LocationTwoDesc = row["Location2"].TryParseString(),
                EntryVacant = row["EntryVacant"].TryParseBool(),
                WOHInvoiceNum = row["InvNum"].TryParseString(),
                WOHNumber = row["Number"].TryParseInt(),
                WOHItemCode = row["ItemId"].TryParseString(),
                WOHPNNumber = row["PNNum"].TryParseString(),
                WOLDamageID = row["DamageID"].TryParseInt(),
                WOHComeback = row["Comeback"].TryParseBool(),
                DamageGUID = row["DamageGUID"].TryParseString(),
                Description = row["DamageDesc"].TryParseString()
            };
        }

        /// <summary>
        /// Maps a row from GetDamageRecordOnly, whose query uses different aliases (PartDesc,
        /// TypeOfDamageDesc, LocationOneDesc) and also returns the location ids and recorded time
        /// that the list query does not.
        /// </summary>
        private Damage GetDamageRecordInstanceFromRow(DataRow row)
        {
            return new Damage()
            {
                DamageNumber = row["Number"].TryParseInt(),
                DamageID = row["DamageID"].TryParseInt(),
                Category = row["Category"].TryParseInt(),
                Importance = row["Importance"].TryParseInt(),
                MaintenanceItemID = row["PartDamaged"].TryParseInt(),
                MaintenanceItemDesc = row["PartDesc"].TryParseString(),
                MaintenanceTypeID = row["TypeOfDamage"].TryParseInt(),
                MaintenanceTypeDesc = row["TypeOfDamageDesc"].TryParseString(),
                LocationOneID = row["LocationOneId"].TryParseInt(),
                LocationOneDesc = row["LocationOneDesc"].TryParseString(),
                LocationTwoID = row["LocationTwoId"].TryParseInt(),
                LocationTwoDesc = row["LocationTwoDesc"].TryParseString(),
                Description = row["Description"].TryParseString(),
                RecordedTime = row["RecordedTime"].TryParseDate(),
                RecordedDate = row["Date"].TryParseDate(),
                EntryVacant = row["EntryVacant"].TryParseBool(),
                BillStatus = row["BillStatus"].TryParseInt(),
                DamageGUID = row["DamageGUID"].TryParseString(),
                Repaired = row["Repaired"].TryParseBool()
            };
        }

        /// <summary>
        /// Binds one parameter for each placeholder in RecordDamage's INSERT, by name. DamageNumber
        /// is not bound because the database produces Number and returns it through OUTPUT.
        /// </summary>
        private List<Parameter> GetNewDamageParameters(Damage damage)
        {
            List<Parameter> parameters = new List<Parameter>();
            Parameter param = new Parameter("damageID", damage.DamageID, SqlDbType.Int);
            parameters.Add(param);

            param = new Parameter("typeOfDamage", damage.MaintenanceTypeID, SqlDbType.Int);
            parameters.Add(param);

            param = new Parameter("partDamaged", damage.MaintenanceItemID, SqlDbType.Int);
            parameters.Add(param);

            // Only the date part is stored here; the time of day goes separately through
            // recordedTime.
            param = new Parameter("recordedDate", damage.RecordedDate.Date, SqlDbType.Date);
            parameters.Add(param);

            param = new Parameter("repaired", damage.Repaired, SqlDbType.Bit);
            parameters.Add(param);

            param = new Parameter("XCoordinate", damage.XCoordinate, SqlDbType.Int);
            parameters.Add(param);

            param = new Parameter("YCoordinate", damage.YCoordinate, SqlDbType.Int);
            parameters.Add(param);

            // RateCode is stored in the Rate column.
            param = new Parameter("rateCode", damage.RateCode, SqlDbType.VarChar);
            parameters.Add(param);

            param = new Parameter("resNum", damage.ReservationNum, SqlDbType.Int);
            parameters.Add(param);

            param = new Parameter("billStatus", damage.BillStatus, SqlDbType.Int);
            parameters.Add(param);

            param = new Parameter("desc", damage.Description, SqlDbType.VarChar);
            parameters.Add(param);

            param = new Parameter("recordedTime", damage.RecordedTime, SqlDbType.DateTime);
            parameters.Add(param);

            param = new Parameter("picWhere", damage.PicWhere, SqlDbType.Int);
            parameters.Add(param);

            param = new Parameter("importance", damage.Importance, SqlDbType.Int);
            parameters.Add(param);

            param = new Parameter("category", damage.Category, SqlDbType.Int);
            parameters.Add(param);

            param = new Parameter("locOneID", damage.LocationOneID, SqlDbType.Int);
            parameters.Add(param);

            param = new Parameter("locTwoID", damage.LocationTwoID, SqlDbType.Int);
            parameters.Add(param);

            param = new Parameter("entryVacant", damage.EntryVacant, SqlDbType.Bit);
            parameters.Add(param);

            param = new Parameter("damageGUID", damage.DamageGUID, SqlDbType.VarChar);
            parameters.Add(param);

            return parameters;
        }

        /// <summary>
        /// Returns the first rule that fails, checked in order, or an empty string when the damage
        /// may be saved. A new damage must still have number 0, and an existing one must have a
        /// non-zero number. Part and type ids must be non-zero, a new damage needs a rate code, and
        /// every damage needs a description. RateCode and Description are read through Length, so
        /// they are expected to be non-null.
        /// </summary>
        private string ValidateSave(Damage damage, bool newItem)
        {
            string responseError = "";
            if (newItem && damage.DamageNumber != 0)
                responseError = "Damage is not new.";
            else if (!newItem && damage.DamageNumber == 0)
                responseError = "Damage does not exist.";
            else if (damage.MaintenanceItemID == 0)
                responseError = "Maintenance Item ID cannot be 0.";
            else if (damage.MaintenanceTypeID == 0)
                responseError = "Maintenance Type ID cannot be 0.";
            else if (newItem && damage.RateCode.Length == 0)
                responseError = "Rate Code cannot be empty.";
            else if (damage.Description.Length == 0)
                responseError = "Description cannot be empty.";

            return responseError;
        }

        /// <summary>
        /// Works out the next DamageId within one item, covering both booked damages matched
        /// through Bookings.ItemCode and vacant ones matched through DamagesVacant.ItemCode.
        /// </summary>
        private int GetNextDamageID(string itemCode)
        {
            string query = "SELECT TOP 1 Main.DamageId " +
                "FROM (" +
                "SELECT D1.DamageId " +
                "FROM Damages D1 " +
                "INNER JOIN Bookings B " +
                "ON D1.ReservationNum = B.BookingNumber " +
                "WHERE B.ItemCode = @itemCodeValue AND D1.EntryVacant = @entryVacantValueOne " +
                "UNION " +
                "SELECT D2.DamageId " +
                "FROM Damages D2 " +
                "INNER JOIN DamagesVacant DV " +
                "ON D2.Number = DV.DamageNumber " +
                "WHERE D2.EntryVacant = @entryVacantValueTwo AND DV.ItemCode = @itemCodeValue" +
                ") Main " +
                "ORDER BY Main.DamageId Desc";

            List<Parameter> parameters = new List<Parameter>();
            Parameter param = new Parameter("itemCodeValue", itemCode, SqlDbType.VarChar);
            parameters.Add(param);

            param = new Parameter("entryVacantValueOne", false, SqlDbType.Bit);
            parameters.Add(param);

            param = new Parameter("entryVacantValueTwo", true, SqlDbType.Bit);
            parameters.Add(param);

            // The query returns the highest existing id for the item, so if it is 7 the new damage
            // gets 8.
            int damageID = GetRowsIntScalar(query, parameters);

            return damageID + 1;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Builds the filtered list query and its matching parameters, then converts each row.
        /// DamageList is filled only on success, but Response is always set so callers can inspect
        /// the error.
        /// </summary>
        public Damages GetDamages(EnumDamageStatus damageFilter, string itemCode)
        {
            string query = ConstructDamageListQuery(damageFilter);
            List<Parameter> parameters = GetDamageListParameters(damageFilter, itemCode);

            Damages responseObj = new Damages();
            // Because of the work-order left join, one damage can contribute several rows and thus
            // several entries to DamageList.
            DataTable rows = GetRows(query, parameters, out ResponseStatus responseStatus);

            if (responseStatus.RequestSuccessful)
                foreach (DataRow row in rows.Rows)
                {
                    Damage newObj = GetInstanceFromRow(row);
                    responseObj.DamageList.Add(newObj);
                }

            responseObj.Response = responseStatus;
            return responseObj;
        }

        /// <summary>
        /// Reads one damage straight from Damages by its number, without the Bookings,
        /// DamagesVacant or work-order joins. The booking and work-order fields of the result
        /// therefore stay unset.
        /// </summary>
        public Damage GetDamageRecordOnly(int damageNumber)
        {
            string query = "SELECT Number, DamageId, Category, Importance, PartDamaged, Layout, SubLayout, (SELECT Description FROM Parts WHERE PartCode = PartDamaged) As PartDesc, TypeOfDamage, " +
                "(SELECT Description FROM TypeDamage WHERE TypeCode = TypeOfDamage) As TypeOfDamageDesc, LocationOneId, (SELECT Location FROM MaintenanceLocations WHERE Id = LocationOneId) As LocationOneDesc, LocationTwoId, " +
                "(SELECT Location FROM MaintenanceLocations WHERE Id = LocationTwoId) As LocationTwoDesc, Description, RecordedTime, Date, EntryVacant, BillStatus, DamageGUID, Repaired " +
                "FROM Damages WHERE Number = @damageNumber";

            List<Parameter> parameters = new List<Parameter>();
            Parameter param = new Parameter("damageNumber", damageNumber, SqlDbType.Int);
            parameters.Add(param);
            DataTable rows = GetRows(query, parameters, out ResponseStatus responseStatus);
            Damage responseObj = new Damage();


            // Rows[0] is read only when a row came back; a successful query that matches no number
            // returns an empty Damage.
            if (responseStatus.RequestSuccessful && rows.Rows.Count > 0)
                responseObj = GetDamageRecordInstanceFromRow(rows.Rows[0]);

            responseObj.Response = responseStatus;
            return responseObj;
        }

        /// <summary>
        /// Uses the same base query as the list, filtered by damage number instead of item code and
        /// without repaired or billing filters.
        /// </summary>
        public Damage GetDamageByNumber(string itemCode, int damageNumber)
        {
            string query = GetDamagesBaseQuery();
            query += " WHERE DOut.Number = @damageNumberValue";
            query += GetWorkOrdersBaseQuery();
            List<Parameter> parameters = GetBaseParameters();
            Parameter param = new Parameter("damageNumberValue", damageNumber, SqlDbType.Int);
            parameters.Add(param);

            // Here the item code only limits which work orders are joined; the damage itself is
            // matched by number alone.
            param = new Parameter("itemCodeValue", itemCode, SqlDbType.VarChar);
            parameters.Add(param);

            DataTable rows = GetRows(query, parameters, out ResponseStatus responseStatus);

            Damage responseObj = new Damage();
            // When several work-order lines join to the damage, only the first returned row is
            // used, and no ORDER BY fixes which one that is.
            if (responseStatus.RequestSuccessful && rows.Rows.Count > 0)
                responseObj = GetInstanceFromRow(rows.Rows[0]);

            responseObj.Response = responseStatus;
            return responseObj;
        }

        /// <summary>
        /// Validates the damage as new, assigns the next per-item DamageId, then inserts it.
        /// </summary>
        public ResponseStatus RecordDamage(string itemCode, Damage damage)
        {
            ResponseStatus responseObj = new ResponseStatus();

            string validation = ValidateSave(damage, true);
            if (validation.Length == 0)
            {
                int nextDamageId = GetNextDamageID(itemCode);
                // This overwrites DamageID on the caller's Damage object as well as supplying the
                // inserted value.
                damage.DamageID = nextDamageId;

                // OUTPUT INSERTED.Number returns the number the database assigned to the new row,
                // read as an int scalar by SaveNewRecordIntScalar.
                string query = "INSERT INTO Damages(" +
                "DamageID, TypeOfDamage, PartDamaged, Date, Repaired, Xcoordinate, YCoordinate, Rate, ReservationNum, BillStatus, Description, RecordedTime, PicWhere, Importance, Category, " +
                "LocationOneId, LocationTwoId, EntryVacant, DamageGUID) " +
                "output INSERTED.Number " +
                "VALUES (" +
                "@damageID, @typeOfDamage, @partDamaged, @recordedDate, @repaired, @XCoordinate, @YCoordinate, @rateCode, @resNum, @billStatus, @desc, @recordedTime, @picWhere, " +
                "@importance, @category, @locOneID, @locTwoID, @entryVacant, @damageGUID)";

                List<Parameter> parameters = GetNewDamageParameters(damage);


                responseObj = SaveNewRecordIntScalar(query, parameters);
            }
            else
                responseObj.ResponseError = validation;

            return responseObj;
        }

        /// <summary>
        /// Sets the number from the argument before validation, so passing 0 yields "Damage does
        /// not exist." without any query.
        /// </summary>
        public ResponseStatus UpdateDamage(int damageNumber, Damage damage)
        {
            ResponseStatus responseObj = new ResponseStatus();

            damage.DamageNumber = damageNumber;

            string validation = ValidateSave(damage, false);
            if (validation.Length == 0)
            {
                // Only type, part, description, importance, category and both locations change.
                // Date, rate, repaired flag, billing status and coordinates keep their stored
                // values.
                string query = "UPDATE Damages " +
                "SET TypeOfDamage = @typeDamageID, PartDamaged = @partDamageID, " +
                "Description = @description, Importance = @importance, Category = @category, LocationOneId = @locationOneID, LocationTwoId = @locationTwoID " +
                "WHERE Number = @damageNumber";

                List<Parameter> parameters = new List<Parameter>();
                Parameter param = new Parameter("typeDamageID", damage.MaintenanceTypeID, SqlDbType.Int);
                parameters.Add(param);

                param = new Parameter("partDamageID", damage.MaintenanceItemID, SqlDbType.Int);
                parameters.Add(param);

                param = new Parameter("description", damage.Description, SqlDbType.VarChar);
                parameters.Add(param);

                param = new Parameter("importance", damage.Importance, SqlDbType.Int);
                parameters.Add(param);

                param = new Parameter("category", damage.Category, SqlDbType.Int);
                parameters.Add(param);

                param = new Parameter("locationOneID", damage.LocationOneID, SqlDbType.Int);
                parameters.Add(param);

                param = new Parameter("locationTwoID", damage.LocationTwoID, SqlDbType.Int);
                parameters.Add(param);

                param = new Parameter("damageNumber", damage.DamageNumber, SqlDbType.Int);
                parameters.Add(param);
                responseObj = ModifyRows(query, parameters);
            }
            else
                responseObj.ResponseError = validation;

            return responseObj;
        }

        /// <summary>
        /// Deletes an unrepaired damage together with its vacant entry and its log rows. The damage
        /// is first loaded through GetDamageByNumber, so a damage missing from the base query's
        /// joins is reported as not found.
        /// </summary>
        public ResponseStatus DeleteDamage(string itemCode, int damageNumber)
        {
            Damage damage = GetDamageByNumber(itemCode, damageNumber);
            ResponseStatus responseObj = new ResponseStatus();

            // A lookup that finds nothing returns a fresh Damage, whose number does not equal the
            // requested one, so the not-found error is returned.
            if (damage.DamageNumber == damageNumber)
            {
                if (!damage.Repaired)
                {
                    // The Repaired = false condition repeats the check just made in code, so the
                    // delete matches no row if the damage was marked repaired after it was loaded.
                    string query = "DELETE FROM Damages WHERE Number = @damageNumber AND Repaired = @repaired";
                    List<Parameter> parameters = new List<Parameter>();
                    Parameter param = new Parameter("damageNumber", damageNumber, SqlDbType.Int);
                    parameters.Add(param);
                    param = new Parameter("repaired", false, SqlDbType.Bit);
                    parameters.Add(param);
                    responseObj = ModifyRows(query, parameters);

                    // For a vacant entry, responseObj is replaced by the DamagesVacant delete
                    // result, so the later step and the returned status depend on that second
                    // delete.
                    if (damage.EntryVacant)
                    {
                        query = "DELETE FROM DamagesVacant WHERE DamageNumber = @damageNumber";
                        parameters = new List<Parameter>();
                        param = new Parameter("damageNumber", damageNumber, SqlDbType.Int);
                        parameters.Add(param);
                        responseObj = ModifyRows(query, parameters);
                    }

                    // Log rows are removed only after a successful previous delete, and the
                    // outcome of this delete is not included in the returned status.
                    if (responseObj.RequestSuccessful)
                    {
                        query = "DELETE FROM DamageLogs WHERE DamageNumber = @damageNumber";
                        parameters = new List<Parameter>();
                        param = new Parameter("damageNumber", damageNumber, SqlDbType.Int);
                        parameters.Add(param);
                        ModifyRows(query, parameters);
                    }
                }
                else
                    responseObj.ResponseError = "Only Recorded damages can be deleted.";
            }
            else
                responseObj.ResponseError = "Damage with number " + damageNumber + " not found.";

            return responseObj;
        }

        /// <summary>
        /// Sets the repaired flag by number with no validation and no existence check; ModifyRows
        /// reports the outcome.
        /// </summary>
        public ResponseStatus UpdateDamageRepaired(int damageNumber, bool repaired)
        {
            string query = "UPDATE Damages SET Repaired = @repaired WHERE Number = @damageNumber";
            List<Parameter> parameters = new List<Parameter>();
            Parameter param = new Parameter("repaired", repaired, SqlDbType.Bit);
            parameters.Add(param);
            param = new Parameter("damageNumber", damageNumber, SqlDbType.Int);
            parameters.Add(param);

            return ModifyRows(query, parameters);
        }

        /// <summary>
        /// Replaces only the description. Unlike ValidateSave, this path does not reject an empty
        /// description.
        /// </summary>
        public ResponseStatus UpdateDamageDescription(int damageNumber, string description)
        {
            string query = "UPDATE Damages SET Description = @desc WHERE Number = @damageNumber";
            List<Parameter> parameters = new List<Parameter>();
            Parameter param = new Parameter("desc", description, SqlDbType.VarChar);
            parameters.Add(param);
            param = new Parameter("damageNumber", damageNumber, SqlDbType.Int);
            parameters.Add(param);

            return ModifyRows(query, parameters);
        }
        #endregion
    }
}
