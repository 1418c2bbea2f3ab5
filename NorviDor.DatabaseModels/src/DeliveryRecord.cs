/*
 * Maps rows of the DELIVERY_RECORD table to objects through Castle ActiveRecord and its LINQ base
 * class. Read-only display properties build text from the linked patient and from users looked up
 * by stored user IDs. SmartSave takes a new key from KeyKeeper on a record's first save and
 * updates it on later saves. The static finders select records by status, by type and start time,
 * or by patient with optional filters.
 */
using System;
using System.Net.NetworkInformation;
using System.Collections.Generic;

using NLog;

using Castle.ActiveRecord;
using Castle.ActiveRecord.Queries;
using NHibernate.Criterion;

using NorviDor.Tools;
using System.Linq;
using Castle.ActiveRecord.Framework;

namespace NorviDor.DatabaseModels
{
    [ActiveRecord(Table = "DELIVERY_RECORD")]
    public class DeliveryRecord : ActiveRecordLinqBase<DeliveryRecord>
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public DeliveryRecord()
        {
        }

        /// <summary>
        /// The key is assigned by the code, not by the database, so an ID of 0 marks a record that
        /// SmartSave has not yet inserted.
        /// </summary>
        [PrimaryKey(PrimaryKeyType.Assigned, "ID")]
        public int ID { get; set; }

        //2. PAT_NUM
        [BelongsTo("PAT_NUM")]
        public Patient Patient { get; set; }

        //3. RECORD_TIME
        [Property("RECORD_TIME")]
        public DateTime RecordTime { get; set; }

        //5. DATE_PASSED
        [Property("DATE_PASSED")]
        public DateTime? DatePassed { get; set; }

        [Property("DATE_DELIVERED")]
        public DateTime? DateDelivered { get; set; }

        [Property("TYPE")]
        public string Type { get; set; }

        [Property("STATUS")]
        public string Status { get; set; }

        [Property("USER_ID")]
        public int CheckedUserId { get; set; }

        [Property("DELIVERED_USER_ID")]
        public int DeliveredUserId { get; set; }

        [Property("USER_NOTE")]
        public string UserNote { get; set; }

        /// <summary>
        /// This property and Packs have no mapping attribute, so ActiveRecord does not store them;
        /// they hold values only in memory.
        /// </summary>
        public bool Selected { get; set; }

        public int Packs { get; set; }

        public string FacilityName
        {
            get
            {
                // With no linked patient, this returns an empty string instead of reading through
                // a null reference.
                if (Patient == null)
                    return string.Empty;

                return Patient.Facility.Name;
            }
        }

        public string PatientName
        {
            get
            {
                if (Patient == null)
                    return string.Empty;

                return Patient.Fullname;
            }
        }

        public string CheckedUserName
        {
            get
            {
                User user = User.FindByIdCaching(CheckedUserId);
                // If the lookup finds no user for the stored ID, the name is an empty string.
                if (user != null)
                    return user.FullName;

                return string.Empty;
            }
        }

        public string DeliveredUserName
        {
            get
            {
                User user = User.FindByIdCaching(DeliveredUserId);
                if (user != null)
                    return user.FullName;

                return string.Empty;
            }
        }

        public string DateDeliveredAndUser
        {
            get
            {
                User delivered = User.FindByIdCaching(DeliveredUserId);

                // Text appears only when the date passes IsValidDate and the user is found; it
                // shows day/month/year, then 24-hour time, then the user's name.
                if (DateDelivered.IsValidDate() && delivered != null)
                    return string.Format("{0} {1}", DateDelivered.Value.ToString("dd/MM/yyyy HH:mm"), delivered.FullName);

                return string.Empty;
            }
        }

        public string PassedInfo
        {
            // A null DatePassed turns into an empty string when concatenated, so the result then
            // begins with ", ".
            get { return DatePassed + ", " + CheckedUserName; }
        }

        public int SmartSave()
        {
            // The ID must be set before CreateAndFlush because the key is assigned. Flushing
            // writes the change to the database straight away, and the method returns the ID
            // either way.
            if (ID == 0)
            {
                ID = KeyKeeper.GetNextID(Consts.KEY_DELIVERY_MANIFEST);
                CreateAndFlush();
            }
            else
            {
                UpdateAndFlush();
            }

            return ID;
        }

        public static DeliveryRecord[] FindUnPassed()
        {
            // Records count as unpassed when their status is Failed or Checked, so Passed and
            // Actived records are left out; the newest RecordTime comes first.
            return FindAll(typeof(DeliveryRecord)
                , new Order[] { Order.Desc("RecordTime") }
                , new ICriterion[] { 
                    Restrictions.Or(Restrictions.Eq("Status", DeliveryManifestStatus.Failed),
                                    Restrictions.Eq("Status", DeliveryManifestStatus.Checked))
                }) as DeliveryRecord[];
        }

        public static DeliveryRecord[] FindByType(string type, DateTime dt)
        {
            // RecordTime is compared with its full time of day, so a record from earlier on the
            // same day as dt is excluded.
            return FindAll(typeof(DeliveryRecord)
                , new Order[] { Order.Desc("RecordTime") }
                , new ICriterion[] { 
                     Restrictions.And(Restrictions.Eq("Type", type), Restrictions.Ge("RecordTime", dt))
                }) as DeliveryRecord[];
        }

        public static IList<DeliveryRecord> FindByPatientId(int Id, string type = null, string status = null, DateTime? recordTime = null)
        {
            var data = from x in Queryable
                       where x.Patient.Id == Id
                       select x;
            // A null or empty type or status skips that filter, so these filters narrow the query
            // only when a value is given.
            if (!string.IsNullOrEmpty(type))
            {
                data = data.Where(x => x.Type == type);
            }
            if (!string.IsNullOrEmpty(status))
            {
                data = data.Where(x => x.Status == status);
            }
            if (recordTime.IsValidDate())
            {
                // Only the dates are compared: a recordTime of 15:00 still matches a record made
                // at 09:00 on the same day.
                data = data.Where(x => x.RecordTime.Date >= recordTime.Value.Date);
            }

            return data.ToList();
        }

        public static bool IsExistingID(int id)
        {
            var data = from x in Queryable
                       where x.ID == id
                       select x;
            // Returns true when any record already has this ID.
            var patient = data.FirstOrDefault();
            return patient != null ;
        }
    }
}
