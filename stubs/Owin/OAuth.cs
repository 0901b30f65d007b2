// Stands in for Microsoft.Owin.Security.OAuth (Katana): the OAuth 2.0 authorization server's token endpoint
// (resource owner password grant only) and bearer token authentication. Tokens are random strings kept, with their
// identity and expiry, in a process-wide store (Katana encrypts the ticket into the token instead).
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Controllers;
using Newtonsoft.Json.Linq;

namespace Microsoft.Owin.Security.OAuth
{
    public class OAuthAuthorizationServerOptions
    {
        public bool AllowInsecureHttp { get; set; }
        public PathString TokenEndpointPath { get; set; }
        public TimeSpan AccessTokenExpireTimeSpan { get; set; } = TimeSpan.FromMinutes(20);
        public OAuthAuthorizationServerProvider Provider { get; set; } = new OAuthAuthorizationServerProvider();
        public string AuthenticationType { get; set; } = "Bearer";
    }

    public class OAuthBearerAuthenticationOptions
    {
        public string AuthenticationType { get; set; } = "Bearer";
    }

    /// <summary>
    /// Katana's provider also has On... delegate properties and more hooks, such as
    /// ValidateTokenRequest, GrantClientCredentials, GrantRefreshToken and TokenEndpoint. This one
    /// has only these two methods, and the token endpoint here calls only them.
    /// </summary>
    public class OAuthAuthorizationServerProvider
    {
        public virtual Task ValidateClientAuthentication(OAuthValidateClientAuthenticationContext context) => Task.FromResult<object>(null);
        public virtual Task GrantResourceOwnerCredentials(OAuthGrantResourceOwnerCredentialsContext context) => Task.FromResult<object>(null);
    }

    public abstract class BaseValidatingContext<TOptions>
    {
        protected BaseValidatingContext(HttpRequestMessage request, TOptions options) { Request = request; Options = options; }
        public HttpRequestMessage Request { get; }
        public TOptions Options { get; }
        public bool IsValidated { get; private set; }
        public bool HasError => Error != null;
        public string Error { get; private set; }
        public string ErrorDescription { get; private set; }
        public virtual bool Validated() { IsValidated = true; Error = null; return true; }
        public void Rejected() { IsValidated = false; }
        public void SetError(string error, string errorDescription = null) { Error = error; ErrorDescription = errorDescription; Rejected(); }
    }

    public class OAuthValidateClientAuthenticationContext : BaseValidatingContext<OAuthAuthorizationServerOptions>
    {
        public OAuthValidateClientAuthenticationContext(HttpRequestMessage request, OAuthAuthorizationServerOptions options, NameValueCollection parameters)
            : base(request, options) { Parameters = parameters; }

        public NameValueCollection Parameters { get; }
        public string ClientId { get; private set; }

        /// <summary>
        /// Katana's context also offers TryGetBasicCredentials, which reads an HTTP Basic
        /// Authorization header. This one has only the form variant, so a client id is read only
        /// from the posted form.
        /// </summary>
        public bool TryGetFormCredentials(out string clientId, out string clientSecret)
        {
            clientId = Parameters.Get("client_id");
            clientSecret = string.IsNullOrEmpty(clientId) ? null : Parameters.Get("client_secret");
            if (string.IsNullOrEmpty(clientId)) clientId = null;
            ClientId = clientId;
            return clientId != null;
        }

        public bool Validated(string clientId) { ClientId = clientId; return Validated(); }
    }

    public class OAuthGrantResourceOwnerCredentialsContext : BaseValidatingContext<OAuthAuthorizationServerOptions>
    {
        public OAuthGrantResourceOwnerCredentialsContext(HttpRequestMessage request, OAuthAuthorizationServerOptions options,
            string clientId, string userName, string password) : base(request, options)
        { ClientId = clientId; UserName = userName; Password = password; }

        public string ClientId { get; }
        public string UserName { get; }
        public string Password { get; }
        public ClaimsIdentity Identity { get; private set; }

        public bool Validated(ClaimsIdentity identity)
        {
            Identity = identity ?? throw new ArgumentNullException(nameof(identity));
            return Validated();
        }
    }

    /// <summary>Issued access tokens (process-wide): token → identity and expiry (UTC).</summary>
    static class TokenStore
    {
        static readonly ConcurrentDictionary<string, Tuple<ClaimsIdentity, DateTime>> tokens = new();

