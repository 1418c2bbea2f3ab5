using System;
using System.Data;
using System.Linq;
using Backend.Tests.WelteNex;
using Dispensing.Helper;
using Xunit;

namespace Backend.Tests.DispensingHelper
{
    public class RalderexHelperTests : IClassFixture<LegacyStandInFixture>
    {
        private readonly LegacyStandInFixture fx;

        public RalderexHelperTests(LegacyStandInFixture fx)
        {
            this.fx = fx;
        }

        [Fact]
        public void PopulateDrugFillsScriptRowsWithoutTheSqlCache()
        {
            // These are the columns the test expects PopulateDrug to fill; each row starts with
            // only SDRUGCODE set.
            var tb = new DataTable();
            foreach (var c in new[] { "SDRUGCODE", "SDRUGDESC", "SALTDESC", "PACKSIZE", "FORM", "SCHEDULE", "AUSTR", "BARCODE", "STRENGTH" })
                tb.Columns.Add(c);
            foreach (var code in new[] { "100", "999", "300" })
                tb.Rows.Add(code);

            // No SQL Server connection: the External_Drugs cache is skipped and the service answers.
            RalderexHelper.PopulateDrug(fx.Client, "PH1", (IDbConnection)null, tb);

            // 100 and 300 come back as 8254 and 2011. 999 keeps its code and gets an empty
            // SALTDESC, as the service has no match for it.
            Assert.Equal(new[] { "8254", "999", "2011" }, tb.Rows.Cast<DataRow>().Select(r => r["SDRUGCODE"].ToString()));
            Assert.Equal(new[] { "PARACETAMOL 500MG", "", "SIMVASTATIN" }, tb.Rows.Cast<DataRow>().Select(r => r["SALTDESC"].ToString()));
            Assert.Equal("TABLET", tb.Rows[2]["FORM"]);
        }
    }
}
