/*
 * Serves tax rates for a data set over HTTP GET, either the full list or one rate by number. Each
 * action resolves the data set code through ControllerHelper, then picks a table reader by the
 * data set's ThirdPartyInterface. The Pastel case reads from PastelPath directly. The Evolution
 * case must first load a PastelEvoSetting and builds its reader only when that load succeeded.
 * Failures are reported inside the returned model's Response rather than as HTTP error codes.
 */
using ObroFen.Classes;
using ObroFenSettings.Classes;
using ObveTia.Classes;
using EvolutionDBContext.Classes;
using PastelDBContext.Classes;


using System.Net.Http;
using System.Web.Http;





namespace ObroFen.ControllersInvoicing
{
	[RoutePrefix("api/taxrates")]
	[Authorize]
	public class TaxRateController : ApiController
	{
		[HttpGet]
		[Route("{dataSetCode}")]
		public TaxRateModels Get(string dataSetCode)
		{
			ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
			TaxRateModels taxRateModels = new TaxRateModels();
			if (zalvoviaDataSet != null)
			{
				// The stored interface value is cast to the enum; a value matching neither case
				// skips the switch, and the empty model created above is returned unchanged.
				switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
				{
					case EnumThirdPartyInterface.Pastel:
						{
							PastelTaxRateTable PastelTaxRateTable = new PastelTaxRateTable(zalvoviaDataSet.PastelPath, false);
							taxRateModels = PastelTaxRateTable.GetAllTaxRates();
							break;
						}
					case EnumThirdPartyInterface.Evolution:
						{
							PastelEvoSetting pastelevoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);
							// The settings carry their own Response, so a failed lookup becomes
							// the helper's Evolution-settings error instead of a reader built
							// without valid settings.
							if (pastelevoSetting.Response.RequestSuccessful)
							{
								EvolutionTaxRateTable EvolutionTaxRateTable = new EvolutionTaxRateTable(pastelevoSetting, false);
								taxRateModels = EvolutionTaxRateTable.GetAllTaxRates();
							}
							else
							{
								taxRateModels.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
							}
							break;
						}
				}
			}
			else
			{
				taxRateModels.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
			}
			return taxRateModels;
		}

		[HttpGet]
		[Route("{dataSetCode}/{taxRateNumber:int}")]
		public TaxRateModel Get(string dataSetCode, int taxRateNumber)
		{
			ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
			TaxRateModel taxRateModel = new TaxRateModel();
			if (zalvoviaDataSet != null)
			{
				switch ((EnumThirdPartyInterface)zalvoviaDataSet.ThirdPartyInterface)
				{
					case EnumThirdPartyInterface.Pastel:
						{
							PastelTaxRateTable PastelTaxRateTable = new PastelTaxRateTable(zalvoviaDataSet.PastelPath, false);
							taxRateModel = PastelTaxRateTable.GetTaxRateByNumber(taxRateNumber);
							break;
						}
					case EnumThirdPartyInterface.Evolution:
						{
							PastelEvoSetting pastelevoSetting = ControllerHelper.GetPastelEvoSetting(zalvoviaDataSet);
							if (pastelevoSetting.Response.RequestSuccessful)
							{
								EvolutionTaxRateTable EvolutionTaxRateTable = new EvolutionTaxRateTable(pastelevoSetting, false);
								// The route's taxRateNumber is passed as an ID here, whereas the
								// Pastel branch looks it up as a number.
								taxRateModel = EvolutionTaxRateTable.GetTaxRateByID(taxRateNumber);
							}
							else
							{
								taxRateModel.Response = ControllerHelper.GetPastelEvoSettingErrorResponse(zalvoviaDataSet);
							}
							break;
						}
				}
			}
			else
			{
				taxRateModel.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
			}
			return taxRateModel;
		}
	}
}
