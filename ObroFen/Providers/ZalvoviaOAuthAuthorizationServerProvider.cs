/*
 * Checks credentials for the OWIN OAuth token endpoint in two stages: first the calling client's
 * id and secret, then the username and password of the resource owner grant. For that grant a
 * token is issued only when both stages call Validated. Otherwise the methods return without
 * validating and the middleware rejects the request.
 */
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.Owin.Security.OAuth;
using ObroFenSettings.Classes;

namespace ObroFen.Providers
{
    /// <summary>
    /// Represents a class used for OAuth authorization within this Web API.
    /// </summary>
    public class ZalvoviaOAuthAuthorizationServerProvider : OAuthAuthorizationServerProvider
    {
        public override Task ValidateClientAuthentication(OAuthValidateClientAuthenticationContext context)
        {
            string clientId;
            string clientSecret;

            // Reads client_id and client_secret from the form body; a missing or empty value
            // leaves the context unvalidated without querying ZalvoviaClientTable.
            context.TryGetFormCredentials(out clientId, out clientSecret);

            if ((clientId != null) && (clientSecret != null) && (clientId.Length > 0) && (clientSecret.Length > 0))
            {
                ZalvoviaClientTable clientTable = new ZalvoviaClientTable();

                if (clientTable.ValidateClient(clientId, clientSecret))
                    context.Validated();
            }

            return Task.FromResult<object>(null);
        }

        public override Task GrantResourceOwnerCredentials(OAuthGrantResourceOwnerCredentialsContext context)
		{
			string inputUsername = context.UserName;
			string inputPassword = context.Password;

			if ((inputUsername != null) && (inputPassword != null) && (inputUsername.Length > 0) && (inputPassword.Length > 0))
			{
				ZalvoviaAPIUsersTable usersTable = new ZalvoviaAPIUsersTable();
				ParametersTable parametersTable = new ParametersTable();
				SettingsDBManager dbManager = new SettingsDBManager();

				// The password is checked against a setting held by ParametersTable rather than
				// per user, and the username is then used as a device ID to find the API user.
				if (parametersTable.ValidateAuthPassword(dbManager, inputPassword))
				{
					ZalvoviaAPIUser zalvoviaAPIUser = usersTable.GetZalvoviaAPIUserByDeviceID(dbManager, inputUsername);

					if (zalvoviaAPIUser != null)
					{
						ClaimsIdentity identity = new ClaimsIdentity(context.Options.AuthenticationType);
						identity.AddClaim(new Claim("user_id", zalvoviaAPIUser.UserID.ToString()));
						identity.AddClaim(new Claim(ClaimTypes.Name, zalvoviaAPIUser.Name));
						identity.AddClaim(new Claim(ClaimTypes.Surname, zalvoviaAPIUser.Surname));
						identity.AddClaim(new Claim("client_type", "mobile_app"));
						// The identity carries the user's id and names, a fixed client type and
						// the local issue time as text.
						identity.AddClaim(new Claim("issue_timestamp", System.DateTime.Now.ToString()));

						context.Validated(identity);
					}
				}
			}

			// Both methods do their work synchronously and return an already completed task.
			return Task.FromResult<object>(null);
		}
    }
}
