using System;

using Castle.ActiveRecord;
using NHibernate.Criterion;

using NorviDor.Tools;

namespace NorviDor.DatabaseModels
{
    /// <summary>
    /// Patient Order Log
    /// </summary>
    [ActiveRecord(Table="PATIENT_ORDER_LOG")]
    public class PatientOrderLog : ActiveRecordBase
    {

        /// <summary>
        /// The key to this table
        /// </summary>
        [PrimaryKey(PrimaryKeyType.Assigned, "LOG_ID")]
        public int ID { get; set; }

        /// <summary>
        /// Facility ID:  not null
        /// </summary>
        [Property("FACILITY_ID")]
        public int FacilityID { get; set; }

        /// <summary>
        /// Patient ID:  not null
        /// </summary>
        [Property("PATIENT_ID")]
        public int PatientID { get; set; }

        /// <summary>
        /// Pack Type
        /// </summary>
        [Property("PACK_TYPE", Length=6)]
        public string PackType { get; set; }

        /// <summary>
        /// Pack Start Date
        /// </summary>
        [Property("PACK_START_DATE")]
        public DateTime PackStartDate { get; set; }

        /// <summary>
        /// Pack End Date
        /// </summary>
        [Property("PACK_END_DATE")]
        public DateTime PackEndDate { get; set; }

        /// <summary>
        /// Last Updated
        /// </summary>
        [Property("TS_UPLOAD")]
        public DateTime DateUpdated { get; set; }

        /// <summary>
        /// Create / Update - Smart enough to determine when to update or create.
        /// Note:  Returned generated ID is asigned to member variable ID as well
        /// </summary>
        public int SmartSave()
        {
            // An ID of zero means a new row. A key is taken from KeyKeeper before the insert, and
            // the same ID is returned after either an insert or an update.
            if (ID == 0)
            {
                ID = KeyKeeper.GetNextID(Consts.KEY_PATIENT_ORDER_LOG);
                CreateAndFlush();
            }
            else
            {
                UpdateAndFlush();
            }

            return ID;
        }

        public static PatientOrderLog[] FindOrderLogs(Facility fac, Patient patient, DateTime fromDate, DateTime toDate)
        {
            // All three criteria must match. Between includes both ends, so a toDate at midnight
            // excludes packs that start later that day.
            return (PatientOrderLog[])FindAll(typeof(PatientOrderLog), new ICriterion[] { 
                Restrictions.Eq("FacilityID", fac.Id),
                Restrictions.Eq("PatientID", patient.Id),
                Restrictions.Between("PackStartDate", fromDate, toDate)});
        }

        public static PatientOrderLog[] FindOrderLogs(Facility fac, DateTime fromDate, DateTime toDate)
        {
            // Same filter without the patient. Combining with an explicit And has the same effect
            // as listing both criteria.
            return (PatientOrderLog[])FindAll(typeof(PatientOrderLog), new ICriterion[] { 
                Restrictions.And(Restrictions.Eq("FacilityID", fac.Id), 
                                 Restrictions.Between("PackStartDate", fromDate, toDate))});
        }
    }
}
