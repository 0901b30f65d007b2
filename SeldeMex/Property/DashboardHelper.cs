/*
 * Builds the property dashboard. GetDashboard runs a series of private chart builders, each
 * sending SQL through the inherited GetRows and packing counts, floor areas and money totals into
 * new chart objects. Several builders call two query methods on the same chart. The first sets the
 * chart's Response, and the second replaces it only while it still shows success, so the chart
 * keeps the first failure. Nearly every query limits items to CommunalType 0 or -1, ShowOnGrid
 * true and BillingOnly false. Booking queries keep only bookings lying wholly between dateStart
 * and dateEnd.
 */
using System;
using System.Data;
using System.Collections.Generic;
using SeldeMex.General;
using ObveTia.Classes;
using ObroFenSettings.Classes;

namespace SeldeMex.Property
{
	/// <summary>
	/// Holds no fields of its own; every read goes through the base GetRows(query, parameters, out
	/// response), and each chart is built fresh per call.
	/// </summary>
	public class DashboardHelper : ZalvoviaTable
	{
		/// <summary>
		/// Both constructors pass straight to the base and set KeepConnectionOpen; one GetDashboard
		/// call runs up to seventeen GetRows queries in a row on the same instance.
		/// </summary>
		public DashboardHelper(String dataSetCode) : base(dataSetCode)
		{
			KeepConnectionOpen = true;
		}

		/// <summary>
		/// Same as the string overload, but starting from an existing ZalvoviaDataSet.
		/// </summary>
		public DashboardHelper(ZalvoviaDataSet zalvoviaDataSet) : base(zalvoviaDataSet)
		{
			KeepConnectionOpen = true;
		}

		/// <summary>
		/// Total units are fetched first because that call assigns Response unconditionally; the
		/// occupied count that follows only replaces a Response that is still successful.
		/// </summary>
		private UtilizationChart GetUtilizationChartData(DateTime dateStart, DateTime dateEnd)
		{
			UtilizationChart chartData = new UtilizationChart();

			GetTotalUnitCount(chartData);
			GetOccupiedUnitCount(chartData, dateStart, dateEnd);

			return chartData;
		}

