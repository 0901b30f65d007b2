/*
 * Serves read-only lookups of Zalvovia users for a data set, either the whole list or one user by
 * ID. Both actions resolve the data set code through ControllerHelper, require the data set to use
 * Zalvovia, and then pick a user table by the data set's client ID. Only the Relations client has
 * a table here. That table is opened, read once and closed before the result is returned, so each
 * request uses its own connection.
 */
namespace ObroFen.ControllersGeneral {
    using ObroFen.Classes;
    using System.Net.Http;
    using System.Web.Http;
    using SeldeMex.General;
    using SeldeMex.Relations;
    using ObveTia.Classes;
    using ObroFenSettings.Classes;

    [RoutePrefix("api/novtelusers")]
    [Authorize]
    public class ZalvoviaUserController : ApiController {

        /// <summary>
        /// Returns all zalvovia users for the client specified.
        /// </summary>
        /// <returns>Returns a Zalvovia Users.</returns>
        [HttpGet]
        [Route("{dataSetCode}/")]
        public ZalvoviaUserModels Get(string dataSetCode) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ZalvoviaUserModels result = new ZalvoviaUserModels();

            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.UsesZalvovia) {
                    // Any client ID other than Relations matches no case, so the empty model built
                    // above is returned with whatever Response its constructor gives it, not an
                    // error.
                    switch (zalvoviaDataSet.ZalvoviaClientID) {
                        case EnumZalvoviaClient.Relations:
                            ZalvoviaUserTableRelations zalvoviaUserTable = new ZalvoviaUserTableRelations(zalvoviaDataSet);
                            result = zalvoviaUserTable.GetAllZalvoviaUsers();
                            // Closed right after the single read, because the table is not used
                            // again in this request.
                            zalvoviaUserTable.CloseConnection();
                            break;
                    }
                } else {
                    result.Response = ControllerHelper.GetZalvoviaSoftwareErrorResponse();
                }
            } else {
                result.Response = ControllerHelper.GetDataSetNotFoundErrorResponse();
            }

            return result;
        }

        /// <summary>
        /// Returns the Zalvovia User with the ID provided.
        /// </summary>
        /// <param name="id">The Zalvovia User ID for the specified client.</param>
        /// <returns>Returns a Zalvovia User matching the ID provided.</returns>
        [HttpGet]
        [Route("{dataSetCode}/{id:int}")]
        public ZalvoviaUserModel Get(string dataSetCode, int id) {
            ZalvoviaDataSet zalvoviaDataSet = ControllerHelper.GetZalvoviaDataSet(dataSetCode);
            ZalvoviaUserModel result = new ZalvoviaUserModel();

            if (zalvoviaDataSet != null) {
                if (zalvoviaDataSet.UsesZalvovia) {
                    // Uses the same client dispatch as the list action, so a client without a case
                    // gets the empty model back.
                    switch (zalvoviaDataSet.ZalvoviaClientID) {
                        case EnumZalvoviaClient.Relations:
                            ZalvoviaUserTableRelations zalvoviaUserTable = new ZalvoviaUserTableRelations(zalvoviaDataSet);
                            result = zalvoviaUserTable.GetZalvoviaUserByID(id);
                            zalvoviaUserTable.CloseConnection();
                            break;
                    }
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
