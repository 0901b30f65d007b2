/*
 * Serves authorized GET requests for a data set's bookings: either a filtered list over an
 * optional date range, or a single booking by number. Either can optionally fill in each booking's
 * customer balance. Both actions look up the data set by code. They return a not-found response
 * when it is null and a software error response when it does not use Zalvovia; otherwise they read
 * through BookingTable. Balances come from GetCustomerBalance, which queries the Pastel or
 * Evolution customer table chosen by the data set's third-party interface setting.
 */
using ObroFen.Classes;
using ObroFenSettings.Classes;
using ObveTia.Classes;
using SeldeMex.Property;
using EvolutionDBContext.Classes;
using PastelDBContext.Classes;


using System;
using System.Net.Http;
using System.Web.Http;




namespace ObroFen.ControllersProperty
{
	[RoutePrefix("api/bookings")]
	[Authorize]
	public class BookingController : ApiController
	{
		/// <summary>
		/// Returns 0 when the interface is neither Pastel nor Evolution, when the Evolution
		/// settings cannot be loaded, or when the customer lookup fails, so a caller cannot tell a
		/// zero balance from a failure.
		/// </summary>
		private double GetCustomerBalance(ZalvoviaDataSet zalvoviaDataSet, string custCode)
		{
			CustomerModel customerModel;
			double currentBalance = 0;
			switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
			{
				case EnumThirdPartyInterface.Pastel:
					{
						PastelCustomerTable PastelCustomerTable = new PastelCustomerTable(zalvoviaDataSet.PastelPath, false);
						customerModel = PastelCustomerTable.GetCustomerByCode(zalvoviaDataSet, custCode, false, false, true);
						if (customerModel.Response.RequestSuccessful)
						{
							currentBalance = customerModel.CurrentBalance;
						}
						break;
					}
				case EnumThirdPartyInterface.Evolution:
					{
						PastelEvoSetting pastelevoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);
						if (pastelevoSetting.Response.RequestSuccessful)
						{
							EvolutionCustomerTable EvolutionCustomerTable = new EvolutionCustomerTable(pastelevoSetting, false, true);
							customerModel = EvolutionCustomerTable.GetCustomerByCode(zalvoviaDataSet, custCode, false, false, true);
							// The connection is closed straight after the lookup, before the
							// result is examined.
							EvolutionCustomerTable.CloseConnection();
							if (customerModel.Response.RequestSuccessful)
							{
								currentBalance = customerModel.CurrentBalance;
							}
						}
						break;
					}
			}
			return currentBalance;
		}

		[HttpGet]
		[Route("{dataSetCode}/{dateStart}/{dateEnd}/{itemFilter}/{statusFilter}/{loadCustBalance:bool}")]
		public Bookings Get(string dataSetCode, string dateStart, string dateEnd, string itemFilter, string statusFilter, bool loadCustBalance)
		{
			ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
			Bookings bookings = new Bookings();
			// Each error branch keeps the empty Booking objects created above and only sets their
			// Response.
			if (zalvoviaDataSet != null)
			{
				if (zalvoviaDataSet.UsesZalvovia)
				{
					DateTime? startDate = null;
					DateTime? endDate = null;
					// The literal "none" leaves the bound open. Any other value must match
					// yyyyMMdd exactly, so 20240131 becomes 31 January 2024, while 2024-01-31
					// makes ParseExact throw.
					if (dateStart != "none")
					{
						DateTime parsedStartDate = DateTime.ParseExact(dateStart, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
						startDate = new DateTime?(parsedStartDate);
					}
					if (dateEnd != "none")
					{
						DateTime parsedEndDate = DateTime.ParseExact(dateEnd, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
						endDate = new DateTime?(parsedEndDate);
					}
					// "none" becomes an empty string, the form passed to GetBookings when a filter
					// is unused.
					if (itemFilter == "none")
					{
						itemFilter = "";
					}
					if (statusFilter == "none")
					{
						statusFilter = "";
					}
					BookingTable BookingTable = new BookingTable(zalvoviaDataSet);
					bookings = BookingTable.GetBookings(startDate, endDate, itemFilter, statusFilter);
					// Balances are fetched only for a successful, non-empty list when the caller
					// asks for them. Each booking gets its own lookup, so ten bookings for one
					// client still query that customer ten times.
					if (bookings.Response.RequestSuccessful && loadCustBalance && bookings.BookingList != null && bookings.BookingList.Count > 0)
					{
						foreach (Booking booking in bookings.BookingList)
						{
							booking.CustCurrentBalance = this.GetCustomerBalance(zalvoviaDataSet, booking.ClientCode);
						}
					}
				}
				else
				{
					bookings.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
				}
			}
			else
			{
				bookings.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
			}
			return bookings;
		}

		[HttpGet]
		[Route("{dataSetCode}/{bookingNumber:int}/{loadCustBalance:bool}")]
		public Booking Get(string dataSetCode, int bookingNumber, bool loadCustBalance)
		{
			ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
			Booking booking = new Booking();
			if (zalvoviaDataSet != null)
			{
				if (zalvoviaDataSet.UsesZalvovia)
				{
					BookingTable BookingTable = new BookingTable(zalvoviaDataSet);
					booking = BookingTable.GetBookingByNumber(bookingNumber);
					// The balance is loaded only when the booking was found and loadCustBalance is
					// true.
					if (booking.Response.RequestSuccessful & loadCustBalance)
					{
						booking.CustCurrentBalance = this.GetCustomerBalance(zalvoviaDataSet, booking.ClientCode);
					}
				}
				else
				{
					booking.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
				}
			}
			else
			{
				booking.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
			}
			return booking;
		}
	}
}
