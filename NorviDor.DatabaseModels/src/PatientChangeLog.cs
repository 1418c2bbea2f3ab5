/*
 * Keeps and reads an audit trail of patient changes in PATIENT_CHANGE_LOG. Save builds one entry
 * from a patient, an action and a note, stamps it with the local time and the user, and inserts it
 * at once under a KeyKeeper ID. FindLogs returns one patient's entries, newest first. IsExistingID
 * reports whether a log ID is already taken.
 */
using System;
using System.Linq;

using Castle.ActiveRecord;
using NHibernate.Criterion;

namespace NorviDor.DatabaseModels
{
    [ActiveRecord(Table = "PATIENT_CHANGE_LOG")]
    public class PatientChangeLog : ActiveRecordBase
    {
        /// <summary>
        /// The key to this table
        /// </summary>
        [PrimaryKey(PrimaryKeyType.Assigned, "LOG_ID")]
        public int ID { get; set; }

        [Property("PATIENT_ID")]
        public int PatientID { get; set; }

        [Property]
        public Int16 Action { get; set; }

        [Property]
        public string Note { get; set; }

        [Property]
        public DateTime ModDate { get; set; }

        [BelongsTo("USER_ID")]
        public User UpdatedBy { get; set; }

        public static void Save(Patient patient, PatientChangeAction action, string note, User user)
        {
            PatientChangeLog log = new PatientChangeLog();
            log.ID = KeyKeeper.GetNextID(Tools.Consts.KEY_PATIENT_CHANGE_LOG);
            log.PatientID = patient.Id;
            // The enum is stored as its number in a 16-bit property, so Action reads back as that
            // number, not as the enum.
            log.Action = (Int16)action;
            log.Note = note;
            log.ModDate = DateTime.Now;
            log.UpdatedBy = user;
            log.CreateAndFlush();
        }

        public static PatientChangeLog[] FindLogs(Patient patient)
        {
            return (PatientChangeLog[])FindAll(typeof(PatientChangeLog), new Order[] { Order.Desc("ModDate") }, Restrictions.Eq("PatientID", patient.Id));
        }

        internal static bool IsExistingID(int id)
        {
            string hql = string.Format("select p.ID from PatientChangeLog p where p.ID = {0}", id);

            // Any returned row means the ID is in use; an empty result gives false.
            object[] ids = new Castle.ActiveRecord.Queries.SimpleQuery<object>(typeof(PatientChangeLog), hql).Execute();
            return ids.Length > 0;
        }

    }
}
