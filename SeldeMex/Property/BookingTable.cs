/*
 * Maps the Bookings table to Booking objects and inserts new booking rows, using the GetRows and
 * ModifyRows helpers inherited from ZalvoviaTable. Reads build their SQL text and their parameter
 * list in two separate steps from the same filter conditions, run the query, then turn each
 * returned DataRow into a Booking through one shared mapper. Saving always issues an INSERT. When
 * the incoming booking number is zero, the next number is the current maximum plus one, and it is
 * written back onto the passed object before the insert runs. A separate query joins contracts,
 * their items and current-month bookings and returns the raw DataTable.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SeldeMex.General;
using SeldeMex.DBModelsProperty;
using ObveTia.Classes;
using ObroFenSettings.Classes;

namespace SeldeMex.Property
{
    /// <summary>
    /// Holds no state of its own. Each public method builds its SQL and parameters locally and
    /// hands them to the base class, so calls do not depend on one another's order.
    /// </summary>
    public class BookingTable : ZalvoviaTable
    {
        public BookingTable(string dataSetCode) : base(dataSetCode)
        { }

        public BookingTable(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
        { }

        /// <summary>
        /// Reads only a dozen columns of the row into the lighter Booking model. The many other
        /// columns written by the insert are not mapped here. Each column is looked up by name, and
        /// DataRow throws ArgumentException for a missing column, so any query passed through here
        /// must return all of these columns; the SELECT * queries in this class do. Values go
        /// through TryParseHelper instead of direct casts.
        /// </summary>
        private Booking GetInstanceFromRow(DataRow row)
        {
            return new Booking() {
                BookingNumber = TryParseHelper.TryParseInt(row["BookingNumber"]),
                ItemCode = TryParseHelper.TryParseString(row["ItemCode"]),
                Status = TryParseHelper.TryParseString(row["Status"]),
                ClientCode = TryParseHelper.TryParseString(row["ClientCode"]),
                ClientDescription = TryParseHelper.TryParseString(row["ClientDescription"]),
                ArrivalDate = TryParseHelper.TryParseDate(row["ArrivalDate"]),
                DepartureDate = TryParseHelper.TryParseDate(row["DepartureDate"]),
                Invoiced = TryParseHelper.TryParseBool(row["Invoiced"]),
                InvoiceNum = TryParseHelper.TryParseString(row["InvoiceNum"]),
                TaxPerc = Math.Round(TryParseHelper.TryParseDouble(row["TaxPerc"]),2),
                OldTaxSystem = TryParseHelper.TryParseBool(row["OldTaxSystem"]),
                TaxCode = TryParseHelper.TryParseInt(row["TaxCode"])
            };
        }

        private string ConstructGetBookingsQuery(bool dateFilter, bool itemFilter, bool statusFilter)
        {
            string query = "SELECT * FROM Bookings";
            bool clausePresent = false;

            if (dateFilter)
            {
                // Matches only bookings lying wholly inside the range: arrival on or after the
                // start and departure on or before the end. A booking that only overlaps one edge
                // of the range is not returned.
                query += " WHERE ArrivalDate >= @dateStart AND DepartureDate <= @dateEnd";
                clausePresent = true;
            }

            if (itemFilter)
            {
                // clausePresent records whether WHERE has already been written, so the item filter
                // starts the clause only when no date filter came before it.
                if (!clausePresent)
                {
                    query += " WHERE ItemCode = @itemFilter";
                    clausePresent = true;
                }

                else
                {
                    query += " AND ItemCode = @itemFilter";
                }
            }

            if (statusFilter)
            {
                // The status filter is the last clause, so clausePresent is not updated after it.
                if (!clausePresent) { query += " WHERE Status = @statusFilter"; }
                else
                {
                    query += " AND Status = @statusFilter";
                }
            }

            // Results come newest arrival first whatever filters are active.
            query += " ORDER BY ArrivalDate DESC";

            return query;
        }

        /// <summary>
        /// Adds parameters under the same conditions that GetBookings uses to set the query flags,
        /// so the list and the placeholders stay in step. Both dates must have a value for either
        /// date parameter to be added. itemFilter and statusFilter must not be null because their
        /// Length is read, and an empty string means no filter.
        /// </summary>
        private List<Parameter> ConstructGetBookingsParameters(DateTime? dateRangeStart, DateTime? dateRangeEnd,
            string itemFilter, string statusFilter)
        {
            List<Parameter> paramList = new List<Parameter>();

            Parameter param;

            if (dateRangeStart.HasValue && dateRangeEnd.HasValue)
            {
                param = new Parameter("dateStart", dateRangeStart, SqlDbType.Date);
                paramList.Add(param);

                param = new Parameter("dateEnd", dateRangeEnd, SqlDbType.Date);
                paramList.Add(param);
            }

            if (itemFilter.Length > 0)
            {
                param = new Parameter("itemFilter", itemFilter, SqlDbType.VarChar);
                paramList.Add(param);
            }

            if (statusFilter.Length > 0)
            {
                param = new Parameter("statusFilter", statusFilter, SqlDbType.VarChar);
                paramList.Add(param);
            }

            return paramList;
        }

        /// <summary>
        /// Returns the highest BookingNumber in the table. It returns 0 when the table is empty or
        /// the request fails, so the first booking saved into an empty table gets number 1. No
        /// parameters are needed, so null is passed for the list.
        /// </summary>
        private int GetLastBookingNumber()
        {
            string query = "SELECT TOP 1 BookingNumber FROM Bookings ORDER BY BookingNumber DESC";

            DataTable dtbl = GetRows(query, null, out ResponseStatus status);
            int result = 0;

            if (status.RequestSuccessful)
            {
                if (dtbl.Rows.Count > 0)
                {
                    result = TryParseHelper.TryParseInt(dtbl.Rows[0]["BookingNumber"]);
                }
            }
            return result;
        }

        /// <summary>
        /// Produces an INSERT with one placeholder for every column listed. Each placeholder name
        /// must match the name of a Parameter built in ConstructSaveBookingParameters, so adding or
        /// removing a column means editing both the column list and the value list here, and adding
        /// a Parameter there.
        /// </summary>
        private string ConstructSaveBookingQuery(bool newRecord)
        {
            string query = "";

            if (newRecord)
            {
                query = "INSERT INTO Bookings(BookingNumber, ItemCode, ItemPrice, RequestedCategory, Status, OrderNum, ExpiryDate, StaffCode, ClientCode, ClientDescription, ArrivalDate, ArrivalTime, DepartureDate, DepartureTime, ArrivalMode, ArrivalNotes, GeneralNotes, CreationTimestamp, GroupNumber, RateCode, QtyMain, ActualMain, DPercentage, DAmount, DDateRaised, DDateApplied, DDatePaid, DCCCNumber, DPaymentType, DCCType, DCCExpDate, CVVNum, Invoiced, InvoiceNum, DurationCharged, KMOut, KMIn, KMFree, Remarks, DeliveryAddress1, DeliveryAddress2, DeliveryAddress3, DeliveryAddress4, DeliveryAddress5, AgentCode, Excess, ARStandardPremium, ARStandardAmount, ARSuperPremium, ARSuperAmount, Driver1Desc, Driver2Desc, Driver3Desc, Driver1IDNum, Driver2IDNum, Driver3IDNum, Driver1Passport, Driver2Passport, Driver3Passport, UseQtyPrice, SubhireNum, UserDefined1, UserDefined2, Category, ARRental, ARInsurance, ARContract, Driver1Licence, Driver2Licence, Driver3Licence, ReplacedBy, ContractID, RANumber, ETA, FuelUsed, Discount, DiscountPerc, LastModified, SHItemDescription, CreditNoteNum, MunicipalCostsTotal, MunicipalInvNum, StartBranchID, EndBranchID, Driver1LicenseExpDate, Driver2LicenseExpDate, Driver3LicenseExpDate, Driver1Address1, Driver1Address2, Driver2Address1, Driver2Address2, Driver3Address1, Driver3Address2, AgentNotes, AgentFinancialNotes, AgentCommission, ReserveAmount, NoticePeriodPaid, FixedCommAmount, CommissionType, NumberOfAdults, NumberOfChildren, FixedCommPerc, RefundableChargesUpdated, RefundableChargesInvNum, PriceCalculation, JobId, DateChargeFrom, DateChargeTo, DownDays, UseDepBankGuarantee, TaxPerc, OldTaxSystem, TaxCode) VALUES (@bookingNum, @itemCode, @itemPrice, @reqCategory, @status, @orderNum, @expDate, @staffCode, @clientCode, @clientDesc, @arrivalDate, @arrivalTime, @departureDate, @departureTime, @arrivalMode, @arrivalNotes, @generalNotes, @creationTimestamp, @groupNumber, @rateCode, @qtyMain, @actualMain, @DPerc, @DAmt, @DDateRaised, @DDateApplied, @DDatePaid, @DCCCNumber, @DPaymentType, @DCCType, @DCCExpDate, @CVVNum, @invoiced, @invoiceNum, @durationCharged, @KMOut, @KMIn, @KMFree, @remarks, @delAddress1, @delAddress2, @delAddress3, @delAddress4, @delAddress5, @agentCode, @excess, @ARStdPremium, @ARStdAmount, @ARSuperPremium, @ARSuperAmount, @driver1Desc, @driver2Desc, @driver3Desc, @driver1IDNum, @driver2IDNum, @driver3IDNum, @driver1Passport, @driver2Passport, @driver3Passport, @useQtyPrice, @subhireNum, @UDF1, @UDF2, @category, @ARRental, @ARInsurance, @ARContract, @driver1Licence, @driver2Licence, @driver3Licence, @replacedBy, @contractID, @RANumber, @ETA, @fuelUsed, @discount, @discountPerc, @lastModified, @SHItemDesc, @creditNoteNum, @munCostsTotal, @munInvNum, @startBranchID, @endBranchID, @driver1LicenseExpDate, @driver2LicenseExpDate, @driver3LicenseExpDate, @driver1Address1, @driver1Address2, @driver2Address1, @driver2Address2, @driver3Address1, @driver3Address2, @agentNotes, @agentFinNotes, @agentComm, @reserveAmount, @noticePeriodPaid, @fixedCommAmount, @commType, @numAdults, @numChildren, @fixedCommPerc, @refChargesUpdated, @refChargesInvNum, @priceCalc, @jobID, @dateChargeFrom, @dateChargeTo, @downDays, @useDepBankGuarantee, @taxPerc, @oldTaxSystem, @taxCode)";
            }

            return query;
        }

        /// <summary>
        /// A BookingNumber of 0 marks a new booking. In that case the number is replaced here with
        /// the highest stored number plus one, by changing the caller's DBBooking object directly.
        /// Example: with 1207 as the highest stored number, a new booking is given 1208, and
        /// SaveBooking later reads that value back from the same object. Every other value is
        /// copied from dbBooking, except the columns that receive a literal null further down.
        /// </summary>
        private List<Parameter> ConstructSaveBookingParameters(DBBooking dbBooking)
        {
            List<Parameter> paramList = new List<Parameter>();

            bool isNewBooking = dbBooking.BookingNumber == 0;

            if (isNewBooking)
            {
                dbBooking.BookingNumber = GetLastBookingNumber() + 1;
            }

            Parameter param = new Parameter("bookingNum", dbBooking.BookingNumber, SqlDbType.Int);
            paramList.Add(param);

            param = new Parameter("itemCode", dbBooking.ItemCode, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("itemPrice", dbBooking.ItemPrice, SqlDbType.Money);
            paramList.Add(param);

            param = new Parameter("reqCategory", dbBooking.RequestedCategory, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("status", dbBooking.Status, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("orderNum", dbBooking.OrderNum, SqlDbType.VarChar);
            paramList.Add(param);

            // Several date columns pass only the Date part, so any time of day on ExpiryDate,
            // ArrivalDate, DepartureDate, DateChargeFrom and DateChargeTo is dropped before
            // storing.
            param = new Parameter("expDate", dbBooking.ExpiryDate.Date, SqlDbType.DateTime);
            paramList.Add(param);

            param = new Parameter("staffCode", dbBooking.StaffCode, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("clientCode", dbBooking.ClientCode, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("clientDesc", dbBooking.ClientDescription, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("arrivalDate", dbBooking.ArrivalDate.Date, SqlDbType.DateTime);
            paramList.Add(param);

            // Only the hour, minute and second of ArrivalTime are kept, set on the fixed date
            // given in the constructor, so the column carries a time of day with a constant date
            // part. Example: an ArrivalTime of 14:35:20.750 on any day is stored as that fixed
            // date at 14:35:20, with the milliseconds lost.
            param = new Parameter("arrivalTime", new DateTime(1899, 12, 30, dbBooking.ArrivalTime.Hour, dbBooking.ArrivalTime.Minute, dbBooking.ArrivalTime.Second), SqlDbType.DateTime);
            paramList.Add(param);

            param = new Parameter("departureDate", dbBooking.DepartureDate.Date, SqlDbType.DateTime);
            paramList.Add(param);

            // DepartureTime is reduced to the same fixed-date time-of-day form as arrivalTime
            // above.
            param = new Parameter("departureTime", new DateTime(1899, 12, 30, dbBooking.DepartureTime.Hour, dbBooking.DepartureTime.Minute, dbBooking.DepartureTime.Second), SqlDbType.DateTime);
            paramList.Add(param);

            param = new Parameter("arrivalMode", dbBooking.ArrivalMode, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("arrivalNotes", dbBooking.ArrivalNotes, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("generalNotes", dbBooking.GeneralNotes, SqlDbType.VarChar);
            paramList.Add(param);

            // A new booking is stamped with the current local time. An existing one keeps its
            // stored CreationTimeStamp, so the value stays fixed when the same booking passes
            // through here again.
            if (isNewBooking)
            {
                param = new Parameter("creationTimeStamp", DateTime.Now, SqlDbType.DateTime);
                paramList.Add(param);
            }
            else
            {
                param = new Parameter("creationTimeStamp", dbBooking.CreationTimeStamp, SqlDbType.DateTime);
                paramList.Add(param);
            }

            param = new Parameter("groupNumber", dbBooking.GroupNumber, SqlDbType.Int);
            paramList.Add(param);

            param = new Parameter("rateCode", dbBooking.RateCode, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("qtyMain", dbBooking.QtyMain, SqlDbType.Money);
            paramList.Add(param);

            param = new Parameter("actualMain", dbBooking.ActualMain, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("DPerc", dbBooking.DPercentage, SqlDbType.Int);
            paramList.Add(param);

            param = new Parameter("DAmt", dbBooking.DAmount, SqlDbType.Money);
            paramList.Add(param);

            param = new Parameter("DDateRaised", dbBooking.DDateRaised, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("DDateApplied", dbBooking.DDateApplied, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("DDatePaid", dbBooking.DDatePaid, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("DCCCNumber", dbBooking.DCCCNumber, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("DPaymentType", dbBooking.DPaymentType, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("DCCType", dbBooking.DCCType, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("DCCExpDate", dbBooking.DCCExpDate, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("CVVNum", dbBooking.CVVNum, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("invoiced", dbBooking.Invoiced, SqlDbType.Bit);
            paramList.Add(param);

            param = new Parameter("invoiceNum", dbBooking.InvoiceNum, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("durationCharged", dbBooking.DurationCharged, SqlDbType.Int);
            paramList.Add(param);

            param = new Parameter("KMOut", dbBooking.KMOut, SqlDbType.Int);
            paramList.Add(param);

            param = new Parameter("KMIn", dbBooking.KMIn, SqlDbType.Int);
            paramList.Add(param);

            param = new Parameter("KMFree", dbBooking.KMFree, SqlDbType.Int);
            paramList.Add(param);

            param = new Parameter("remarks", dbBooking.Remarks, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("delAddress1", dbBooking.DeliveryAddress1, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("delAddress2", dbBooking.DeliveryAddress2, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("delAddress3", dbBooking.DeliveryAddress3, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("delAddress4", dbBooking.DeliveryAddress4, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("delAddress5", dbBooking.DeliveryAddress5, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("agentCode", dbBooking.AgentCode, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("excess", dbBooking.Excess, SqlDbType.Money);
            paramList.Add(param);

            param = new Parameter("ARStdPremium", dbBooking.ARStandardPremium, SqlDbType.Money);
            paramList.Add(param);

            param = new Parameter("ARStdAmount", dbBooking.ARStandardAmount, SqlDbType.Money);
            paramList.Add(param);

            param = new Parameter("ARSuperPremium", dbBooking.ARSuperPremium, SqlDbType.Money);
            paramList.Add(param);

            param = new Parameter("ARSuperAmount", dbBooking.ARSuperAmount, SqlDbType.Money);
            paramList.Add(param);

            param = new Parameter("driver1Desc", dbBooking.Driver1Desc, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("driver2Desc", dbBooking.Driver2Desc, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("driver3Desc", dbBooking.Driver3Desc, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("driver1IDNum", dbBooking.Driver1IDNum, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("driver2IDNum", dbBooking.Driver2IDNum, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("driver3IDNum", dbBooking.Driver3IDNum, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("driver1Passport", dbBooking.Driver1Passport, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("driver2Passport", dbBooking.Driver2Passport, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("driver3Passport", dbBooking.Driver3Passport, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("useQtyPrice", dbBooking.UseQtyPrice, SqlDbType.Bit);
            paramList.Add(param);

            param = new Parameter("subhireNum", dbBooking.SubhireNum, SqlDbType.Int);
            paramList.Add(param);

            param = new Parameter("UDF1", dbBooking.UserDefined1, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("UDF2", dbBooking.UserDefined2, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("category", dbBooking.Category, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("ARRental", dbBooking.ARRental, SqlDbType.Money);
            paramList.Add(param);

            param = new Parameter("ARInsurance", dbBooking.ARInsurance, SqlDbType.Money);
            paramList.Add(param);

            param = new Parameter("ARContract", dbBooking.ARContract, SqlDbType.Money);
            paramList.Add(param);

            param = new Parameter("driver1Licence", dbBooking.Driver1License, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("driver2Licence", dbBooking.Driver2License, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("driver3Licence", dbBooking.Driver3License, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("replacedBy", dbBooking.ReplacedBy, SqlDbType.Int);
            paramList.Add(param);

            param = new Parameter("contractID", dbBooking.ContractID, SqlDbType.Int);
            paramList.Add(param);

            param = new Parameter("RANumber", dbBooking.RANumber, SqlDbType.Int);
            paramList.Add(param);

            param = new Parameter("ETA", dbBooking.ETA, SqlDbType.DateTime);
            paramList.Add(param);

            param = new Parameter("fuelUsed", dbBooking.FuelUsed, SqlDbType.Int);
            paramList.Add(param);

            param = new Parameter("discount", dbBooking.Discount, SqlDbType.Money);
            paramList.Add(param);

            param = new Parameter("discountPerc", dbBooking.DiscountPerc, SqlDbType.Int);
            paramList.Add(param);

            param = new Parameter("lastModified", dbBooking.LastModified, SqlDbType.DateTime);
            paramList.Add(param);

            param = new Parameter("SHItemDesc", dbBooking.SHItemDescription, SqlDbType.VarChar);
            paramList.Add(param);

            // From here to reserveAmount, most parameters receive a literal null rather than a
            // value from dbBooking. Whatever the passed object holds for credit note, branches,
            // driver licence expiry dates, driver addresses, agent notes and commission, and
            // reserve amount is not written.
            param = new Parameter("creditNoteNum", null, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("munCostsTotal", dbBooking.MunicipalCostsTotal, SqlDbType.Money);
            paramList.Add(param);

            param = new Parameter("munInvNum", dbBooking.MunicipalInvNum, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("startBranchID", null, SqlDbType.Int);
            paramList.Add(param);

            param = new Parameter("endBranchID", null, SqlDbType.Int);
            paramList.Add(param);

            param = new Parameter("driver1LicenseExpDate", null, SqlDbType.DateTime);
            paramList.Add(param);

            param = new Parameter("driver2LicenseExpDate", null, SqlDbType.DateTime);
            paramList.Add(param);

            param = new Parameter("driver3LicenseExpDate", null, SqlDbType.DateTime);
            paramList.Add(param);

            param = new Parameter("driver1Address1", null, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("driver1Address2", null, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("driver2Address1", null, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("driver2Address2", null, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("driver3Address1", null, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("driver3Address2", null, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("agentNotes", null, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("agentFinNotes", null, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("agentComm", null, SqlDbType.Money);
            paramList.Add(param);

            param = new Parameter("reserveAmount", null, SqlDbType.Money);
            paramList.Add(param);

            // From here to the end, values come from dbBooking again. Only dateChargeFrom and
            // dateChargeTo are reduced to their date part.
            param = new Parameter("noticePeriodPaid", dbBooking.NoticePeriodPaid, SqlDbType.Bit);
            paramList.Add(param);

            param = new Parameter("fixedCommAmount", dbBooking.FixedCommAmount, SqlDbType.Money);
            paramList.Add(param);

            param = new Parameter("commType", dbBooking.CommissionType, SqlDbType.Int);
            paramList.Add(param);

            param = new Parameter("numAdults", dbBooking.NumberOfAdults, SqlDbType.Int);
            paramList.Add(param);

            param = new Parameter("numChildren", dbBooking.NumberOfChildren, SqlDbType.Int);
            paramList.Add(param);

            param = new Parameter("fixedCommPerc", dbBooking.FixedCommPerc, SqlDbType.Money);
            paramList.Add(param);

            param = new Parameter("refChargesUpdated", dbBooking.RefundableChargesUpdated, SqlDbType.Bit);
            paramList.Add(param);

            param = new Parameter("refChargesInvNum", dbBooking.RefundableChargesInvNum, SqlDbType.VarChar);
            paramList.Add(param);

            param = new Parameter("priceCalc", dbBooking.PriceCalculation, SqlDbType.Int);
            paramList.Add(param);

            param = new Parameter("jobID", dbBooking.JobId, SqlDbType.Int);
            paramList.Add(param);

            param = new Parameter("dateChargeFrom", dbBooking.DateChargeFrom.Date, SqlDbType.DateTime);
            paramList.Add(param);

            param = new Parameter("dateChargeTo", dbBooking.DateChargeTo.Date, SqlDbType.DateTime);
            paramList.Add(param);

            param = new Parameter("downDays", dbBooking.DownDays, SqlDbType.Int);
            paramList.Add(param);

            param = new Parameter("useDepBankGuarantee", dbBooking.UseDepBankGuarantee, SqlDbType.Bit);
            paramList.Add(param);

            param = new Parameter("taxPerc", dbBooking.TaxPerc, SqlDbType.Money);
            paramList.Add(param);

            param = new Parameter("oldTaxSystem", dbBooking.OldTaxSystem, SqlDbType.Bit);
            paramList.Add(param);

            param = new Parameter("taxCode", dbBooking.TaxCode, SqlDbType.Int);
            paramList.Add(param);

            return paramList;
        }

        /// <summary>
        /// Works out which filters are active from the arguments, then passes the same conditions
        /// to the query builder and the parameter builder so the placeholders and the values line
        /// up. Both date arguments must be set for date filtering, and itemFilter and statusFilter
        /// must be non-null strings, with empty meaning unfiltered. The Response is attached even
        /// when the request fails; in that case BookingList is left as the Bookings constructor
        /// made it.
        /// </summary>
        public Bookings GetBookings(DateTime? dateRangeStart, DateTime? dateRangeEnd, string itemFilter, string statusFilter)
        {
            bool datePresent = (dateRangeStart.HasValue && dateRangeEnd.HasValue);
            bool itemPresent = (itemFilter.Length > 0);
            bool statusPresent = (statusFilter.Length > 0);

            string queryTxt = ConstructGetBookingsQuery(datePresent, itemPresent, statusPresent);
            List<Parameter> paramList = ConstructGetBookingsParameters(dateRangeStart, dateRangeEnd, itemFilter, statusFilter);

            Bookings collection = new Bookings();

            DataTable dTbl = GetRows(queryTxt, paramList, out ResponseStatus response);

            if (response.RequestSuccessful)
            {
                // Rows are mapped in the order the query returns them, newest arrival first.
                foreach (DataRow row in dTbl.Rows)
                {
                    Booking booking = GetInstanceFromRow(row);
                    collection.BookingList.Add(booking);
                }
            }

            collection.Response = response;

            return collection;
        }

        /// <summary>
        /// Looks up one booking by its number. If the request fails or no row matches, a fresh
        /// Booking instance is returned instead of null. Its Response is what tells a failed
        /// request apart from a successful lookup that found nothing. Only the first row is mapped
        /// when several share the number.
        /// </summary>
        public Booking GetBookingByNumber(int bookingNumber)
        {
            string query = "SELECT * FROM Bookings WHERE BookingNumber = @bookingNumber";
            List<Parameter> paramList = new List<Parameter>();

            Parameter param = new Parameter("bookingNumber", bookingNumber, SqlDbType.Int);
            paramList.Add(param);

            DataTable dTbl = GetRows(query, paramList, out ResponseStatus response);
            Booking result = new Booking();

            if (response.RequestSuccessful && dTbl.Rows.Count > 0)
            {
                result = GetInstanceFromRow(dTbl.Rows[0]);
            }
            result.Response = response;

            return result;
        }

        /// <summary>
        /// Always builds the INSERT text, then builds parameters. Building the parameters assigns a
        /// number to a new booking as a side effect, and that assigned number is reported through
        /// NewRecordID. A DBBooking whose number is not zero is also inserted, under its existing
        /// number and creation timestamp. NewRecordID is set whatever ModifyRows reports, so
        /// callers should check the status before using it.
        /// </summary>
        public ResponseStatus SaveBooking(DBBooking dbBooking)
        {
            string query = ConstructSaveBookingQuery(true);
            List<Parameter> paramList = ConstructSaveBookingParameters(dbBooking);

            ResponseStatus status = ModifyRows(query, paramList);
            status.NewRecordID = dbBooking.BookingNumber;

            return status;
        }

        /// <summary>
        /// Returns one row per item of every contract that is not cancelled, has ReservationsMade
        /// set and ends on or after the first day of the current month. The LEFT JOIN adds the
        /// matching booking's number and status where one exists, and leaves those columns null
        /// otherwise. itemCode must not be null because its Length is read; the default empty
        /// string means all items. The table from GetRows is returned as is, and the status is not
        /// passed back.
        /// </summary>
        public DataTable GetActiveLeases(string itemCode = "")
        {
            // dateStart is the first day of the current month at midnight, and dateEnd is one
            // month later minus one day. Example: in a 30-day month, dateStart is day 1 and
            // dateEnd is day 30 of that month.
            DateTime dateStart = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            DateTime dateEnd = dateStart.AddMonths(1).AddDays(-1);
            // The booking conditions sit in the ON clause, not in WHERE, so a contract item
            // without a matching current-month booking still appears with empty booking columns
            // instead of being dropped. A booking matches only if it belongs to the same contract,
            // item and client, lies wholly inside the month, and has a Status different from the
            // value passed as cancelledStatus.
            string query = "SELECT C.ID, C.CustomerCode, B.ClientDescription, C.DateStart, C.DateEnd, CI.ItemCode, I.Description As ItemDesc, B.BookingNumber, B.Status FROM (((Contracts C INNER JOIN ContractItems CI ON C.ID = CI.ContractId) INNER JOIN Item I ON I.Code = CI.ItemCode) LEFT JOIN Bookings B ON B.ContractID = C.ID AND B.ItemCode = CI.ItemCode AND C.CustomerCode = B.ClientCode AND B.ArrivalDate >= @dateStart AND B.DepartureDate <= @dateEnd AND B.Status <> @cancelledStatus) WHERE C.Cancelled = @contractCancelled AND C.ReservationsMade = @reservationsMade AND C.DateEnd >= @dateStart";
            if (itemCode.Length > 0)
            {
                query += " AND CI.ItemCode = @itemCode";
            }
            query += " ORDER BY CI.ItemCode";

            List<Parameter> param = new List<Parameter>();
            Parameter parameter = new Parameter("dateStart", dateStart, SqlDbType.DateTime);
            param.Add(parameter);
            parameter = new Parameter("dateEnd", dateEnd, SqlDbType.DateTime);
            param.Add(parameter);
            // The status to exclude is passed as a char value in a VarChar parameter.
            parameter = new Parameter("cancelledStatus", 'C', SqlDbType.VarChar);
            param.Add(parameter);
            parameter = new Parameter("contractCancelled", false, SqlDbType.Bit);
            param.Add(parameter);
            parameter = new Parameter("reservationsMade", true, SqlDbType.Bit);
            param.Add(parameter);
            // Added under the same condition as the extra AND clause above, so the placeholder and
            // its value appear together or not at all.
            if (itemCode.Length > 0)
            {
                parameter = new Parameter("itemCode", itemCode, SqlDbType.VarChar);
                param.Add(parameter);
            }

            DataTable datatable = GetRows(query, param, out ResponseStatus status);

            return datatable;
        }
    }
}
