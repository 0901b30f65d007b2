/*
 * Exercises the token endpoint and bearer checks through the shared fixture. A valid device gets a
 * 20-minute bearer token that opens an authorized route, a wrong client secret, password or device
 * each gets 400 with an OAuth error code, and a missing, unknown or aged token gets 401. The aged
 * case reaches into Microsoft.Owin.Security.OAuth.TokenStore by reflection, so it depends on that
 * store's private field name and entry type.
 */
using System;
using System.Collections;
using System.Net;
using System.Reflection;
using System.Security.Claims;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ObroFen.Tests
{
    /// <summary>
    /// The token endpoint (ZalvoviaOAuthAuthorizationServerProvider over the settings database) and bearer
    /// authentication of the [Authorize] routes.
    /// </summary>
    [Collection("service")]
    public class TokenTests
    {
        private readonly ServiceFixture _service;

        public TokenTests(ServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// Reads the OAuth error code field from the JSON error body.
        /// </summary>
        private static string Error(HttpResponseMessage response) =>
            (string)JObject.Parse(response.Content.ReadAsStringAsync().Result)["error"];

        [Fact]
        public void DeviceGetsBearerTokenThatOpensAuthorizedRoute()
        {
            HttpResponseMessage response = _service.RequestToken();
            JObject token = JObject.Parse(response.Content.ReadAsStringAsync().Result);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("bearer", (string)token["token_type"]);
            // 1200 seconds is 20 minutes, the lifetime that the expired-token test goes past.
            Assert.Equal(1200, (int)token["expires_in"]);
            Assert.Equal(HttpStatusCode.OK, _service.Send(HttpMethod.Get, "api/novteldatasets/2/" + ServiceFixture.DeviceId,
                token: (string)token["access_token"]).StatusCode);
        }

        [Fact]
        public void RefusalsOfTheTokenEndpoint()
        {
            // A bad client secret gives invalid_client, while a bad password and an unknown device
            // both give the same invalid_grant, so the answer does not say which of the two
            // failed.
            HttpResponseMessage wrongSecret = _service.RequestToken(clientSecret: "wrong");
            Assert.Equal(HttpStatusCode.BadRequest, wrongSecret.StatusCode);
            Assert.Equal("invalid_client", Error(wrongSecret));

            HttpResponseMessage wrongPassword = _service.RequestToken(password: "wrong");
            Assert.Equal(HttpStatusCode.BadRequest, wrongPassword.StatusCode);
            Assert.Equal("invalid_grant", Error(wrongPassword));

            HttpResponseMessage unknownDevice = _service.RequestToken(deviceId: "unknown-device");
            Assert.Equal(HttpStatusCode.BadRequest, unknownDevice.StatusCode);
            Assert.Equal("invalid_grant", Error(unknownDevice));

            // AllowInsecureHttp is false: plain http is not served at the token path.
            Assert.NotEqual(HttpStatusCode.OK, _service.RequestToken(scheme: "http").StatusCode);
        }

        [Fact]
        public void AuthorizedRouteRefusesMissingMadeUpOrExpiredToken()
        {
            Assert.Equal(HttpStatusCode.Unauthorized, _service.Client.GetAsync("api/novteldatasets/2/" + ServiceFixture.DeviceId).Result.StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, _service.Send(HttpMethod.Get, "api/novteldatasets/2/" + ServiceFixture.DeviceId,
                token: "made-up-token").StatusCode);

            // A token past its expiry: the host's token store is moved 21 minutes on for this token alone.
            string token = (string)JObject.Parse(_service.RequestToken().Content.ReadAsStringAsync().Result)["access_token"];
            // The store is a private static dictionary keyed by access token string that holds an
            // identity and a DateTime per token, and its assembly is found through PathString.
            var tokens = (IDictionary)typeof(Microsoft.Owin.PathString).Assembly.GetType("Microsoft.Owin.Security.OAuth.TokenStore")
                .GetField("tokens", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            var entry = (Tuple<ClaimsIdentity, DateTime>)tokens[token];
            // Only this token's entry is replaced, with its identity kept and its DateTime set 21
            // minutes earlier, so the fixture's cached Token is left untouched.
            tokens[token] = Tuple.Create(entry.Item1, entry.Item2.AddMinutes(-21));
            Assert.Equal(HttpStatusCode.Unauthorized, _service.Send(HttpMethod.Get, "api/novteldatasets/2/" + ServiceFixture.DeviceId,
                token: token).StatusCode);
        }
    }
}
