/*
 * Runs ZOnDemandScriptService.QueryScriptsOnDemand with the fixture's user name and keys rather
 * than its token, so each query signs in on its own. The filters are passed as a string
 * dictionary, and the result is a dictionary holding a success flag, an error message and the
 * patient and script collections. Both tests read those collections through one casting helper and
 * compare the sorted numbers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZService.Manager;
using ZService.Model;

namespace Backend.Tests.Z
{
    public class ZOnDemandTests : IClassFixture<ZApiFixture>
    {
        private readonly ZApiFixture z;

        public ZOnDemandTests(ZApiFixture z)
        {
            this.z = z;
        }

        private Dictionary<string, object> Query(Dictionary<string, string> filters)
        {
            return ZOnDemandScriptService.QueryScriptsOnDemand(z.Url, ZApiFixture.UserName, ZApiFixture.VendorKey, ZApiFixture.StoreKey, filters);
        }

        private static List<T> Items<T>(Dictionary<string, object> result, string key)
        {
            // The result values are untyped objects, so they are cast through the non-generic
            // IEnumerable whatever concrete collection they are.
            return ((IEnumerable)result[key]).Cast<T>().ToList();
        }

        [Fact]
        public void ByFacility_GivesTheResidentsAndTheirScriptsInTheWindow()
        {
            var result = Query(new Dictionary<string, string>
            {
                { "facilityCode", "ROSE" },
                { "lastMaxDays", ZApiFixture.DaysSince(new DateTime(2025, 6, 1)).ToString() }
            });

            // The error text becomes the failure message if success is false.
            Assert.True((bool)result["success"], (string)result["error"]);
            // Filtering by the ROSE home with a window reaching 1 June 2025 returns its three
            // residents and only the three scripts 5001–5003.
            Assert.Equal(new[] { 1001, 1002, 1003 }, Items<ZPatient>(result, "patients").Select(p => p.ClientNo).OrderBy(n => n));
            Assert.Equal(new[] { "5001", "5002", "5003" }, Items<ZScript>(result, "scripts").Select(s => s.ScriptNo).OrderBy(n => n));
        }

        [Fact]
        public void ByScriptNumbers_GivesThoseScriptsAndTheirPatients()
        {
            // Script numbers go in as one comma-separated string, and the space after the comma is
            // accepted.
            var result = Query(new Dictionary<string, string> { { "scriptNumber", "5002, 5005" } });

            Assert.True((bool)result["success"], (string)result["error"]);
            Assert.Equal(new[] { "5002", "5005" }, Items<ZScript>(result, "scripts").Select(s => s.ScriptNo).OrderBy(n => n));
            // The patients returned are the owners of those scripts, 1001 and 1004, the same
            // pairing that GetScriptsByScriptNumbers gives.
            Assert.Equal(new[] { 1001, 1004 }, Items<ZPatient>(result, "patients").Select(p => p.ClientNo).OrderBy(n => n));
        }
    }
}
