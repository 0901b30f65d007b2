/*
 * Checks the endpoint that lists a device's datasets for one client kind, using the ServiceFixture
 * shared by the "service" collection. A device with linked datasets gets them in code order with
 * their interface type, and an unknown device gets a failure message.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ObroFen.Tests
{
    [Collection("service")]
    public class DataSetTests
    {
        private readonly ServiceFixture _service;

        public DataSetTests(ServiceFixture service)
        {
            _service = service;
        }

        [Fact]
        public void DeviceListsItsDataSetsOfOneClientKind()
        {
            // The third CreateDataSet argument is what the listing reports as InterfaceType (2 and
            // 1 below). Each dataset is linked to every user row of the fixture's device.
            foreach (int id in new[] { _service.CreateDataSet("DSLIST1", 0, 2, false), _service.CreateDataSet("DSLIST2", 0, 1, false) })
            {
                _service.Sql("ObroFenSettings", "INSERT INTO ZalvoviaAPIUserDataSets (UserID, ZalvoviaDataSetID) " +
                    "SELECT UserID, @p0 FROM ZalvoviaAPIUsers WHERE DeviceID = @p1", id, ServiceFixture.DeviceId);
            }
            // It has the same client id 0 but no user link, so it must stay out of the list.
            _service.Sql("ObroFenSettings", "INSERT INTO ZalvoviaDataSets (DataSetCode, ZalvoviaClientID) VALUES ('NOTMINE', 0)");

            JToken answer = _service.Get("api/novteldatasets/0/" + ServiceFixture.DeviceId);

            Assert.True((bool)answer["Response"]["RequestSuccessful"]);
            Assert.Equal(new[] { "DSLIST1", "DSLIST2" }, answer["DataSetList"].Select(d => (string)d["DataSetCode"]));
            Assert.Equal(new[] { 2, 1 }, answer["DataSetList"].Select(d => (int)d["InterfaceType"]));
        }

        [Fact]
        public void NoDataSetsFoundForAnotherDevice()
        {
            JToken answer = _service.Get("api/novteldatasets/0/another-device");

            Assert.False((bool)answer["Response"]["RequestSuccessful"]);
            Assert.Equal("No datasets found.", (string)answer["Response"]["ResponseError"]);
        }
    }
}
