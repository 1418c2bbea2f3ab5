/*
 * Stores and queries an audit trail of medication changes per patient through Castle ActiveRecord,
 * one row per change with its state code, drug details and before/after JSON snapshots of the
 * prescription. Save fills a row from the current prescription and serialises the previous and
 * current prescription through CreateMedRecord. It flushes the row, then records an event through
 * EventUtils, and for some drug updates it writes a second manual-note row holding the same
 * snapshots. SaveManualNote writes a free-text row instead, and both take their assigned key from
 * KeyKeeper.GetNextID under one key name. The finders read rows back by patient, state or day
 * range, and DeletePatientChanges removes a patient's rows with raw SQL.
 */
using System;
using Castle.ActiveRecord;
using Castle.ActiveRecord.Queries;
using NHibernate.Criterion;
using NorviDor.Tools;
using Newtonsoft.Json;

namespace NorviDor.DatabaseModels
{
    [ActiveRecord]
    public class MedChangeHistory : ActiveRecordBase
    {
        /// <summary>
        /// Short codes stored in the State column; zState turns each into a display label, e.g. "Z"
        /// shows as "Ceased".
        /// </summary>
        public const string NEW = "N";
        public const string UPDATE = "U";
        public const string CEASE = "Z";
        public const string DELETE = "D";
        public const string MANUAL_NOTE = "MNL";

        /// <summary>
        /// Fixed text written as the comment of the extra manual-note row that Save adds when an
        /// update changes both drug codes.
        /// </summary>
        public const string CommentDrugChange = "Drug changed manually in profile = Pill Balance History is lost.";
        /// <summary>
        /// Backing fields; Save assigns them directly rather than through the property setters,
        /// which only copy the value anyway.
        /// </summary>
        private int _id;
        private string dcode;
        private string dname;
        private string altname;
        private string state;
        private string foilName;
        private DateTime modDate;

        public string id { get; set; }

        /// <summary>
        /// Assigned key: NHibernate does not generate it, so every insert path here sets Id from
        /// KeyKeeper.GetNextID before CreateAndFlush.
        /// </summary>
        [PrimaryKey(PrimaryKeyType.Assigned, "histId")]
        public int Id
        {
            get { return _id; }
            set { this._id = value; }
        }
        /// <summary>
        /// Not to use the navigation BelongsTo
        /// </summary>
        [Property("hist_patId")]
        public int PatientID { get; set; }

        [Property]
        public string Dcode
        {
            get { return dcode; }
            set { this.dcode = value; }
        }

        [Property]
        public string Dname
        {
            get { return dname; }
            set { this.dname = value; }
        }

        [Property]
        public string Altname
        {
            get { return altname; }
            set { this.altname = value; }
        }

        /// <summary>
        /// Both save methods set this from DateTime.UtcNow, so the FindByDate filters compare
        /// against UTC values.
        /// </summary>
        [Property]
        public DateTime ModDate
        {
            get { return modDate; }
            set { this.modDate = value; }
        }

        [Property]
        public string State
        {
            get { return state; }
            set { this.state = value; }
        }

        [Property]
        public string FoilLabel
        {
            get { return foilName; }
            set { this.foilName = value; }
        }

        /// <summary>
        /// Indented JSON of the prescription before the change, or "{}" when Save had no previous
        /// prescription; SaveManualNote leaves it null. JsonIgnore keeps it out of this entity's
        /// own Json.NET output.
        /// </summary>
        [JsonIgnore]
        [Property("OLD_VALUE", Length = int.MaxValue)]
        public string OldValue { get; set; }

        /// <summary>
        /// Indented JSON of the prescription after the change as built by CreateMedRecord; the
        /// extra manual-note row copies the same string.
        /// </summary>
        [JsonIgnore]
        [Property("NEW_VALUE", Length = int.MaxValue)]
        public string NewValue { get; set; }

        [Property("PRESCRIPTION_ID")]
        public int PrescriptionID { get; set; }

        [Property("USER_COMMENT")]
        public string Comments { get; set; }

