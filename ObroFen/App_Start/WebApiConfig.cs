using System.Web.Http;

namespace ObroFen
{
    /// <summary>
    /// Registers the Web API routes: the controllers' attribute routes, and the conventional route
    /// for a controller such as TestController whose action has no [Route].
    /// </summary>
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            config.MapHttpAttributeRoutes();

            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );
        }
    }
}
