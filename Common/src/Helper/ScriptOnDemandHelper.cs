/*
 * Turns a loose key-value payload into a canonical filter dictionary, checks it, and shapes the
 * reply. ParseFilters runs first, folding aliases onto the Key constants; Validate enforces the
 * shared rules, and ValidateForZ and ValidateForNewRalderex run Validate and then add
 * per-connector checks. After validation, TryGetLastMaxDays, ParseScriptNumbers and
 * ParsePatientCodes pull typed values out, and Ok, Fail and BuildResult produce one response
 * layout whether or not the request succeeded. All state lives in the dictionary passed between
 * calls; the class holds none.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Helper
{
    /// <summary>
    /// Shared filters for on-demand script requests.
    /// At least one of FacilityCode, PatientCode, PatientId, or ScriptNumber is required on the wire;
    /// connectors may enforce a narrower subset. LastMaxDays applies only when ScriptNumber is absent.
    /// </summary>
    public static class ScriptOnDemandHelper
    {
        /// <summary>
        /// Canonical keys: ParseFilters stores each recognised value under one of these, whatever
        /// alias or casing arrived.
        /// </summary>
        public const string KeyFacilityCode = "facilityCode";
        public const string KeyPatientCode = "patientCode";
        public const string KeyPatientId = "patientId";
        public const string KeyScriptNumber = "scriptNumber";
        public const string KeyLastMaxDays = "lastMaxDays";

        public static Dictionary<string, string> ParseFilters(IEnumerable<KeyValuePair<string, string>> payload)
        {
            // Case-insensitive, so Get finds "SCRIPTNUMBER" as well as "scriptNumber" in
            // dictionaries built here.
            Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (payload == null)
                return result;
            foreach (KeyValuePair<string, string> kv in payload)
            {
                if (string.IsNullOrWhiteSpace(kv.Key))
                    continue;
                // A null value becomes empty, which HasFilter later treats the same as a missing
                // filter.
                string value = (kv.Value ?? string.Empty).Trim();
                // Assignment rather than Add lets a later key overwrite an earlier one:
                // scriptNos="1" followed by scriptNumber="2" leaves "2". Keys matching none of the
                // names are dropped.
                if (MatchesKey(kv.Key, KeyFacilityCode))
                {
                    result[KeyFacilityCode] = value;
                    continue;
                }
                if (MatchesKey(kv.Key, KeyPatientCode, "patNums", "customerCodes"))
                {
                    result[KeyPatientCode] = value;
                    continue;
                }
                if (MatchesKey(kv.Key, KeyPatientId))
                {
                    result[KeyPatientId] = value;
                    continue;
                }
                if (MatchesKey(kv.Key, KeyScriptNumber, "scriptNos", "scriptCodes"))
                {
                    result[KeyScriptNumber] = value;
                    continue;
                }
                if (MatchesKey(kv.Key, KeyLastMaxDays))
                {
                    result[KeyLastMaxDays] = value;
                    continue;
                }
            }
            return result;
        }

        public static string Get(Dictionary<string, string> filters, string key)
        {
            // Returns null for a null dictionary, an empty key or an absent key, so callers need
            // not check first.
            if (filters == null || string.IsNullOrEmpty(key))
                return null;
            string val;
            return filters.TryGetValue(key, out val) ? val : null;
        }

        public static bool HasFilter(Dictionary<string, string> filters, string key)
        {
            // Blank or whitespace-only values count as absent.
            return !String.IsNullOrWhiteSpace(Get(filters, key));
        }

        public static bool HasAnyFilter(Dictionary<string, string> filters)
        {
            // LastMaxDays alone does not count as a filter.
            return HasFilter(filters, KeyScriptNumber) ||
                   HasFilter(filters, KeyPatientId) ||
                   HasFilter(filters, KeyPatientCode) ||
                   HasFilter(filters, KeyFacilityCode);
        }

        public static bool RequiresDateWindow(Dictionary<string, string> filters)
        {
            return !HasFilter(filters, KeyScriptNumber);
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure wins: presence of any filter, then at
        /// most one patient scope, then LastMaxDays. A script number may combine with one scope
        /// filter because ValidateExclusivePatientScope does not count it.
        /// </summary>
        public static string Validate(Dictionary<string, string> filters)
        {
            if (!HasAnyFilter(filters))
                return "At least one of FacilityCode, PatientCode, PatientId, or ScriptNumber is required.";
            string scopeError = ValidateExclusivePatientScope(filters);
            if (scopeError != null)
                return scopeError;
            int lastMaxDays;
            // An unparsable LastMaxDays reads as absent: with patientCode "5" and lastMaxDays
            // "abc" the result is "LastMaxDays is required.", while beside a script number the
            // value is ignored.
            bool hasLastMax = TryGetLastMaxDays(filters, out lastMaxDays);
            if (RequiresDateWindow(filters) && !hasLastMax)
                return "LastMaxDays is required.";
            // Zero is accepted; "-1" gives the error below.
            if (hasLastMax && lastMaxDays < 0)
                return "LastMaxDays must be zero or greater.";
            return null;
        }

        /// <summary>
        /// Runs Validate first, so the base rules apply before the per-field checks.
        /// </summary>
        public static string ValidateForZ(Dictionary<string, string> filters)
        {
            string baseError = Validate(filters);
            if (baseError != null)
                return baseError;
            // With a script number present only that list is checked and its result returned, so
            // patient filters alongside it get no format check here.
            if (HasFilter(filters, KeyScriptNumber))
                return ValidateScriptNumberFilter(filters);
            if (HasFilter(filters, KeyPatientCode))
            {
                string pcError = ValidatePatientCodeFilter(filters);
                if (pcError != null)
                    return pcError;
            }
            if (HasFilter(filters, KeyPatientId))
                return ValidatePatientIdFilter(filters);
            return null;
        }

        public static string ValidateForNewRalderex(Dictionary<string, string> filters)
        {
            string baseError = Validate(filters);
            if (baseError != null)
                return baseError;
            // PatientId is rejected outright here, even though Validate accepts it.
            if (HasFilter(filters, KeyPatientId))
                return "PatientId is not supported for NewRalderex. Use patientCode (customer code).";
            if (HasFilter(filters, KeyScriptNumber))
                return ValidateScriptNumberFilter(filters);
            if (HasFilter(filters, KeyPatientCode))
            {
                string pcError = ValidatePatientCodeFilter(filters);
                if (pcError != null)
                    return pcError;
            }
            // FacilityCode gets a numeric check here only; ValidateForZ leaves it unchecked.
            if (HasFilter(filters, KeyFacilityCode))
                return ValidateNewRalderexFacilityCodeFilter(filters);
            return null;
        }

        public static bool TryGetLastMaxDays(Dictionary<string, string> filters, out int lastMaxDays)
        {
            // Zero is the out value on every false return, including "abc" or a value beyond Int32
            // range.
            lastMaxDays = 0;
            string raw = Get(filters, KeyLastMaxDays);
            if (String.IsNullOrWhiteSpace(raw))
                return false;
            return Int32.TryParse(raw, out lastMaxDays);
        }

        /// <summary>
        /// Lazy iterator: nothing is read until enumerated. Parts that fail to parse are skipped
        /// rather than reported, e.g. "10; x ,20" yields 10 and 20, so validate first to reject
        /// such input. Duplicates are kept.
        /// </summary>
        public static IEnumerable<long> ParseScriptNumbers(Dictionary<string, string> filters)
        {
            string raw = Get(filters, KeyScriptNumber);
            if (String.IsNullOrWhiteSpace(raw))
                yield break;
            string[] parts = raw.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string part in parts)
            {
                long value;
                if (Int64.TryParse(part.Trim(), out value))
                    yield return value;
            }
        }

        /// <summary>
        /// Same splitting as ParseScriptNumbers but to int, so a code above 2147483647 is skipped.
        /// </summary>
        public static IEnumerable<int> ParsePatientCodes(Dictionary<string, string> filters)
        {
            string raw = Get(filters, KeyPatientCode);
            if (String.IsNullOrWhiteSpace(raw))
                yield break;
            string[] parts = raw.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string part in parts)
            {
                int value;
                if (Int32.TryParse(part.Trim(), out value))
                    yield return value;
            }
        }

        /// <summary>
        /// Every response carries the same six keys; null lists become empty lists so readers never
        /// see null, and scriptCount comes from scripts.Count while patientCount and facilityCount
        /// are taken as given.
        /// </summary>
        public static Dictionary<string, object> BuildResult(
            bool success,
            string error,
            Dictionary<string, string> filters,
            System.Collections.IList patients,
            System.Collections.IList scripts,
            int patientCount,
            int facilityCount = 0)
        {
            return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
            {
                { "success", success },
                { "error", error },
                { "filters", filters ?? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) },
                {
                    "summary", new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
                    {
                        { "facilityCount", facilityCount },
                        { "patientCount", patientCount },
                        { "scriptCount", scripts != null ? scripts.Count : 0 }
                    }
                },
                { "patients", patients ?? new List<object>() },
                { "scripts", scripts ?? new List<object>() }
            };
        }

        /// <summary>
        /// Failure replies carry empty lists and zero counts but keep the filters so the caller can
        /// see what was asked.
        /// </summary>
        public static Dictionary<string, object> Fail(Dictionary<string, string> filters, string error)
        {
            return BuildResult(false, error, filters, new List<object>(), new List<object>(), 0, 0);
        }

        public static Dictionary<string, object> Ok(
            Dictionary<string, string> filters,
            System.Collections.IList patients,
            System.Collections.IList scripts,
            int patientCount,
            int facilityCount = 0)
        {
            return BuildResult(true, null, filters, patients, scripts, patientCount, facilityCount);
        }

        /// <summary>
        /// Counts the scope filters; e.g. facilityCode plus patientCode gives 2 and fails.
        /// ScriptNumber is not a scope and is left out.
        /// </summary>
        private static string ValidateExclusivePatientScope(Dictionary<string, string> filters)
        {
            int patientScopeCount = 0;
            if (HasFilter(filters, KeyFacilityCode))
                patientScopeCount++;
            if (HasFilter(filters, KeyPatientCode))
                patientScopeCount++;
            if (HasFilter(filters, KeyPatientId))
                patientScopeCount++;
            if (patientScopeCount > 1)
                return "Only one of FacilityCode, PatientCode, or PatientId may be specified.";
            return null;
        }

        private static string ValidateScriptNumberFilter(Dictionary<string, string> filters)
        {
            return ValidateDelimitedLongs(Get(filters, KeyScriptNumber), "ScriptNumber");
        }

        private static string ValidatePatientCodeFilter(Dictionary<string, string> filters)
        {
            return ValidateDelimitedInts(Get(filters, KeyPatientCode), "PatientCode");
        }

        private static string ValidatePatientIdFilter(Dictionary<string, string> filters)
        {
            string raw = Get(filters, KeyPatientId);
            if (String.IsNullOrWhiteSpace(raw))
                return "PatientId is required.";
            string trimmed = raw.Trim();
            // Delimiters are rejected before parsing so a list gets a specific message instead of
            // the generic GUID error.
            if (trimmed.IndexOfAny(new[] { ',', ';' }) >= 0)
                return "PatientId must be a single GUID.";
            Guid guid;
            // Guid.TryParse accepts the common formats, with or without hyphens or braces.
            if (!Guid.TryParse(trimmed, out guid))
                return "Invalid PatientId: " + trimmed + ". Expected a GUID.";
            return null;
        }
        private static string ValidateNewRalderexFacilityCodeFilter(Dictionary<string, string> filters)
        {
            string raw = Get(filters, KeyFacilityCode);
            if (String.IsNullOrWhiteSpace(raw))
                return "FacilityCode is required.";
            int facilityCode;
            // "12a" or a number beyond Int32 range fails here.
            if (!int.TryParse(raw.Trim(), out facilityCode))
                return "Invalid FacilityCode for NewRalderex: " + raw.Trim() + ". Expected a numeric facility code.";
            return null;
        }

        private static string ValidateDelimitedLongs(string raw, string fieldName)
        {
            if (String.IsNullOrWhiteSpace(raw))
                return fieldName + " is required.";
            List<string> parts = SplitFilterValues(raw);
            // Catches input made only of delimiters and spaces, such as ", ;", which passes the
            // blank check above but splits to nothing.
            if (parts.Count == 0)
                return fieldName + " is required.";
            // One bad part fails the whole list: "1,a" gives "Invalid ScriptNumber value: a." when
            // called for script numbers.
            foreach (string part in parts)
            {
                long value;
                if (!Int64.TryParse(part, out value))
                    return "Invalid " + fieldName + " value: " + part + ".";
            }
            return null;
        }

        /// <summary>
        /// Int32 twin of ValidateDelimitedLongs, used for patient codes.
        /// </summary>
        private static string ValidateDelimitedInts(string raw, string fieldName)
        {
            if (String.IsNullOrWhiteSpace(raw))
                return fieldName + " is required.";
            List<string> parts = SplitFilterValues(raw);
            if (parts.Count == 0)
                return fieldName + " is required.";
            foreach (string part in parts)
            {
                int value;
                if (!Int32.TryParse(part, out value))
                    return "Invalid " + fieldName + " value: " + part + ".";
            }
            return null;
        }

        private static List<string> SplitFilterValues(string raw)
        {
            // Trimming before the length test drops whitespace-only parts: " 5 , ,7" becomes ["5",
            // "7"].
            return raw.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Trim())
                .Where(p => p.Length > 0)
                .ToList();
        }

        /// <summary>
        /// True when key equals any of the names, ignoring case, which is how the aliases in
        /// ParseFilters work.
        /// </summary>
        private static bool MatchesKey(string key, params string[] names)
        {
            foreach (string name in names)
            {
                if (String.Equals(key, name, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
    }
}