        [BelongsTo("USER_ID")]
        public User UpdatedBy { get; set; }

        /// <summary>
        /// Excluded from INSERT and UPDATE, so the value comes from the database and is only
        /// present after a load.
        /// </summary>
        [Property("RowVersion", Insert = false, Update = false)]
        protected byte[] rowVersion { get; set; }

        /// <summary>
        /// Base64 text of the row version, e.g. bytes 00 00 00 01 give "AAAAAQ==", or null when
        /// rowVersion was never loaded.
        /// </summary>
        public string RowVersion
        {
            get
            {
                if (rowVersion != null)
                {
                    return Convert.ToBase64String(rowVersion);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Writes one history row for a change to ps in state p, with old_ps the prescription
        /// before the change or null for none. ps must have a Foil with a Patient, since the row's
        /// patient and foil label come from there. With p equal to UPDATE, old_ps is read in the
        /// later drug-code check, so it must be non-null then.
        /// </summary>
        public static void Save(Prescription old_ps, Prescription ps, string p, string comment, User user, bool isBrandSwapp = false)
        {
            // create medchange history
            var n = new MedChangeHistory();
            n.PatientID = ps.Foil.Patient.Id;
            n.foilName = ps.Foil.Label;
            n.dcode = ps.DrugCode;
            n.dname = ps.DrugName;
            n.altname = ps.AltName;
            n.modDate = DateTime.UtcNow;
            n.state = p;
            n.PrescriptionID = ps.Id;
            n.Comments = comment;
            n.UpdatedBy = user;
            // Id is taken before the insert because the key is assigned, not generated.
            n.Id = KeyKeeper.GetNextID(Consts.KEY_MEDCHANGE_HISTORY);

            MedRecord oldMedrecord;

            // No previous prescription: the old snapshot is an empty JSON object, so OldValue is
            // never null on this path.
            if (old_ps == null)
            {
                n.OldValue = "{}";
            }
            else
            {
                oldMedrecord = CreateMedRecord(old_ps);
                n.OldValue = JsonConvert.SerializeObject(oldMedrecord, Newtonsoft.Json.Formatting.Indented);
            }

            // Stops a Standard pack type from switching to Cytotoxic: ps itself is set back to
            // Standard before the new snapshot, so both NewValue and the caller's ps object show
            // Standard. Any other pair, e.g. Cytotoxic to Standard, passes unchanged.
            if (old_ps != null)
                if (old_ps.PackAs == "Standard" && ps.PackAs == "Cytotoxic")
                { ps.PackAs = "Standard"; }
            
            
            var newMedrecord = CreateMedRecord(ps);
            n.NewValue = JsonConvert.SerializeObject(newMedrecord, Newtonsoft.Json.Formatting.Indented);

            // The row is flushed before the event is logged, so a failure in EventUtils.Add leaves
            // this row already written.
            n.CreateAndFlush();

            // n already stored the original value, so a null user stays null on that row; the
            // event call and any manual-note row below get the new User object instead.
            if (user == null)
            {
                user = new User();
            }

            EventUtils.Add(ps.Patient, ps.LogEntry, Consts.CATEGORY_PRESCRIPTION, p, ps, user);

            // Only when an update changes both DrugCode and TradeNameDrugCode and the caller did
            // not flag a brand swap; e.g. a change of DrugCode alone with the trade code unchanged
            // writes no second row. Short-circuiting means old_ps is read only for UPDATE.
            if (p == UPDATE && ps.DrugCode != old_ps.DrugCode && ps.TradeNameDrugCode != old_ps.TradeNameDrugCode && !isBrandSwapp)
            {
                var x = new MedChangeHistory();
                x.PatientID = ps.Foil.Patient.Id;
                x.foilName = ps.Foil.Label;
                x.dcode = ps.DrugCode;
                x.dname = ps.DrugName;
                x.altname = ps.AltName;
                x.modDate = DateTime.UtcNow;
                x.PrescriptionID = ps.Id;
                x.UpdatedBy = user;
                // Both rows carry identical before/after snapshots; this one differs only in
                // State, Comments and Id.
                x.OldValue = n.OldValue;
                x.NewValue = n.NewValue;
                x.State = MANUAL_NOTE;
                x.Comments = CommentDrugChange;
                x.Id = KeyKeeper.GetNextID(Consts.KEY_MEDCHANGE_HISTORY);
                x.CreateAndFlush();
            }
        }

        /// <summary>
        /// Writes a free-text note row: the text goes into Dname rather than Comments, and no drug
        /// code, foil label, prescription or snapshots are set.
        /// </summary>
        public static void SaveManualNote(string manualNote, Patient p, User user)
        {
            // create medchange history
            var n = new MedChangeHistory();
            n.Id = KeyKeeper.GetNextID(Consts.KEY_MEDCHANGE_HISTORY);
            n.State = MANUAL_NOTE;
            n.Dname = manualNote;            
            n.ModDate = DateTime.UtcNow;
            n.UpdatedBy = user;
            n.PatientID = p.Id;            

            n.CreateAndFlush();
        }

        /// <summary>
        /// Every row for the patient, newest ModDate first, including manual notes.
        /// </summary>
        public static MedChangeHistory[] Changes(Patient p)
        {
            return (MedChangeHistory[])FindAll(typeof(MedChangeHistory), new[] { Order.Desc("ModDate") }, Restrictions.Eq("PatientID", p.Id));
        }

        /// <summary>
        /// Only the patient's rows in state D, newest first.
        /// </summary>
        public static MedChangeHistory[] Removes(Patient p)
        {
            return (MedChangeHistory[])FindAll(typeof(MedChangeHistory), new[] { Order.Desc("ModDate") }, Restrictions.Eq("PatientID", p.Id), Restrictions.Eq("State", DELETE));
        }

        /// <summary>
        /// Whole days: rows from fromDate 00:00 up to the end of toDate.
        /// </summary>
        public static MedChangeHistory[] FindByDate(DateTime fromDate, DateTime toDate, Patient p)
        {
            // Date drops the time of day; e.g. a fromDate at 14:00 and a toDate two days later at
            // 09:00 match from fromDate's midnight up to, but not including, the midnight after
            // toDate, three whole days. If toDate is before fromDate no row can match.
            return (MedChangeHistory[])FindAll(typeof(MedChangeHistory), new[] { Order.Desc("ModDate") }, Restrictions.Ge("ModDate", fromDate.Date), Restrictions.Lt("ModDate", toDate.Date.AddDays(1)), Restrictions.Eq("PatientID", p.Id));
        }

        /// <summary>
        /// Deletes every history row of the patient in one SQL statement over the session's
        /// connection, without loading the entities; the column HIST_PATID is the one the PatientID
        /// mapping names.
        /// </summary>
        public static void DeletePatientChanges(Patient p)
        {
            string sq = "delete from MedChangeHistory p where p.HIST_PATID =  " + p.Id;
            var holder = ActiveRecordMediator.GetSessionFactoryHolder();
            var dbManager = holder.CreateSession(typeof(ActiveRecordBase));
            try
            {
                // The using block disposes the command, and the finally block hands the session
                // back even when the delete throws.
                using (var dbCmd = dbManager.Connection.CreateCommand())
                {
                    dbCmd.CommandText = sq;
                    dbCmd.ExecuteNonQuery();
                }
            }
            finally
            {
                // Inside a SessionScope the session is the scope's and stays open.
                holder.ReleaseSession(dbManager);
            }
        }

        /// <summary>
        /// Display label for State; any code not listed, including null, yields an empty string.
        /// </summary>
        public string zState
        {
            get
            {
                if (state == DELETE)
                {
                    return "Delete";
                }
                else if (state == UPDATE)
                {
                    return "Changed";
                }
                else if (state == NEW)
                {
                    return "New";
                }
                else if (state == CEASE)
                {
                    return "Ceased";
                }
                else if (state == MANUAL_NOTE)
                {
                    return "Manual Note";
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// HQL over the mapped class; true when the query returns at least one row with this Id.
        /// </summary>
        internal static bool IsExistingID(int id)
        {
            string sqlQuery = string.Format(@"select p.Id from MedChangeHistory p where p.Id = {0}", id);
            int checkExisting = new SimpleQuery<object>(typeof(MedChangeHistory), sqlQuery).Execute().Length;

            return checkExisting > 0;
        }

        /// <summary>
        /// True when the patient has a state U row whose comment contains "Drug swapped" anywhere,
        /// since the like pattern has wildcards on both sides.
        /// </summary>
        public static bool IsExistingPatIdHasSwapped(int patId)
        {
            string sqlQuery = string.Format(@"select p.Id from MedChangeHistory p where p.PatientID = {0} and p.Comments like '%Drug swapped%' and p.State = 'U' ", patId);
            int checkExisting = new SimpleQuery<object>(typeof(MedChangeHistory), sqlQuery).Execute().Length;

            return checkExisting > 0;
        }

        /// <summary>
        /// Copies the prescription fields the history snapshots record into a MedRecord for JSON
        /// serialisation; FoilLabel becomes an empty string when the prescription has no Foil, so
        /// old_ps need not have one.
        /// </summary>
        private static MedRecord CreateMedRecord(Prescription pres)
        {
            return new MedRecord()
                                  {
                                      DrugCode = pres.DrugCode,
                                      AltBrands = pres.AltBrands,
                                      AltName = pres.AltName,
                                      Description = pres.Description,
                                      Dir = pres.Dir,
                                      Dose1 = pres.Dose1,
                                      Dose2 = pres.Dose2,
                                      Dose3 = pres.Dose3,
                                      Dose4 = pres.Dose4,
                                      Dose5 = pres.Dose5,
                                      Dose6 = pres.Dose6,
                                      Dose7 = pres.Dose7,
                                      Dose8 = pres.Dose8,
                                      DrugName = pres.DrugName,
                                      FrequencyDescription = pres.FrequencyDescription,
                                      Notes = pres.Notes,
                                      PackAs = pres.PackAs,
                                      RouteDescription = pres.RouteDescription,
                                      SameAs = pres.SameAs,
                                      ShortCourseDose = pres.ShortCourseDose,
                                      ShortcourseEnd = pres.ShortcourseEnd,
                                      ShortcourseStart = pres.ShortcourseStart,
                                      SinemetDose = pres.SinemetDose,
                                      Timeslot1 = pres.Timeslot1,
                                      Timeslot2 = pres.Timeslot2,
                                      Timeslot3 = pres.Timeslot3,
                                      Timeslot4 = pres.Timeslot4,
                                      Timeslot5 = pres.Timeslot5,
                                      Timeslot6 = pres.Timeslot6,
                                      Timeslot7 = pres.Timeslot7,
                                      Timeslot8 = pres.Timeslot8,
                                      IsPRN = pres.IsPRN,
                                      IsS8Drug = pres.IsS8Drug,
                                      Shortcourse = pres.Shortcourse,
                                      Sinemet = pres.Sinemet,
                                      zPackType = pres.zPackType,
                                      Dose1z = pres.Dose1z,
                                      Dose2z = pres.Dose2z,
                                      Dose3z = pres.Dose3z,
                                      Dose4z = pres.Dose4z,
                                      Dose5z = pres.Dose5z,
                                      Dose6z = pres.Dose6z,
                                      Dose7z = pres.Dose7z,
                                      Dose8z = pres.Dose8z,
                                      HandPacked = pres.HandPacked,
                                      FoilLabel = pres.Foil != null ? pres.Foil.Label : ""
                                  };
        }

        public static MedChangeHistory[] GetChangesByPatient(int patientId)
        {
            // Same patient filter as Changes, but through a positional HQL parameter and with no
            // ORDER BY, so row order is whatever the database returns.
            return (MedChangeHistory[])ActiveRecordBase.ExecuteQuery(new SimpleQuery(typeof(MedChangeHistory), "from MedChangeHistory p where p.PatientID = ?", patientId));
        }

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
