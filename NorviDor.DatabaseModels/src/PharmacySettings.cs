/*
 * Stores per-pharmacy settings as two JSON payloads held in byte columns, linked to a Pharmacy
 * row. SmartSave stamps the UTC update time, then either inserts with a KeyKeeper key or updates.
 * The finders look settings up by pharmacy id or by a Pharmacy object and return the first match
 * or null.
 */
using Castle.ActiveRecord;
using Castle.ActiveRecord.Queries;
using NHibernate.Criterion;
using NorviDor.Tools;
using System;

namespace NorviDor.DatabaseModels
{
    [Serializable]
    [ActiveRecord]
    public class PharmacySettings : ActiveRecordBase
    {
        private Pharmacy pharmacy;

        [PrimaryKey(Castle.ActiveRecord.PrimaryKeyType.Assigned)]
        public int ID { get; set; }

        [BelongsTo("PharmacyId")]
        public Pharmacy Pharmacy
        {
            get { return pharmacy; }
            set { pharmacy = value; }
        }

        /// <summary>
        /// Length int.MaxValue asks the mapping for an unbounded binary column, so large JSON fits.
        /// </summary>
        [Property("PPPSettingsJson", Length = int.MaxValue)]
        public byte[] PPPSettingsJson { get; set; }

        [Property("DoseAidSettingsJson", Length = int.MaxValue)]
        public byte[] DoseAidSettingsJson { get; set; }

        [Property("LastUpdate")]
        public DateTime? LastUpdate { get; set; }

        public int SmartSave()
        {
            // Set before the branch, so both a first insert and each later update record the time.
            LastUpdate = DateTime.UtcNow;
            if (ID == 0)
            {
                ID = KeyKeeper.GetNextID(Consts.KEY_PHARMACY_SETTING);
                CreateAndFlush();
            }
            else
            {
                UpdateAndFlush();
            }

            return ID;
        }

        /// <summary>
        /// Looks up by the PharmacyId column, so it finds the settings of the pharmacy with that id.
        /// </summary>
        public static PharmacySettings FindByPharmacyId(int pharmacyId)
        {
            return (PharmacySettings)ActiveRecordMediator.FindFirst(typeof(PharmacySettings), Restrictions.Eq("Pharmacy.ID", pharmacyId));
        }

        /// <summary>
        /// Compares by the entity, which NHibernate matches on the pharmacy's key.
        /// </summary>
        public static PharmacySettings FindByPharmacy(Pharmacy pharmacy)
        {
            return (PharmacySettings)ActiveRecordMediator.FindFirst(typeof(PharmacySettings), Restrictions.Eq("Pharmacy", pharmacy));
        }

        /// <summary>
        /// Selects a constant 1 per matching row, so any result means the key is in use.
        /// </summary>
        public static bool IsExistingID(int id)
        {
            var qtext = string.Format("select 1 from PharmacySettings p where p.ID = {0}", id);
            var q = new SimpleQuery<object>(typeof(PharmacySettings), qtext);
            var rs = q.Execute();

            var result = false;
            if (rs.Length > 0)
            {                
                result = true;
            }

            return result;
        }
    }
}
