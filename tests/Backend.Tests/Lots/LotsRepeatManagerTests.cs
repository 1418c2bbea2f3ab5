/*
 * Builds a DataTable typed like the script rows GetRepeatsLeft reads and turns each row into a
 * Repeat with PopRepeat. It then checks repeats left, the oldest repeat and the owing flag on the
 * resulting list.
 */
using System;
using System.Data;
using LotsService.Manager;
using Xunit;

namespace Backend.Tests.Lots
{
    public class LotsRepeatManagerTests
    {
        // The columns GetRepeatsLeft selects, with the types the script table gives them.
        private static DataTable ScriptRows()
        {
            DataTable t = new DataTable("T");
            t.Columns.Add("SRXNO", typeof(int));
            t.Columns.Add("SDISPDATE", typeof(DateTime));
            t.Columns.Add("SDRUGCODE", typeof(string));
            t.Columns.Add("SDRUGDESC", typeof(string));
            t.Columns.Add("SALTDESC", typeof(string));
            t.Columns.Add("SQTY", typeof(decimal));
            t.Columns.Add("SMAXDISP", typeof(int));
            t.Columns.Add("SDISPNO", typeof(int));
            t.Columns.Add("SORIGRXNO", typeof(int));
            t.Columns.Add("SSTATUS", typeof(string));
            t.Columns.Add("SRXDATE", typeof(DateTime));
            return t;
        }

        [Fact]
        public void ScriptRowsBecomeRepeatsForTheRepeatQueries()
        {
            DateTime today = DateTime.Today;
            DataTable t = ScriptRows();
            // Values follow the column order: script 2050, maximum 5, dispensed 2 times, original
            // 2050, status A, scripted two months ago.
            t.Rows.Add(2050, today.AddDays(-3), "Z42", "PANADOL 500MG TAB", "Paracetamol", 100m, 5, 2, 2050, "A", today.AddMonths(-2));
            t.Rows.Add(1010, today.AddDays(-9), "7788", "LIPITOR 20MG TAB", "Atorvastatin", 30m, 4, 1, 1010, "O", today.AddMonths(-1));
            // A row without a prescribed date reads as scripted long ago, so it has expired.
            t.Rows.Add(900, today.AddDays(-1), "5511", "NEXIUM 20MG TAB", "Esomeprazole", 30m, 6, 0, 900, "A", DBNull.Value);

            LotsRepeatManager repeats = new LotsRepeatManager();
            foreach (DataRow row in t.Rows)
            {
                repeats.Repeats.Add(repeats.PopRepeat(row));
            }

            // 2050 gives 5 - 2 and 1010 gives 4 - 1, so 6. Row 900 would add 6 more if its missing
            // date did not make it expire.
            Assert.Equal((5 - 2) + (4 - 1), repeats.RepeatsLeft(12));
            Assert.Equal(1010, repeats.OldestRepeat(12).ScriptNumber);
            // Index 1 is row 1010, the one with status O, so it is expected to be owing.
            Assert.True(repeats.Repeats[1].IsOwing);
        }
    }
}
