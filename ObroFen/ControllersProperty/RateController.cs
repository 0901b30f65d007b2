/*
 * Exposes the property rates of a Zalvovia data set, as a full list or as one rate looked up by
 * its code. Each request resolves the data set and checks that it uses Zalvovia. It then loads the
 * data set's parameters through GetZalvoviaParameters and hands them to a new RateTable, which
 * does the actual read.
 */
namespace ObroFen.ControllersProperty {
    using ObroFen.Classes;
    using System.Net.Http;
    using System.Web.Http;

    using SeldeMex.Property;
    using ObveTia.Classes;
    using ObroFenSettings.Classes;

    [RoutePrefix("api/rates")]
    [Authorize]
    public class RateController : ApiController {

        /// <summary>
        /// Reads the parameters fresh on every call, and this controller keeps no copy between
        /// requests, so a parameter change shows up on the next rate request.
        /// </summary>
        private ZalvoviaParameters GetZalvoviaParameters(ZalvoviaDataSet zalvoviaDataSet) {
            ParameterTableProperty parameterTable = new ParameterTableProperty(zalvoviaDataSet);

            return parameterTable.GetZalvoviaParameters();
        }

        [HttpGet]
        [Route("{dataSetCode}")]
        public Rates Get(string dataSetCode) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            Rates result = new Rates();

            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.UsesZalvovia) {
                    // Parameters must be loaded before the RateTable is built, because its
                    // constructor takes them.
                    ZalvoviaParameters zalvoviaParameters = GetZalvoviaParameters(zalvoviaDataSet);
                    RateTable rateTable = new RateTable(zalvoviaDataSet, zalvoviaParameters);
                    result = rateTable.GetAllRates();
                } else {
                    result.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            } else {
                result.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return result;
        }

        [HttpGet]
        [Route("{dataSetCode}/{code}")]
        public Rate Get(string dataSetCode, string code) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            Rate result = new Rate();

            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.UsesZalvovia) {
                    ZalvoviaParameters zalvoviaParameters = GetZalvoviaParameters(zalvoviaDataSet);
                    RateTable rateTable = new RateTable(zalvoviaDataSet, zalvoviaParameters);
                    // The code comes straight from the route segment and is passed on unchanged.
                    result = rateTable.GetRateByCode(code);
                } else {
                    result.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            } else {
                result.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return result;
        }
    }
}
