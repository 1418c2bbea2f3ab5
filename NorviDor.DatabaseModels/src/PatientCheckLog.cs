/*
 * Records which user checked which patient and when, in PATIENT_CHECK_LOG, with LINQ and criteria
 * lookups. AddLog builds a row stamped with local time and saves it through SmartSave, which takes
 * the key from KeyKeeper for new rows.
 */
using Castle.ActiveRecord;
using Castle.ActiveRecord.Framework;
using NHibernate.Criterion;
using NorviDor.Tools;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorviDor.DatabaseModels
{
    [ActiveRecord(Table = "PATIENT_CHECK_LOG")]
    public class PatientCheckLog : ActiveRecordLinqBase<PatientCheckLog>
    {
        [PrimaryKey(Castle.ActiveRecord.PrimaryKeyType.Assigned,"LOGID")]
        public int Id { get; set; }

        [Property("PATIENT_ID")]
        public int PatientId { get; set; }

        [Property("USER_ID")]
        public int UserId { get; set; }

        [Property("DATE_CHECKED")]
        public DateTime DateChecked { get; set; }
        
        public int SmartSave()
        {
            if (Id == 0)
            {
                Id = KeyKeeper.GetNextID(Consts.KEY_PATIENT_CHECK_LOG);
                this.CreateAndFlush();
            }
            else
            {
                this.UpdateAndFlush();
            }
            return Id;
        }

        /// <summary>
        /// Each call inserts a new row, since the new record's Id starts at zero.
        /// </summary>
        public static void AddLog(int patId, int userId)
        {
            var newRec = new PatientCheckLog() { PatientId = patId, UserId = userId, DateChecked = DateTime.Now };
            newRec.SmartSave();
        }

        /// <summary>
        /// Both conditions must hold, and the date bounds are inclusive at each end, as SQL BETWEEN
        /// is.
        /// </summary>
        public static PatientCheckLog[] FindByPatients(List<int> patientIds, DateTime from, DateTime to)
        {
           return (PatientCheckLog[])ActiveRecordBase.FindAll(typeof(PatientCheckLog), Restrictions.And(Restrictions.In("PatientId",patientIds.ToArray()),Restrictions.Between("DateChecked", from, to)));
        }

        /// <summary>
        /// Runs a LINQ query and reports whether any row has that key.
        /// </summary>
        public static bool IsExistingID(int id)
        {
            var rs = Queryable.FirstOrDefault(x => x.Id == id);

            return rs != null;
        }
    }
}
