using SeldeMex.Property;
using ObveTia.Classes;
using System.Web.Http;

namespace ObroFen.ControllersGeneral
{
    /// <summary>
    /// Routes for Test.  Used for checking connections.
    /// </summary>
    [RoutePrefix("api/test")]
    public class TestController : ApiController
    {
        /// <summary>
        ///  Route to just return if a succesful response or not.
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ResponseStatus Get()
        {
            // No Authorize attribute is applied, so this answers without a token and touches no
            // database.
            return new ResponseStatus() { RequestSuccessful = true };
        }
    }
}
