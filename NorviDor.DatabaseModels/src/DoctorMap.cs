namespace NorviDor.DatabaseModels
{
    using System;
    using System.Collections.Generic;

    using Castle.ActiveRecord;
    using Castle.ActiveRecord.Queries;

    using NHibernate;
    using NHibernate.Criterion;

    /// <summary>
    /// This table is just used to hold the doctor's old id before it is changed
    /// </summary>
    [ActiveRecord("temp_doctor_map")]
    public class DoctorMap : ActiveRecordBase<DoctorMap>
    {
        #region Auto Properties
        #region Variables
        private int _iD;
        private int _oldID;
        private int _newID;
        private string _oldDRCode;
        #endregion
        #region Properties

        [PrimaryKey(PrimaryKeyType.Assigned, "tempId")]
        public virtual int ID
        {
            get { return _iD; }
            set { _iD = value; }
        }

        [Property("oldID", ColumnType = "Int32")]
        public virtual int OldID
        {
            get { return _oldID; }
            set { _oldID = value; }
        }

        [Property("newID", ColumnType = "Int32")]
        public virtual int NewID
        {
            get { return _newID; }
            set { _newID = value; }
        }

        [Property]
        public virtual string OldDRCode
        {
            get { return _oldDRCode; }
            set { _oldDRCode = value; }
        }
        #endregion
        #endregion

        #region Methods

        #region Public Methods
        /// <summary>
        /// Find the record by the OldID field
        /// </summary>
        /// <param name="id">the doctor's id in the SolreniaMast database</param>
        /// <returns></returns>
        public static DoctorMap[] FindByOldID(int id)
        {
            // Several rows can share one old id, so an array is returned.
            return FindAllByProperty("OldID", id);
        }

        /// <param name="code">the dr's code in the SolreniaMast database;
        /// use it to find the matched doctor in the Doctor table;
        /// the old doctor is usually the one not intended to use;</param>
        public static DoctorMap FindByOldCode(string code)
        {
            // Equality on OldDRCode only. FindFirst returns a single row even when several match,
            // and no ordering is given, so which one comes back is not fixed.
            Dictionary<string, string> hashcode = new Dictionary<string, string>();
            hashcode.Add("OldDRCode", code);
            return (DoctorMap)ActiveRecordBase.FindFirst(typeof(DoctorMap),
                Restrictions.AllEq(hashcode));
        }

        #endregion
        #endregion
    }


}
