/*
 * Maps a patient's allergy rows in PATIENT_ALLERGY through Castle ActiveRecord. SmartSave inserts
 * or updates a row, taking a key from KeyKeeper on first save. FindByPatient lists one patient's
 * allergies through the Patient association.
 */
using System;

using Castle.ActiveRecord;
using NHibernate.Criterion;

namespace NorviDor.DatabaseModels
{
    [ActiveRecordAttribute(Table = "PATIENT_ALLERGY")]
    public class PatientAllergy : ActiveRecordBase
    {
        /// <summary>
        /// The key to this table
        /// </summary>
        [PrimaryKey(PrimaryKeyType.Assigned,"ALLERGYID")]
        public int Id { get; set; }

        [Property("DRUGCODE")]
        public String GenericName { get; set; }

        [Property]
        public bool IsRemoved { get; set; }
         
        [BelongsTo("PATID")]
        public Patient Patient { get; set; }

        public int SmartSave()
        {
            // Id 0 marks an unsaved row. The key type is Assigned, so a KeyKeeper key must be set
            // before the insert.
            if (Id == 0)
            {
                Id = KeyKeeper.GetNextID(Tools.Consts.KEY_PATIENT_ALLERGY);
                CreateAndFlush();
            }
            else
            {
                UpdateAndFlush();
            }

            return Id;
        }
        public static PatientAllergy[] FindByPatient(int patId)
        {
            return (PatientAllergy[])FindAllByProperty(typeof(PatientAllergy), "Patient.Id", patId);
        }
    }
}
