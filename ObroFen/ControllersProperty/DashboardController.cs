/*
 * Builds a dashboard for a data set over a date range. The range is given in the route as two
 * yyyyMMdd strings, parsed with the invariant culture. A malformed date throws FormatException out
 * of the action rather than producing an error Response. The DashboardHelper's connection is
 * closed explicitly once GetDashboard returns, and unknown or non-Zalvovia data sets get the
 * helper's error responses instead.
 */
using ObroFen.Classes;
using ObroFenSettings.Classes;
using ObveTia.Classes;
using SeldeMex.Property;


using System;
using System.Net.Http;
using System.Web.Http;





namespace ObroFen.ControllersProperty
{
	[RoutePrefix("api/dashboard")]
	[Authorize]
	public class DashboardController : ApiController
	{
		[HttpGet]
		[Route("{dataSetCode}/{dateStart}/{dateEnd}/")]
		public Dashboard Get(string dataSetCode, string dateStart, string dateEnd)
		{
			ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
			Dashboard dashboard = new Dashboard();
			if (zalvoviaDataSet != null)
			{
				if (zalvoviaDataSet.UsesZalvovia)
				{
					DateTime startDate = DateTime.ParseExact(dateStart, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
					DateTime endDate = DateTime.ParseExact(dateEnd, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
					DashboardHelper DashboardHelper = new DashboardHelper(zalvoviaDataSet);
					dashboard = DashboardHelper.GetDashboard(startDate, endDate);
					DashboardHelper.CloseConnection();
				}
				else
				{
					dashboard.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
				}
			}
			else
			{
				dashboard.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
			}
			return dashboard;
		}
	}
}