		/// <summary>
		/// Counts every item passing the unit filter, with no date limit. COUNT always returns one
		/// row, so Rows[0] is read directly. On failure the count is 0, and Response is assigned
		/// whatever its outcome, so this must run before GetOccupiedUnitCount.
		/// </summary>
		private void GetTotalUnitCount(UtilizationChart chartData)
		{
			List<Parameter> parameters = new List<Parameter>();
			int recordCount = 0;

			String query = "SELECT COUNT(I.Code) As TotalUnits " +
				"FROM Item I " +
				"WHERE I.CommunalType IN (0, -1) AND I.ShowOnGrid = @showOnGridValue AND I.BillingOnly = @billingOnlyValue";

			Parameter addParameter = new Parameter("@showOnGridValue", true, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@billingOnlyValue", false, SqlDbType.Bit);
			parameters.Add(addParameter);

			DataTable dataTable;
			ResponseStatus response;

			dataTable = GetRows(query, parameters, out response);

			if (response.RequestSuccessful)
			{
				recordCount = TryParseHelper.TryParseInt(dataTable.Rows[0]["TotalUnits"]);
			}

			chartData.TotalUnitCount = recordCount;
			chartData.Response = response;
		}

		/// <summary>
		/// Counts distinct units with at least one booking wholly inside the window whose Status
		/// differs from the value GetCharFromStatus gives for Cancelled. The inner DISTINCT means a
		/// unit with three such bookings counts once. With a window from the 1st to the 31st, a
		/// booking running from the 25th of the month before to the 5th is left out, because its
		/// ArrivalDate is before dateStart.
		/// </summary>
		private void GetOccupiedUnitCount(UtilizationChart chartData, DateTime dateStart, DateTime dateEnd)
		{
			List<Parameter> parameters = new List<Parameter>();
			int recordCount = 0;

			String query = "SELECT COUNT(TBL.ItemCode) As OccupiedUnits " +
				" FROM (" +
					"SELECT DISTINCT B.ItemCode " +
					"FROM Bookings B INNER JOIN Item I ON B.ItemCode = I.Code " +
					"WHERE B.ArrivalDate >= @arrivalDate AND B.DepartureDate <= @departureDate AND B.Status <> @status AND " +
						"I.CommunalType IN (0, -1) AND I.ShowOnGrid = @showOnGridValue AND I.BillingOnly = @billingOnlyValue) TBL";

			Parameter addParameter = new Parameter("@arrivalDate", dateStart, SqlDbType.Date);
			parameters.Add(addParameter);

			addParameter = new Parameter("@departureDate", dateEnd, SqlDbType.Date);
			parameters.Add(addParameter);

			// The status to exclude comes from BookingStatusHelper and is sent as NVarChar.
			addParameter = new Parameter("@status", BookingStatusHelper.GetCharFromStatus(EnumBookingStatus.Cancelled), SqlDbType.NVarChar);
			parameters.Add(addParameter);

			addParameter = new Parameter("@showOnGridValue", true, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@billingOnlyValue", false, SqlDbType.Bit);
			parameters.Add(addParameter);

			DataTable dataTable;
			ResponseStatus response;

			dataTable = GetRows(query, parameters, out response);

			if (response.RequestSuccessful)
			{
				recordCount = TryParseHelper.TryParseInt(dataTable.Rows[0]["OccupiedUnits"]);
			}

			chartData.OccupiedUnitCount = recordCount;

			// Response merge: an earlier failure is kept, an earlier success is replaced by this
			// response whatever its outcome, and if nothing was set yet this response is used.
			if (chartData.Response != null)
			{
				if (chartData.Response.RequestSuccessful)
				{
					chartData.Response = response;
				}
			}
			else
			{
				chartData.Response = response;
			}
		}

		/// <summary>
		/// Per-status counts run first and set Response; the invoiced count that follows writes no
		/// Response, so the chart's status reflects the first query alone.
		/// </summary>
		private BookingStatusChart GetBookingStatusChartData(DateTime dateStart, DateTime dateEnd)
		{
			BookingStatusChart chartData = new BookingStatusChart();

			GetBookingCountByStatus(chartData, dateStart, dateEnd);
			GetUpdatedReservationCount(chartData, dateStart, dateEnd);

			return chartData;
		}

		/// <summary>
		/// Groups bookings wholly inside the window by Status, giving one row per status present.
		/// Unlike the occupancy counts there is no status filter, so cancelled bookings are counted
		/// here and land in CanceledCount.
		/// </summary>
		private void GetBookingCountByStatus(BookingStatusChart chartData, DateTime dateStart, DateTime dateEnd)
		{
			List<Parameter> parameters = new List<Parameter>();

			String query = "SELECT B.Status, Count(B.BookingNumber) As RecordCount " +
				"FROM Bookings B INNER JOIN Item I ON B.ItemCode = I.Code " +
				"WHERE B.ArrivalDate >= @arrivalDate AND B.DepartureDate <= @departureDate AND " +
					"I.CommunalType IN (0, -1) AND I.ShowOnGrid = @showOnGridValue AND I.BillingOnly = @billingOnlyValue " +
					"GROUP BY B.Status";

			Parameter addParameter = new Parameter("@arrivalDate", dateStart, SqlDbType.Date);
			parameters.Add(addParameter);

			addParameter = new Parameter("@departureDate", dateEnd, SqlDbType.Date);
			parameters.Add(addParameter);

			addParameter = new Parameter("@showOnGridValue", true, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@billingOnlyValue", false, SqlDbType.Bit);
			parameters.Add(addParameter);

			DataTable dataTable;
			ResponseStatus response;

			dataTable = GetRows(query, parameters, out response);

			if (response.RequestSuccessful)
			{
				foreach (DataRow dr in dataTable.Rows)
				{
					int recordCount = TryParseHelper.TryParseInt(dr["RecordCount"]);

					// The status text is mapped back through BookingStatusHelper. A status with no
					// case below is read but stored nowhere, and a status with no rows leaves its
					// count at the chart's default.
					EnumBookingStatus currentStatus = BookingStatusHelper.GetStatusFromChar(TryParseHelper.TryParseString(dr["Status"]));

					switch (currentStatus)
					{
						case EnumBookingStatus.Cancelled:
							chartData.CanceledCount = recordCount;
							break;
						case EnumBookingStatus.Provisional:
							chartData.ReservedCount = recordCount;
							break;
						case EnumBookingStatus.Confirmed:
							chartData.ConfirmedCount = recordCount;
							break;
						case EnumBookingStatus.ResStart:
							chartData.CurrentCount = recordCount;
							break;
						case EnumBookingStatus.ResEnd:
							chartData.InvoicedCount = recordCount;
							break;
						case EnumBookingStatus.PartPaid:
							chartData.PartPaidCount = recordCount;
							break;
						case EnumBookingStatus.Paid:
							chartData.PaidCount = recordCount;
							break;
						case EnumBookingStatus.SupplierPaid:
							chartData.SuppPaidCount = recordCount;
							break;
					}
				}
			}

			chartData.Response = response;
		}

		/// <summary>
		/// Counts bookings in the window that are Invoiced and whose InvoiceNum is neither empty
		/// nor NULL. UpdatedCount is written only when the query succeeds and returns exactly one
		/// row; otherwise it keeps its default and the outcome is not recorded on the chart.
		/// </summary>
		private void GetUpdatedReservationCount(BookingStatusChart chartData, DateTime dateStart, DateTime dateEnd)
		{
			List<Parameter> parameters = new List<Parameter>();

			String query = "SELECT Count(B.BookingNumber) As RecordCount " +
				"FROM Bookings B INNER JOIN Item I ON B.ItemCode = I.Code " +
				"WHERE B.ArrivalDate >= @arrivalDate AND B.DepartureDate <= @departureDate AND " +
				"I.CommunalType IN (0, -1) AND I.ShowOnGrid = @showOnGridValue AND I.BillingOnly = @billingOnlyValue AND (B.Invoiced = @invoiced AND B.InvoiceNum != '' AND B.InvoiceNum IS NOT NULL)";

			Parameter addParameter = new Parameter("@arrivalDate", dateStart, SqlDbType.Date);
			parameters.Add(addParameter);

			addParameter = new Parameter("@departureDate", dateEnd, SqlDbType.Date);
			parameters.Add(addParameter);

			addParameter = new Parameter("@showOnGridValue", true, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@billingOnlyValue", false, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@invoiced", true, SqlDbType.Bit);
			parameters.Add(addParameter);

			DataTable dataTable;
			ResponseStatus response;

			dataTable = GetRows(query, parameters, out response);

			if (response.RequestSuccessful)
			{
				if (dataTable.Rows.Count == 1)
				{
					chartData.UpdatedCount = TryParseHelper.TryParseInt(dataTable.Rows[0]["RecordCount"]);
				}
			}
		}

		/// <summary>
		/// Move-ins run first and set Response; move-outs follow and keep any first failure.
		/// </summary>
		private MovementChart GetMovementChartData(DateTime dateStart, DateTime dateEnd)
		{
			MovementChart chartData = new MovementChart();

			GetMoveInCount(chartData, dateStart, dateEnd);
			GetMoveOutCount(chartData, dateStart, dateEnd);

			return chartData;
		}

		/// <summary>
		/// Counts non-cancelled contract-item rows whose contract DateStart falls inside the
		/// window, both ends inclusive. COUNT(C.Id) is not distinct, so a contract linked to two
		/// qualifying items adds 2.
		/// </summary>
		private void GetMoveInCount(MovementChart chartData, DateTime dateStart, DateTime dateEnd)
		{
			List<Parameter> parameters = new List<Parameter>();
			int moveInCount = 0;

			String query = "SELECT COUNT(C.Id) As MoveInCount " +
				"FROM ((Contracts C INNER JOIN ContractItems CI ON C.Id = CI.ContractID) INNER JOIN Item I ON I.Code = CI.ItemCode) " +
				"WHERE C.Cancelled = @cancelledValue AND C.DateStart >= @arrivalDate AND C.DateStart <= @departureDate AND " +
				"I.CommunalType IN (0, -1) AND I.ShowOnGrid = @showOnGridValue AND I.BillingOnly = @billingOnlyValue";

			Parameter addParameter = new Parameter("@cancelledValue", false, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@arrivalDate", dateStart, SqlDbType.Date);
			parameters.Add(addParameter);

			addParameter = new Parameter("@departureDate", dateEnd, SqlDbType.Date);
			parameters.Add(addParameter);

			addParameter = new Parameter("@showOnGridValue", true, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@billingOnlyValue", false, SqlDbType.Bit);
			parameters.Add(addParameter);

			DataTable dataTable;
			ResponseStatus response;

			dataTable = GetRows(query, parameters, out response);

			if (response.RequestSuccessful)
			{
				moveInCount = TryParseHelper.TryParseInt(dataTable.Rows[0]["MoveInCount"]);
			}

			chartData.MoveInCount = moveInCount;
			chartData.Response = response;
		}

		/// <summary>
		/// Same shape as the move-in count, but on DateEnd, and only for ContractType 0, or
		/// ContractType 1 with Completed set.
		/// </summary>
		private void GetMoveOutCount(MovementChart chartData, DateTime dateStart, DateTime dateEnd)
		{
			List<Parameter> parameters = new List<Parameter>();
			int moveOutCount = 0;

			String query = "SELECT COUNT(C.Id) As MoveOutCount " +
				"FROM ((Contracts C INNER JOIN ContractItems CI ON C.Id = CI.ContractID) INNER JOIN Item I ON I.Code = CI.ItemCode) " +
				"WHERE C.Cancelled = @cancelledValue AND C.DateEnd >= @arrivalDate AND C.DateEnd <= @departureDate AND " +
				"I.CommunalType IN (0, -1) AND I.ShowOnGrid = @showOnGridValue AND I.BillingOnly = @billingOnlyValue AND " +
				"(C.ContractType = @contractTypeOne OR (C.ContractType = @contractTypeTwo AND C.Completed = @contractCompleted))";

			Parameter addParameter = new Parameter("@cancelledValue", false, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@arrivalDate", dateStart, SqlDbType.Date);
			parameters.Add(addParameter);

			addParameter = new Parameter("@departureDate", dateEnd, SqlDbType.Date);
			parameters.Add(addParameter);

			addParameter = new Parameter("@showOnGridValue", true, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@billingOnlyValue", false, SqlDbType.Bit);
			parameters.Add(addParameter);

			// The two contract type values and the completed flag feed the OR group at the end of
			// the query.
			addParameter = new Parameter("@contractTypeOne", 0, SqlDbType.Int);
			parameters.Add(addParameter);

			addParameter = new Parameter("@contractTypeTwo", 1, SqlDbType.Int);
			parameters.Add(addParameter);

			addParameter = new Parameter("@contractCompleted", true, SqlDbType.Bit);
			parameters.Add(addParameter);

			DataTable dataTable;
			ResponseStatus response;

			dataTable = GetRows(query, parameters, out response);

			if (response.RequestSuccessful)
			{
				moveOutCount = TryParseHelper.TryParseInt(dataTable.Rows[0]["MoveOutCount"]);
			}

			chartData.MoveOutCount = moveOutCount;

			// Same response merge as the other second-step methods: the first failure stays on the
			// chart.
			if (chartData.Response != null)
			{
				if (chartData.Response.RequestSuccessful)
				{
					chartData.Response = response;
				}
			}
			else
			{
				chartData.Response = response;
			}
		}

		private String GetLeaseSizeQuery()
		{
			return "SELECT SUM(IDP.FloorSpace) As TotalRented, " +
				"(SELECT SUM(FloorSpace) FROM ItemDetailsProperty IDP2 LEFT JOIN Item I2 On IDP2.Code = I2.Code WHERE I2.ShowOnGrid = @showOnGridValue AND " +
					"I2.CommunalType IN (-1, 0) AND I2.BillingOnly = @billingOnlyValue) As GrandTotal, " +
				"(SELECT SUM(FloorSpace) FROM ItemDetailsProperty IDP2 LEFT JOIN Item I2 On IDP2.Code = I2.Code WHERE I2.ShowOnGrid = @showOnGridValue AND " +
					"I2.CommunalType NOT IN (-1, 0) AND I2.BillingOnly = @billingOnlyValue) As CommunalSQM " +
				"FROM ItemDetailsProperty IDP LEFT JOIN Item I On IDP.Code = I.Code " +
				"WHERE IDP.Code IN (SELECT DISTINCT B.ItemCode FROM Bookings B WHERE B.ArrivalDate >= @arrivalDate AND B.DepartureDate <= @departureDate AND B.Status <> @statusValue) " +
					"AND I.ShowOnGrid = @showOnGridValue AND I.CommunalType IN (0, -1) AND I.BillingOnly = @billingOnlyValue";
		}

		private List<Parameter> GetLeaseSizeParameters(DateTime arrivalDate, DateTime departureDate)
		{
			List<Parameter> parameters = new List<Parameter>();

			Parameter addParameter = new Parameter("@showOnGridValue", true, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@billingOnlyValue", false, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@arrivalDate", arrivalDate, SqlDbType.Date);
			parameters.Add(addParameter);

			addParameter = new Parameter("@departureDate", departureDate, SqlDbType.Date);
			parameters.Add(addParameter);

			addParameter = new Parameter("@statusValue", "C", SqlDbType.VarChar);
			parameters.Add(addParameter);

			return parameters;
		}

		/// <summary>
		/// Runs the lease size query for the given window, or, when futureData is true, for six
		/// months from dateStart, ignoring the passed dateEnd. Each of the three areas is rounded
		/// to two places.
		/// </summary>
		private LeasesSizeChart GetLeasesSizeData(DateTime dateStart, DateTime dateEnd, bool futureData)
		{
			LeasesSizeChart chartData = new LeasesSizeChart();

			if (futureData)
			{
				// AddMonths(6) minus one day gives the day before the same day six months on. A
				// start on the 1st ends on the last day of the fifth month after, and a start on
				// the 15th ends on the 14th. AddMonths clamps to shorter months, so a start on the
				// 31st can end a day or two earlier.
				dateEnd = dateStart.AddMonths(6).AddDays(-1);
			}

			String query = GetLeaseSizeQuery();
			List<Parameter> parameters = GetLeaseSizeParameters(dateStart, dateEnd);

			DataTable dataTable;
			ResponseStatus response;

			dataTable = GetRows(query, parameters, out response);

			if (response.RequestSuccessful)
			{
				chartData.RentedArea = Math.Round(TryParseHelper.TryParseDouble(dataTable.Rows[0]["TotalRented"]), 2);
				chartData.TotalArea = Math.Round(TryParseHelper.TryParseDouble(dataTable.Rows[0]["GrandTotal"]), 2);
				chartData.CommunalArea = Math.Round(TryParseHelper.TryParseDouble(dataTable.Rows[0]["CommunalSQM"]), 2);
			}

			chartData.Response = response;

			return chartData;
		}

		/// <summary>
		/// Returns six month entries starting from dateStart's month, then fills them from one
		/// grouped query of expiring contracts. Months with no expiries keep their default count
		/// and area.
		/// </summary>
		private ExpiringLeasesSizeChart GetExpiringLeasesSizeData(DateTime dateStart)
		{
			ExpiringLeasesSizeChart chartData = new ExpiringLeasesSizeChart();

			//Create the Months so that they will be in order
			for (int monthsCount = 0; monthsCount <= 5; monthsCount++)
			{
				// Each ExpireMonth is dateStart's date plus N months, so it keeps dateStart's day
				// rather than the first of the month.
				ExpiringLeaseMonthItem addLeaseMonth = new ExpiringLeaseMonthItem()
				{
					ExpireMonth = dateStart.Date.AddMonths(monthsCount)
				};

				chartData.Months.Add(addLeaseMonth);
			}

			//Add expiring lease info
			DateTime dateEnd = dateStart.AddMonths(6).AddDays(-1);

			// DATEADD over DATEDIFF from day 0 truncates each DateEnd to the first of its month,
			// and grouping on that gives one row per month with the item-row count and summed
			// FloorSpace. Filters are non-cancelled contracts of type 0, or completed type 1, on
			// shown, non-billing-only items. This query has no CommunalType filter.
			String query = "SELECT DATEADD(MONTH, DATEDIFF(MONTH, 0, C.DateEnd), 0) As ExpireMonth, " +
				"COUNT(IDP.Code) As ExpireCount, SUM(IDP.FloorSpace) As SQM " +
				"FROM (((Contracts C LEFT JOIN ContractItems CI ON C.Id = CI.ContractId) LEFT JOIN ItemDetailsProperty IDP ON IDP.Code = CI.ItemCode) LEFT JOIN Item I ON I.Code = IDP.Code) " +
				"WHERE C.DateEnd >= @arrivalDate AND C.DateEnd <= @departureDate AND C.Cancelled = @canceledValue AND (C.ContractType = @contractTypeOne OR " +
				"(C.ContractType = @contractTypeTwo AND C.Completed = @contractCompleted)) AND I.BillingOnly = @billingOnlyValue AND I.ShowOnGrid = @showOnGridValue " +
				"GROUP BY DATEADD(MONTH, DATEDIFF(MONTH, 0, C.DateEnd), 0)";

			List<Parameter> parameters = new List<Parameter>();

			Parameter addParameter = new Parameter("@arrivalDate", dateStart, SqlDbType.Date);
			parameters.Add(addParameter);

			addParameter = new Parameter("@departureDate", dateEnd, SqlDbType.Date);
			parameters.Add(addParameter);

			addParameter = new Parameter("@canceledValue", false, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@contractTypeOne", 0, SqlDbType.Int);
			parameters.Add(addParameter);

			addParameter = new Parameter("@contractTypeTwo", 1, SqlDbType.Int);
			parameters.Add(addParameter);

			addParameter = new Parameter("@contractCompleted", true, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@billingOnlyValue", false, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@showOnGridValue", true, SqlDbType.Bit);
			parameters.Add(addParameter);

			DataTable dataTable;
			ResponseStatus response;

			dataTable = GetRows(query, parameters, out response);

			// On failure the six entries are still returned, all at their defaults.
			if (response.RequestSuccessful)
			{
				//After all of the info has been returned, merge the results

				for (int monthsCount = 0; monthsCount <= 5; monthsCount++)
				{
					// Every returned row is scanned for each of the six entries. GROUP BY yields
					// at most one row per calendar month, so each entry is written at most once.
					ExpiringLeaseMonthItem monthItem = chartData.Months[monthsCount];

					foreach (DataRow dr in dataTable.Rows)
					{
						// Only the year and month are compared, because the month rows built above
						// hold midnight of dateStart's day plus N months, while SQL returns the
						// first of each month.
						DateTime expireMonth = TryParseHelper.TryParseDate(dr["ExpireMonth"]).Date;

						if (monthItem.ExpireMonth.Year == expireMonth.Year && monthItem.ExpireMonth.Month == expireMonth.Month)
						{
							monthItem.ExpireCount = TryParseHelper.TryParseInt(dr["ExpireCount"]);
							monthItem.ExpireArea = Math.Round(TryParseHelper.TryParseDouble(dr["SQM"]), 2);
						}
					}
				}
			}

			chartData.Response = response;

			return chartData;
		}

		/// <summary>
		/// Total rent runs first and sets Response; additional costs follow and keep any first
		/// failure.
		/// </summary>
		private RentRollChart GetRentRollChartData(DateTime dateStart, DateTime dateEnd)
		{
			RentRollChart chartData = new RentRollChart();

			GetTotalRentInclAmount(chartData, dateStart, dateEnd);
			GetTotalAddCostInclAmount(chartData, dateStart, dateEnd);

			return chartData;
		}

		/// <summary>
		/// Sums ItemPrice over invoiced bookings wholly inside the window on the unit filter, with
		/// no status filter. SUM returns one row even with no matches, and the result is rounded to
		/// two places; a failure leaves 0.
		/// </summary>
		private void GetTotalRentInclAmount(RentRollChart chartData, DateTime dateStart, DateTime dateEnd)
		{
			List<Parameter> parameters = new List<Parameter>();
			double totalRent = 0;

			String query = "SELECT SUM(B.ItemPrice) As TotalRent " +
				"FROM Bookings B LEFT JOIN Item I ON I.Code = B.ItemCode " +
				"WHERE B.ArrivalDate >= @arrivalDate AND B.DepartureDate <= @departureDate AND B.Invoiced = @invoicedValue AND " +
				"I.CommunalType IN (0, -1) AND I.ShowOnGrid = @showOnGridValue AND I.BillingOnly = @billingOnlyValue";

			Parameter addParameter = new Parameter("@arrivalDate", dateStart, SqlDbType.Date);
			parameters.Add(addParameter);

			addParameter = new Parameter("@departureDate", dateEnd, SqlDbType.Date);
			parameters.Add(addParameter);

			addParameter = new Parameter("@invoicedValue", true, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@showOnGridValue", true, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@billingOnlyValue", false, SqlDbType.Bit);
			parameters.Add(addParameter);

			DataTable dataTable;
			ResponseStatus response;

			dataTable = GetRows(query, parameters, out response);

			if (response.RequestSuccessful)
			{
				totalRent = Math.Round(TryParseHelper.TryParseDouble(dataTable.Rows[0]["TotalRent"]), 2);
			}

			chartData.TotalRent = totalRent;
			chartData.Response = response;
		}

		/// <summary>
		/// Sums InclCharge of additional-cost lines of Type 0 on the same invoiced bookings. The
		/// inner join drops bookings that have no such lines.
		/// </summary>
		private void GetTotalAddCostInclAmount(RentRollChart chartData, DateTime dateStart, DateTime dateEnd)
		{
			List<Parameter> parameters = new List<Parameter>();
			double totalAddCosts = 0;

			String query = "SELECT SUM(RAC.InclCharge) As TotalAddCosts " +
				"FROM ((Bookings B LEFT JOIN Item I ON I.Code = B.ItemCode) INNER JOIN ReservationAdditionalCosts RAC ON B.BookingNumber = RAC.ReservationNum) " +
				"WHERE B.ArrivalDate >= @arrivalDate AND B.DepartureDate <= @departureDate AND B.Invoiced = @invoicedValue AND " +
				"I.CommunalType IN (0, -1) AND I.ShowOnGrid = @showOnGridValue AND I.BillingOnly = @billingOnlyValue AND RAC.Type = @addCostTypeValue";

			Parameter addParameter = new Parameter("@arrivalDate", dateStart, SqlDbType.Date);
			parameters.Add(addParameter);

			addParameter = new Parameter("@departureDate", dateEnd, SqlDbType.Date);
			parameters.Add(addParameter);

			addParameter = new Parameter("@invoicedValue", true, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@showOnGridValue", true, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@billingOnlyValue", false, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@addCostTypeValue", 0, SqlDbType.Int);
			parameters.Add(addParameter);

			DataTable dataTable;
			ResponseStatus response;

			dataTable = GetRows(query, parameters, out response);

			if (response.RequestSuccessful)
			{
				totalAddCosts = Math.Round(TryParseHelper.TryParseDouble(dataTable.Rows[0]["TotalAddCosts"]), 2);
			}

			chartData.TotalAddCosts = totalAddCosts;

			// Same merge as above: a rent query failure is kept, otherwise this response replaces
			// it.
			if (chartData.Response != null)
			{
				if (chartData.Response.RequestSuccessful)
				{
					chartData.Response = response;
				}
			}
			else
			{
				chartData.Response = response;
			}
		}

		/// <summary>
		/// Spreads additional costs of Type 0 on invoiced bookings in the window across rate report
		/// groups. Groups are loaded and passed to SetupReportGroupTotals before any row is added,
		/// and the company tax flag is read once up front and passed with every row.
		/// </summary>
		private RentRollCostChart GetRentRollCostChartData(DateTime dateStart, DateTime dateEnd)
		{
			List<Parameter> parameters = new List<Parameter>();
			RentRollCostChart chartData = new RentRollCostChart();

			// If the group load fails the list is empty, without even the Unspecified group.
			List<RateReportGroup> groupList = LoadAllRateReportGroups();
			chartData.ReportGroupData.SetupReportGroupTotals(groupList);
			bool allowTax = CompanyAllowsTax();

			// A cost whose rate has no ReportGroup, or whose RateCode matches no Rates row through
			// the left join, gets -1. That is the ZalvoviaID of the Unspecified group appended by
			// LoadAllRateReportGroups.
			String query = "SELECT B.TaxPerc, R.AllowTax, RAC.InclCharge, " +
				"CASE WHEN R.ReportGroup IS NULL THEN -1 ELSE R.ReportGroup END As ReportGroupZalvoviaID " +
				"FROM (((Bookings B LEFT JOIN Item I ON I.Code = B.ItemCode) INNER JOIN ReservationAdditionalCosts RAC ON B.BookingNumber = RAC.ReservationNum) " +
				"LEFT JOIN Rates R ON R.Code = RAC.RateCode) " +
				"WHERE B.ArrivalDate >= @arrivalDate AND B.DepartureDate <= @departureDate AND B.Invoiced = @invoicedValue AND " +
				"I.CommunalType IN (0, -1) AND I.ShowOnGrid = @showOnGridValue AND I.BillingOnly = @billingOnlyValue AND RAC.Type = @addCostTypeValue " +
				"ORDER BY B.BookingNumber";

			Parameter addParameter = new Parameter("@arrivalDate", dateStart, SqlDbType.Date);
			parameters.Add(addParameter);

			addParameter = new Parameter("@departureDate", dateEnd, SqlDbType.Date);
			parameters.Add(addParameter);

			addParameter = new Parameter("@invoicedValue", true, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@showOnGridValue", true, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@billingOnlyValue", false, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@addCostTypeValue", 0, SqlDbType.Int);
			parameters.Add(addParameter);

			DataTable dataTable;
			ResponseStatus response;

			dataTable = GetRows(query, parameters, out response);

			if (response.RequestSuccessful)
			{
				foreach (DataRow dr in dataTable.Rows)
				{
					// Each row passes the company flag, the rate's AllowTax, the charge and the
					// booking's TaxPerc (both rounded to two places) and the group id. How tax is
					// applied is left to AutoAddToReportGroupTotal.
					bool applyTax = TryParseHelper.TryParseBool(dr["AllowTax"]);
					double addCost = Math.Round(TryParseHelper.TryParseDouble(dr["InclCharge"]), 2);
					double taxPercent = Math.Round(TryParseHelper.TryParseDouble(dr["TaxPerc"]), 2);
					int reportGroup = TryParseHelper.TryParseInt(dr["ReportGroupZalvoviaID"]);

					chartData.ReportGroupData.AutoAddToReportGroupTotal(allowTax, applyTax, addCost, taxPercent, reportGroup);
				}
			}

			// This Response is that of the main query only; the group and tax-flag reads return no
			// status to the chart.
			chartData.Response = response;

			return chartData;
		}

		/// <summary>
		/// Reads every RateReportGroups row in ZalvoviaID order and maps ID, ZalvoviaID and
		/// Description. The query takes no parameters, so null is passed.
		/// </summary>
		private List<RateReportGroup> LoadAllRateReportGroups()
		{
			List<RateReportGroup> groupList = new List<RateReportGroup>();

			String query = "SELECT * FROM RateReportGroups ORDER BY ZalvoviaID";

			DataTable dataTable;
			ResponseStatus response;
			dataTable = GetRows(query, null, out response);

			if (response.RequestSuccessful)
			{
				foreach (DataRow dr in dataTable.Rows)
				{
					RateReportGroup currentGroup = new RateReportGroup()
					{
						ID = TryParseHelper.TryParseInt(dr["ID"]),
						ZalvoviaID = TryParseHelper.TryParseInt(dr["ZalvoviaID"]),
						Description = TryParseHelper.TryParseString(dr["Description"])
					};

					groupList.Add(currentGroup);
				}

				// The catch-all group with ZalvoviaID -1 is appended last, and only when the load
				// succeeds. On failure the list is empty and has no fallback group either.
				RateReportGroup groupUnspecified = new RateReportGroup()
				{
					ID = -1,
					ZalvoviaID = -1,
					Description = "Unspecified"
				};

				groupList.Add(groupUnspecified);
			}

			return groupList;
		}

		/// <summary>
		/// Reads TaxAllow from the first row of the Parameter table and returns false when the
		/// query fails.
		/// </summary>
		private bool CompanyAllowsTax()
		{
			string sql = "SELECT TaxAllow FROM Parameter";
			bool retResult = false;

			DataTable dataTable;
			ResponseStatus response;
			dataTable = GetRows(sql, null, out response);

			if (response.RequestSuccessful)
			{
				retResult = TryParseHelper.TryParseBool(dataTable.Rows[0]["TaxAllow"]);
			}

			return retResult;
		}


		/// <summary>
		/// Unit type counts run first and set Response, then the occupied count merges into it.
		/// Average rent is queried only when CalculateVacantUnitCount returns more than zero;
		/// otherwise AverageRent stays at its default.
		/// </summary>
		private UnitRepresentationChart GetUnitRepresentationChartData(DateTime dateStart, DateTime dateEnd)
		{
			UnitRepresentationChart chartData = new UnitRepresentationChart();

			GetUnitCountPropertyType(chartData);
			GetOccupiedUnitCount(chartData, dateStart, dateEnd);

			if (chartData.CalculateVacantUnitCount() > 0)
			{
				GetAverageRentInclAmount(chartData, dateStart, dateEnd);
			}

			return chartData;
		}

		/// <summary>
		/// Counts shown items per CommunalType. Types 1 and -2 are counted whatever their
		/// BillingOnly flag, types 0 and -1 only when not billing only. For example, rows (-1, 3),
		/// (0, 7) and (1, 2) give RentableUnitCount 10, SharedAccomUnitCount 2 and
		/// SharedServiceUnitCount 0.
		/// </summary>
		private void GetUnitCountPropertyType(UnitRepresentationChart chartData)
		{
			List<Parameter> parameters = new List<Parameter>();

			int rentableUnits = 0;
			int sharedAccom = 0;
			int sharedService = 0;

			String query = "SELECT I.CommunalType, COUNT(I.Code) As UnitCount " +
				"FROM Item I " +
				"WHERE (I.CommunalType IN (1, -2) OR (I.CommunalType IN (0, -1) AND I.BillingOnly = @billingOnlyValue)) AND ShowOnGrid = @showOnGridValue " +
				"GROUP BY I.CommunalType";

			Parameter addParameter = new Parameter("@billingOnlyValue", false, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@showOnGridValue", true, SqlDbType.Bit);
			parameters.Add(addParameter);

			DataTable dataTable;
			ResponseStatus response;

			dataTable = GetRows(query, parameters, out response);

			if (response.RequestSuccessful)
			{
				foreach (DataRow dr in dataTable.Rows)
				{
					int currentCommunalType = TryParseHelper.TryParseInt(dr["CommunalType"]);
					int currentCount = TryParseHelper.TryParseInt(dr["UnitCount"]);

					// GROUP BY yields one row per type, so plain assignment loses nothing; only -1
					// and 0 share a total and so use +=. The query selects no other CommunalType
					// values.
					switch (currentCommunalType)
					{
						case -2:
							//Shared Service
							sharedService = currentCount;
							break;
						case -1:
							//Unspecified Rent and Service
							rentableUnits += currentCount;
							break;
						case 0:
							//Shared Rentable
							rentableUnits += currentCount;
							break;
						case 1:
							//Shared Accommodation
							sharedAccom = currentCount;
							break;
					}
				}
			}

			chartData.RentableUnitCount = rentableUnits;
			chartData.SharedAccomUnitCount = sharedAccom;
			chartData.SharedServiceUnitCount = sharedService;
			chartData.Response = response;
		}

		/// <summary>
		/// The same count as the UtilizationChart overload, with two differences: the status is the
		/// literal "C" sent as VarChar, and the result is written to a UnitRepresentationChart and
		/// merged into its Response.
		/// </summary>
		private void GetOccupiedUnitCount(UnitRepresentationChart chartData, DateTime dateStart, DateTime dateEnd)
		{
			List<Parameter> parameters = new List<Parameter>();
			int recordCount = 0;

			String query = "SELECT Count(TBL.ItemCode) As OccupiedUnits " +
				" FROM (" +
				"SELECT DISTINCT B.ItemCode " +
				"FROM Bookings B INNER JOIN Item I ON B.ItemCode = I.Code " +
				"WHERE B.ArrivalDate >= @arrivalDate AND B.DepartureDate <= @departureDate AND B.Status <> @statusValue AND " +
					"I.CommunalType IN (0, -1) AND I.ShowOnGrid = @showOnGridValue AND I.BillingOnly = @billingOnlyValue) TBL";

			Parameter addParameter = new Parameter("@arrivalDate", dateStart, SqlDbType.Date);
			parameters.Add(addParameter);

			addParameter = new Parameter("@departureDate", dateEnd, SqlDbType.Date);
			parameters.Add(addParameter);

			addParameter = new Parameter("@statusValue", "C", SqlDbType.VarChar);
			parameters.Add(addParameter);

			addParameter = new Parameter("@showOnGridValue", true, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@billingOnlyValue", false, SqlDbType.Bit);
			parameters.Add(addParameter);

			DataTable dataTable;
			ResponseStatus response;

			dataTable = GetRows(query, parameters, out response);

			if (response.RequestSuccessful)
			{
				recordCount = TryParseHelper.TryParseInt(dataTable.Rows[0]["OccupiedUnits"]);
			}

			chartData.OccupiedUnitCount = recordCount;

			// Keeps the unit type query's failure if there was one; otherwise this response
			// replaces it.
			if (chartData.Response != null)
			{
				if (chartData.Response.RequestSuccessful)
				{
					chartData.Response = response;
				}
			}
			else
			{
				chartData.Response = response;
			}
		}

		/// <summary>
		/// Averages ItemPrice over bookings, not units, lying wholly inside the window with status
		/// other than "C", so a unit with two such bookings weighs twice. AVG returns one row even
		/// with no matches, and the value is parsed and rounded to two places.
		/// </summary>
		private void GetAverageRentInclAmount(UnitRepresentationChart chartData, DateTime dateStart, DateTime dateEnd)
		{
			List<Parameter> parameters = new List<Parameter>();
			double averageRent = 0;

			String query = "SELECT AVG(B.ItemPrice) AS AvgRent " +
				"FROM Bookings B INNER JOIN Item I ON B.ItemCode = I.Code " +
				"WHERE B.ArrivalDate >= @arrivalDate AND B.DepartureDate <= @departureDate AND B.Status <> @statusValue AND " +
				"I.CommunalType IN (0, -1) AND I.ShowOnGrid = @showOnGridValue AND I.BillingOnly = @billingOnlyValue";

			Parameter addParameter = new Parameter("@arrivalDate", dateStart, SqlDbType.Date);
			parameters.Add(addParameter);

			addParameter = new Parameter("@departureDate", dateEnd, SqlDbType.Date);
			parameters.Add(addParameter);

			addParameter = new Parameter("@statusValue", "C", SqlDbType.VarChar);
			parameters.Add(addParameter);

			addParameter = new Parameter("@showOnGridValue", true, SqlDbType.Bit);
			parameters.Add(addParameter);

			addParameter = new Parameter("@billingOnlyValue", false, SqlDbType.Bit);
			parameters.Add(addParameter);

			DataTable dataTable;
			ResponseStatus response;

			dataTable = GetRows(query, parameters, out response);

			if (response.RequestSuccessful)
			{
				averageRent = Math.Round(TryParseHelper.TryParseDouble(dataTable.Rows[0]["AvgRent"]), 2);
			}

			chartData.AverageRent = averageRent;

			// Third step of the unit chart: it merges into the Response left by the two earlier
			// queries, so the first failure among them stays.
			if (chartData.Response != null)
			{
				if (chartData.Response.RequestSuccessful)
				{
					chartData.Response = response;
				}
			}
			else
			{
				chartData.Response = response;
			}
		}

		//Public methods

		public Dashboard GetDashboard(DateTime dateStart, DateTime dateEnd)
		{
			// Builds all nine charts in one pass, with the object initializer running the builders
			// in the order written, each on its own chart object. Each chart carries its own
			// Response, so the caller checks them one by one. The same dateStart and dateEnd are
			// used throughout, except by the future lease size and expiring lease charts, which
			// cover six months from dateStart.
			Dashboard returnDashboard = new Dashboard()
			{
				PortfolioDashboardData = new PortfolioDashboard()
				{
					UtilizationChartData = GetUtilizationChartData(dateStart, dateEnd),
					BookingStatusChartData = GetBookingStatusChartData(dateStart, dateEnd),
					MovementChartData = GetMovementChartData(dateStart, dateEnd)
				},
				SizeDashboardData = new SizeDashboard()
				{
					CurrentLeasesSizeChartData = GetLeasesSizeData(dateStart, dateEnd, false),
					FutureLeasesSizeChartData = GetLeasesSizeData(dateStart, dateEnd, true),
					ExpiringLeasesSizeChartData = GetExpiringLeasesSizeData(dateStart)
				},
				FinancialDashboardData = new FinancialDashboard()
				{
					RentRollChartData = GetRentRollChartData(dateStart, dateEnd),
					RentRollCostChartData = GetRentRollCostChartData(dateStart, dateEnd),
					UnitRepresentationChartData = GetUnitRepresentationChartData(dateStart, dateEnd)
				}
			};

			return returnDashboard;
		}
	}
}