        public static string Issue(ClaimsIdentity identity, TimeSpan lifetime)
        {
            var now = DateTime.UtcNow;
            foreach (var old in tokens.Where(t => t.Value.Item2 <= now).ToList()) tokens.TryRemove(old.Key, out _);
            var bytes = new byte[32];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(bytes);
            var token = Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            tokens[token] = Tuple.Create(identity, now + lifetime);
            return token;
        }

        public static ClaimsIdentity Find(string token)
        {
            if (string.IsNullOrEmpty(token) || !tokens.TryGetValue(token, out var entry)) return null;
            if (entry.Item2 > DateTime.UtcNow) return entry.Item1;
            tokens.TryRemove(token, out _);
            return null;
        }
    }

    /// <summary>The token endpoint: POST TokenEndpointPath, form grant_type=password, username, password, client_id, client_secret.</summary>
    sealed class OAuthAuthorizationServerHandler : DelegatingHandler
    {
        readonly OAuthAuthorizationServerOptions options;
        public OAuthAuthorizationServerHandler(OAuthAuthorizationServerOptions options) { this.options = options; }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var uri = request.RequestUri;
            // As Katana: not the token path, or plain http while AllowInsecureHttp is false → not served here, passed on.
            if (!options.TokenEndpointPath.Matches(uri.AbsolutePath) || (!options.AllowInsecureHttp && uri.Scheme == Uri.UriSchemeHttp))
                return await base.SendAsync(request, cancellationToken);

            string body = request.Content == null ? "" : await request.Content.ReadAsStringAsync();
            var form = new FormDataCollection(body).ReadAsNameValueCollection();

            var client = new OAuthValidateClientAuthenticationContext(request, options, form);
            await options.Provider.ValidateClientAuthentication(client);
            if (!client.IsValidated) return Error(client.Error ?? "invalid_client", client.ErrorDescription);

            if (form.Get("grant_type") != "password") return Error("unsupported_grant_type", null);
            var grant = new OAuthGrantResourceOwnerCredentialsContext(request, options, client.ClientId, form.Get("username"), form.Get("password"));
            await options.Provider.GrantResourceOwnerCredentials(grant);
            if (!grant.IsValidated || grant.Identity == null) return Error(grant.Error ?? "invalid_grant", grant.ErrorDescription);

            string token = TokenStore.Issue(grant.Identity, options.AccessTokenExpireTimeSpan);
            return Json(HttpStatusCode.OK, new JObject
            {
                ["access_token"] = token,
                ["token_type"] = "bearer",
                ["expires_in"] = (long)options.AccessTokenExpireTimeSpan.TotalSeconds
            });
        }

        static HttpResponseMessage Error(string error, string description)
        {
            var json = new JObject { ["error"] = error };
            if (description != null) json["error_description"] = description;
            return Json(HttpStatusCode.BadRequest, json);
        }

        static HttpResponseMessage Json(HttpStatusCode status, JObject json)
        {
            var response = new HttpResponseMessage(status) { Content = new StringContent(json.ToString(Newtonsoft.Json.Formatting.None), Encoding.UTF8, "application/json") };
            response.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true };
            response.Headers.Pragma.ParseAdd("no-cache");
            response.Content.Headers.TryAddWithoutValidation("Expires", "-1");
            return response;
        }
    }

    /// <summary>Bearer authentication: a known, unexpired token's identity becomes the Web API request context's principal.</summary>
    sealed class OAuthBearerAuthenticationHandler : DelegatingHandler
    {
        readonly OAuthBearerAuthenticationOptions options;
        public OAuthBearerAuthenticationHandler(OAuthBearerAuthenticationOptions options) { this.options = options; }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var authorization = request.Headers.Authorization;
            if (authorization != null && string.Equals(authorization.Scheme, "Bearer", StringComparison.OrdinalIgnoreCase))
            {
                var identity = TokenStore.Find(authorization.Parameter?.Trim());
                if (identity != null)
                {
                    var context = request.GetRequestContext();
                    if (context == null) request.SetRequestContext(context = new HttpRequestContext { VirtualPathRoot = "/" });
                    context.Principal = new ClaimsPrincipal(identity.Clone());
                }
            }
            var response = await base.SendAsync(request, cancellationToken);
            // Katana's active bearer middleware challenges on 401.
            if (response.StatusCode == HttpStatusCode.Unauthorized && !response.Headers.WwwAuthenticate.Any())
                response.Headers.WwwAuthenticate.Add(new AuthenticationHeaderValue(options.AuthenticationType));
            return response;
        }
    }
}
