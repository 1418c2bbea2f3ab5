/*
 * Maps rows of temp_patient_map, each pairing an OldID with a NewID under an assigned tempId key.
 * Rows can be loaded by key or by old ID, and DeleteAll clears the whole table.
 */
using Castle.ActiveRecord;

namespace NorviDor.DatabaseModels
{
    /// <summary>
    /// Used temporarily to upload Inhospital patients to database
    /// </summary>
    [ActiveRecord("temp_patient_map")]
    public class PatientMap: ActiveRecordBase
    {
        private int tempID;
        private int oldID;
        private int newID;

        public PatientMap()
        {
        }

        [PrimaryKey(PrimaryKeyType.Assigned, "tempId")]
        public int Id
        {
            get { return this.tempID; }
            set { this.tempID = value; }
        }


        [Property]
        public int OldID
        {
            get { return this.oldID; }
            set { this.oldID = value; }
        }

        [Property]
        public int NewID
        {
            get { return this.newID; }
            set { this.newID = value; }
        }

        public static PatientMap FindById(int id)
        {
            return (PatientMap)FindByPrimaryKey(typeof(PatientMap), id);
        }

        /// <summary>
        /// Returns every row with this OldID, since nothing here keeps old IDs unique.
        /// </summary>
        public static PatientMap[] FindByOldID(int oldID)
        {
            return (PatientMap[])FindAllByProperty(typeof(PatientMap), "OldID", oldID);
        }

        public static void DeleteAll()
        {
            // Calls the inherited type-based DeleteAll, which removes every row of the table; this
            // method does not call itself.
            DeleteAll(typeof(PatientMap));
        }
    }
}
