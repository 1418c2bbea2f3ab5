/*
 * Tests ScriptOnDemandHelper's request filters. ParseFilters builds a dictionary from key/value
 * pairs. Validate, ValidateForZ and ValidateForNewRalderex each return null when the filters pass,
 * or an error message when they do not. ParseScriptNumbers reads the script list. Ok and Fail wrap
 * the filters in result dictionaries.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Helper;
using Xunit;

namespace Backend.Tests.Common
{
    public class ScriptOnDemandHelperTests
    {
        /// <summary>
        /// Takes alternating key and value arguments, so it needs an even count.
        /// </summary>
        static Dictionary<string, string> Parse(params string[] pairs)
        {
            var payload = new List<KeyValuePair<string, string>>();
            for (int i = 0; i < pairs.Length; i += 2)
                payload.Add(new KeyValuePair<string, string>(pairs[i], pairs[i + 1]));
            return ScriptOnDemandHelper.ParseFilters(payload);
        }

        [Fact]
        public void ParsesValidatesAndBuildsResult()
        {
            // The keys differ in case from each other ("scriptNos", "LASTMAXDAYS") and the script
            // list uses semicolons with spaces around the values.
            var filters = Parse("scriptNos", " 5001; 5002 ", "LASTMAXDAYS", "30", "unknown", "x");
            // Only two entries remain, so the "unknown" key is not kept.
            Assert.Equal(2, filters.Count);
            Assert.Null(ScriptOnDemandHelper.Validate(filters));
            Assert.Null(ScriptOnDemandHelper.ValidateForZ(filters));
            // " 5001; 5002 " splits on the semicolon and trims to the two numbers.
            Assert.Equal(new long[] { 5001, 5002 }, ScriptOnDemandHelper.ParseScriptNumbers(filters).ToArray());

            // The patient list has one item and the script list two; summary reports patientCount
            // 1 and scriptCount 2.
            var result = ScriptOnDemandHelper.Ok(filters, new List<object> { "p1" }, new List<object> { "s1", "s2" }, 1);
            Assert.True((bool)result["success"]);
            var summary = (Dictionary<string, object>)result["summary"];
            Assert.Equal(2, summary["scriptCount"]);
            Assert.Equal(1, summary["patientCount"]);

            var fail = ScriptOnDemandHelper.Fail(filters, "down");
            Assert.False((bool)fail["success"]);
            Assert.Equal("down", fail["error"]);
        }

        [Fact]
        public void RejectsInvalidRequests()
        {
            // lastMaxDays alone names no facility, patient or script.
            Assert.Equal("At least one of FacilityCode, PatientCode, PatientId, or ScriptNumber is required.",
                ScriptOnDemandHelper.Validate(Parse("lastMaxDays", "7")));
            // patNums counts as one of the patient selectors, so it conflicts with facilityCode.
            Assert.Equal("Only one of FacilityCode, PatientCode, or PatientId may be specified.",
                ScriptOnDemandHelper.Validate(Parse("facilityCode", "12", "patNums", "3", "lastMaxDays", "7")));
            // A non-numeric "x" is reported as missing rather than as invalid.
            Assert.Equal("LastMaxDays is required.", ScriptOnDemandHelper.Validate(Parse("facilityCode", "12", "lastMaxDays", "x")));
            Assert.Equal("LastMaxDays must be zero or greater.", ScriptOnDemandHelper.Validate(Parse("facilityCode", "12", "lastMaxDays", "-1")));
            // "3" passes but "7a" does not, and the message names the bad item.
            Assert.Equal("Invalid PatientCode value: 7a.", ScriptOnDemandHelper.ValidateForZ(Parse("customerCodes", "3,7a", "lastMaxDays", "7")));
            Assert.Equal("PatientId must be a single GUID.",
                ScriptOnDemandHelper.ValidateForZ(Parse("patientId", "a,b", "lastMaxDays", "7")));
            Assert.Equal("PatientId is not supported for NewRalderex. Use patientCode (customer code).",
                ScriptOnDemandHelper.ValidateForNewRalderex(Parse("patientId", "0f8fad5b-d9cb-469f-a165-70867728950e", "lastMaxDays", "7")));
            // "12" passed Validate above; for NewRalderex the facility code must also be numeric.
            Assert.Equal("Invalid FacilityCode for NewRalderex: NH1. Expected a numeric facility code.",
                ScriptOnDemandHelper.ValidateForNewRalderex(Parse("facilityCode", "NH1", "lastMaxDays", "7")));
        }
    }
}
