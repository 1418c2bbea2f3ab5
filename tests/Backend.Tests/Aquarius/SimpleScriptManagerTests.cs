using System;
using System.Data;
using System.IO;
using System.Linq;
using AquariusService.Manager;
using AquariusService.Models;
using AquariusService.StandIn;
using Common;
using Xunit;

namespace Backend.Tests.Aquarius
{
    /// <summary>
    /// Starts the Aquarius web service stand-in over aquarius_data.json and points AquariusHelper at it.
    /// </summary>
    public class AquariusServiceFixture : IDisposable
    {
        private readonly AquariusServiceStandIn service;

        public AquariusServiceFixture()
        {
            service = new AquariusServiceStandIn(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Aquarius", "aquarius_data.json"), 0);
            AquariusHelper.ServiceURL = service.Url + "/";
            AquariusHelper.BranchId = "7";
        }

        public void Dispose()
        {
            service.Dispose();
        }
    }

    public class SimpleScriptManagerTests : IClassFixture<AquariusServiceFixture>
    {
        public SimpleScriptManagerTests(AquariusServiceFixture fixture)
        {
        }

        private static string[] Numbers(DataTable tb)
        {
            return tb.Rows.Cast<DataRow>().Select(r => CommUtils.ToZ(r, "SRXNO")).ToArray();
        }

        // Scripts of one patient in a date range, scripts after a number, one script, repeats left.
        [Fact]
        public void LoadsScriptsOfPatientAfterNumberOneScriptAndRepeatsLeft()
        {
            // 1001 is before fromDate, 1003 belongs to another patient, 1005 is dispensed at toDate.
            DataTable tb = SimpleScriptManager.LoadScripts(501, new DateTime(2024, 3, 1), new DateTime(2024, 3, 10));
            Assert.Equal(new[] { "71002", "71004", "71007" }, Numbers(tb));
            DataRow first = tb.Rows[0];
            Assert.Equal("AQPAR500", CommUtils.ToZ(first, "SDRUGCODE"));
            Assert.Equal("1002", CommUtils.ToZ(first, "SORIGRXNO"));
            Assert.Equal("9310000000011,9310000000028", CommUtils.ToZ(first, "BARCODE"));
            Assert.Equal(new[] { "A", "O", "X" }, tb.Rows.Cast<DataRow>().Select(r => CommUtils.ToZ(r, "SSTATUS")));
            Assert.Equal("Z21", CommUtils.ToZ(tb.Rows[1], "SDRUGCODE"));

            // 1006 has no drug record and is dropped.
            Assert.Equal(new[] { "71005", "71007" }, Numbers(SimpleScriptManager.LoadScripts(71004)));

            DataRow one = SimpleScriptManager.GetScript(71002);
            Assert.Equal("501", CommUtils.ToZ(one, "SPATNO"));
            Assert.Equal(new DateTime(2024, 3, 1, 9, 0, 0), CommUtils.ToDT(one, "SDISPDATE"));

            Assert.Equal(3, SimpleScriptManager.GetRepeatsLeft(501, 71002).RepeatsLeft(1200));

            // A native number without the branch prefix cannot be mapped: nothing is looked up.
            Assert.Equal(0, SimpleScriptManager.LoadScripts(1004).Rows.Count);
        }

        [Fact]
        public void AllPatientsWithoutUpperBound()
        {
            DataTable tb = SimpleScriptManager.LoadScripts(-1, new DateTime(2024, 3, 1), null);
            Assert.Equal(new[] { "71002", "71003", "71004", "71007", "71005" }, Numbers(tb));
        }

        [Fact]
        public void DeletedOrUnknownScriptGivesNoRepeats()
        {
            Assert.Empty(SimpleScriptManager.GetRepeatsLeft(501, 71007).Repeats);
            Assert.Null(SimpleScriptManager.GetScript(79999));
            Assert.Empty(SimpleScriptManager.GetRepeatsLeft(501, 79999).Repeats);
        }
    }
}
