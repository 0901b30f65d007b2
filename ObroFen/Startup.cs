using System;
using Microsoft.Owin;
using Microsoft.Owin.Security.OAuth;
using Owin;
using System.Web.Http;
using ObroFen.Providers;

namespace ObroFen
{
    /// <summary>
    /// Represents the configuration class for applications that use OWIN.
    /// </summary>
    public class Startup
    {
        /// <summary>
        /// Represents the access token validity period in minutes.
        /// </summary>
        private const int AUTH_TOKEN_VALIDITY_PERIOD_MINUTES = 20;

        /// <summary>
        /// Provides configuration for an application.
        /// </summary>
        /// <param name="app">
        /// An interface defining a class that provides the mechanisms to compose an HTTP application pipeline.
        /// </param>
        public void Configuration(IAppBuilder app)
        {
            // With AllowInsecureHttp false, the token endpoint refuses plain HTTP. Issued tokens
            // expire after 20 minutes.
            OAuthAuthorizationServerOptions OAuthServerOptions = new OAuthAuthorizationServerOptions()
            {
                AllowInsecureHttp = false,
                TokenEndpointPath = new PathString("/token/"),
                AccessTokenExpireTimeSpan = TimeSpan.FromMinutes(AUTH_TOKEN_VALIDITY_PERIOD_MINUTES),
                Provider = new ZalvoviaOAuthAuthorizationServerProvider()
            };

            // Both OAuth middlewares are registered before Web API, so [Authorize] sees the bearer
            // identity. Default bearer options unprotect tokens this server issued.
            app.UseOAuthAuthorizationServer(OAuthServerOptions);
            app.UseOAuthBearerAuthentication(new OAuthBearerAuthenticationOptions());

            GlobalConfiguration.Configure(WebApiConfig.Register);
        }
    }
}
