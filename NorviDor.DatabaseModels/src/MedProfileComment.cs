/*
 * Maps patient medication-profile comments to the MED_PROFILE_COMMENTS table through Castle
 * ActiveRecord. SmartSave inserts a new row with a KeyKeeper key when ID is 0 and updates
 * otherwise, and FindByPatientId reads a patient's rows back as a list.
 */
using Castle.ActiveRecord;
using NHibernate.Criterion;
using NorviDor.Tools;
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace NorviDor.DatabaseModels
{
    [ActiveRecord("MED_PROFILE_COMMENTS")]
    public class MedProfileComment : ActiveRecordBase
    {
        /// <summary>
        /// New comments start with a local-time DateChanged and an empty, non-null comment text.
        /// </summary>
        public MedProfileComment()
        {
            this.DateChanged = DateTime.Now;
            this.Comments = "";
        }

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        [PrimaryKey(PrimaryKeyType.Assigned, "COMMENT_ID")]
        public int ID { get; set; }

        [Property("PATIENT_ID")]
        public int PatientID { get; set; }

        [Property("USER_ID")]
        public int UserID { get; set; }

        [Property("PRESCRIPTION_ID")]
        public int PrescriptionID { get; set; }

        [Property("DRUG_CODE", Length = 32)]
        public string DrugCode { get; set; }

        [Property("DRUG_NAME", Length = 512)]
        public string DrugName { get; set; }

        [Property("ALT_NAME", Length = 512)]
        public string AltName { get; set; }

        [Property("USER_COMMENT", Length = 2048)]
        public string Comments { get; set; }

        [Property("DATE_CHANGED")]
        public DateTime DateChanged { get; set; }

        /// <summary>
        /// ID 0 means not saved yet, so a key is taken before CreateAndFlush because the key is
        /// assigned; otherwise the row is updated. Returns the ID, which for an insert is the new
        /// key. Errors are logged and rethrown with their stack intact.
        /// </summary>
        public int SmartSave()
        {
            try
            {
                if (this.ID == 0)
                {
                    ID = KeyKeeper.GetNextID(Consts.KEY_MED_PROFILE_COMMENT);
                    this.CreateAndFlush();
                }
                else
                {
                    UpdateAndFlush();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            return ID;
        }

        /// <summary>
        /// Returns an empty list, not null, when the patient has no comments; no order is applied.
        /// </summary>
        public static List<MedProfileComment> FindByPatientId(int patId)
        {
            MedProfileComment[] items = (MedProfileComment[])FindAll(typeof(MedProfileComment), Restrictions.Eq("PatientID", patId));
            List<MedProfileComment> list = new List<MedProfileComment>();
            if (items.Length > 0)
            {
                list.AddRange(items);
            }
            return list;
        }
    }
}
