/*
 * Checks two routes through the shared fixture's Client, which sends no Authorization header:
 * api/test answers 200 with RequestSuccessful true, and an unknown route gives 404.
 */
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ObroFen.Tests
{
    [Collection("service")]
    public class StartTests
    {
        private readonly ServiceFixture _service;

        public StartTests(ServiceFixture service)
        {
            _service = service;
        }

        [Fact]
        public void TestRouteAnswersWithoutToken()
        {
            HttpResponseMessage response = _service.Client.GetAsync("api/test").Result;

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // The field is cast straight to bool, so if it is missing the test fails by throwing
            // rather than by the assertion.
            Assert.True((bool)JObject.Parse(response.Content.ReadAsStringAsync().Result)["RequestSuccessful"]);
        }

        [Fact]
        public void UnknownRouteIsNotFound()
        {
            Assert.Equal(HttpStatusCode.NotFound, _service.Client.GetAsync("api/nosuchroute").Result.StatusCode);
        }
    }
}
