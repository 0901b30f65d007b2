/*
 * Returns a data set's property branches under a gender filter. A data set whose UsesZalvovia flag
 * is off gets the helper's software error in Response, and an unknown code gets the
 * data-set-not-found error.
 */
using ObroFen.Classes;
using ObroFenSettings.Classes;
using ObveTia.Classes;
using SeldeMex.Property;


using System.Net.Http;
using System.Web.Http;




namespace ObroFen.ControllersProperty
{
	[RoutePrefix("api/branches")]
	[Authorize]
	public class BranchController : ApiController
	{
		[HttpGet]
		[Route("{dataSetCode}/{genderAllowed:int}")]
		public ZalvoviaPropertyBranches Get(string dataSetCode, int genderAllowed)
		{
			ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
			ZalvoviaPropertyBranches zalvoviaPropertyBranch = new ZalvoviaPropertyBranches();
			if (zalvoviaDataSet != null)
			{
				if (zalvoviaDataSet.UsesZalvovia)
				{
					BranchTable BranchTable = new BranchTable(zalvoviaDataSet);
					// The route integer is cast straight to EnumGenderAllowedFilter, so a value
					// outside the enum's members still reaches GetAllBranches.
					zalvoviaPropertyBranch = BranchTable.GetAllBranches((EnumGenderAllowedFilter)genderAllowed);
				}
				else
				{
					zalvoviaPropertyBranch.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
				}
			}
			else
			{
				zalvoviaPropertyBranch.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
			}
			return zalvoviaPropertyBranch;
		}
	}
}
