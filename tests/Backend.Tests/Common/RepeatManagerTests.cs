/*
 * Tests RepeatManager's queries against hand-built Repeat records whose dates are set relative to
 * today, so the results do not depend on when the tests run. Most calls pass a 12-month window.
 * The first test mixes an active, an owing, a cancelled and a very old script. The second covers
 * an empty list and a script dispensed more times than its maximum.
 */
using System;
using Common;
using Xunit;

namespace Backend.Tests.Common
{
    public class RepeatManagerTests
    {
        /// <summary>
        /// Drug fields are fixed so the label expected from cuiDrugName is the same for every
        /// record; only numbers, status and dates vary.
        /// </summary>
        static Repeat Make(long no, string orig, string status, double max, int counter, DateTime scripted, DateTime dispensed)
        {
            return new Repeat
            {
                ScriptNumber = no, OriginalScriptNumber = orig, ScriptStatus = status, MaxDispense = max,
                RepeatCounter = counter, DateScripted = scripted, DateDispensed = dispensed,
                DrugCode = "PAN500", DrugName = "Panadol 500mg", AltName = "PARACETAMOL"
            };
        }

        [Fact]
        public void TracksRepeatsLeftOldestLastAndOwing()
        {
            DateTime today = DateTime.Now.Date;
            var manager = new RepeatManager();
            manager.Repeats.Add(Make(1002, "1002", "A", 5, 2, today.AddMonths(-2), today.AddDays(-3)));
            manager.Repeats.Add(Make(1001, "1001", "O", 3, 1, today.AddMonths(-1), today.AddDays(-1)));
            manager.Repeats.Add(Make(1003, "1003", "X", 9, 0, today.AddMonths(-1), today));
            manager.Repeats.Add(Make(900, "900", "A", 4, 0, today.AddMonths(-20), today.AddMonths(-20)));

            // 3 + 2 left; the cancelled script and the one scripted 20 months ago do not count
            Assert.Equal(5, manager.RepeatsLeft(12));
            // The expected oldest is 1001, although 1002 was scripted a month earlier; 1001 has
            // the lower number and the later dispensing date.
            Assert.Equal(1001, manager.OldestRepeat(12).ScriptNumber);
            // The expected label lower-cases AltName, then adds DrugName and DrugCode in
            // parentheses.
            Assert.Equal("paracetamol - Panadol 500mg (PAN500)", manager.cuiDrugName(12));
            Assert.Equal(1002, manager.LastRepeat().ScriptNumber);
            Assert.True(manager.IsAnyScriptOwing(12));
            // Only 1001 has status O, so a single owing date is expected: its dispensing date,
            // yesterday.
            Assert.Equal(new[] { today.AddDays(-1) }, manager.ScriptOwingDate(12));
            Assert.Equal(today.AddDays(-1), manager.DateDispensed);
            Assert.False(manager.IsAllScriptsExpired(12));
            // With a 0-month window every script counts as expired, while 12 months leaves 1001
            // and 1002 current.
            Assert.True(manager.IsAllScriptsExpired(0));
        }

        [Fact]
        public void EmptyOrUsedUpScriptsGiveNoRepeat()
        {
            var manager = new RepeatManager();
            // With no repeats the test expects a non-null result that reports IsValid false, and
            // IsAllScriptsExpired false.
            Assert.False(manager.OldestRepeat(12).IsValid);
            Assert.False(manager.IsAllScriptsExpired(12));
            // MaxDispense 2 with RepeatCounter 3 means the script is over-used.
            manager.Repeats.Add(Make(1, "1", "A", 2, 3, DateTime.Now.Date, DateTime.Now.Date));
            // The over-used script yields 0 left, not -1, and no valid oldest repeat, yet the
            // unchecked lookup still returns it.
            Assert.Equal(0, manager.RepeatsLeft(12));
            Assert.False(manager.OldestRepeat(12).IsValid);
            Assert.Equal(1, manager.OldestRepeatWithoutCheckRepeat(12).ScriptNumber);
        }
    }
}
