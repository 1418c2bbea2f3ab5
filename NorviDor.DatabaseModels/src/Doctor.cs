/*
 * Maps a doctor record to a Castle ActiveRecord entity and provides static lookups, saving and
 * cleanup for it. Lookups run through ActiveRecordBase with NHibernate criteria, and most of them
 * filter on ExternalCode and PharmacyGuid. SaveDoctor takes an imported DataRow, finds an existing
 * doctor by code (trying fallback columns for dispensing system Z), copies the row's fields onto
 * it and persists it through SmartSave. SmartSave decides between insert and update by whether the
 * id is still zero. GetDoctorFromSolreniaPatDetTable builds an unsaved Doctor from a separate OLE
 * DB connection, and PurgeNoLinkedDoctors deletes unreferenced doctors with raw SQL.
 */
namespace NorviDor.DatabaseModels {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.OleDb;
    using System.Data.Odbc;

    using Castle.ActiveRecord;
    using Castle.ActiveRecord.Queries;
    using NHibernate.Criterion;
    using NLog;

    using NorviDor.Tools;

    using Common;

    [Serializable]
    [ActiveRecord]
    public class Doctor : ActiveRecordBase {
        #region Variables
        private int _id;
        private string firstname;
        private string lastname;
        private string phone;
        private string mobile;
        private string address;

        IList patients = new ArrayList();

        private static Logger logger = LogManager.GetCurrentClassLogger();
        #endregion 
        //
        public Doctor() {
            // Every string field starts as "", so a Doctor returned without being loaded, such as
            // the early returns in GetDoctorFromSolreniaPatDetTable, has empty rather than null
            // names, phone and address.
            firstname = "";
            lastname = "";
            phone = "";
            mobile = "";
            address = "";
        }

        public string id {
            get;
            set;
        }

        /// <summary>
        /// With an Assigned key, NHibernate does not generate the docId value, so SmartSave must
        /// set _id before CreateAndFlush.
        /// </summary>
        [PrimaryKey(PrimaryKeyType.Assigned, "docId")]
        public int Id { 
            get {
                return this._id;
            }

            set {
                this._id = value;
            }
        }

        [Property]
        public string Lastname {
            get {
                return this.lastname;
            }

            set {
                this.lastname = value;
            }
        }

        [Property]
        public string Firstname {
            get {
                return this.firstname;
            }

            set {
                this.firstname = value;
            }
        }

        
        [Property]
        public string Phone {
            get {
                // Phone, Mobile and Address return "" for a null field, for example after loading
                // a row whose column is null. Lastname and Firstname do not do this.
                if (this.phone == null) return "";
                return this.phone;
            }

            set {
                this.phone = value;
            }
        }

        [Property]
        public string Mobile {
            get {
                if (this.mobile == null) return "";
                return this.mobile;
            }

            set {
                this.mobile = value;
            }
        }

        [Property]
        public string Address {
            get {
                if (this.address == null) return "";
                return this.address;
            }

            set {
                this.address = value;
            }
        }
        [Property]
        public string ExternalCode {
            get;
            set;
        }

        [Property("PBS_APPROVAL", Length=50)]
        public string PBSApprovalNumber { get; set; }

        [Property("UPLOADPHARMACYID")]
        public Guid PharmacyGuid { get; set; }

        [Property]
        public string Email { get; set; }

        [Property]
        public string OutOfHours { get; set; }

        [Property("LAST_UPDATE")]
        public DateTime? LastUpdate { get; set; }

        /// <summary>
        /// Update and Insert are false, so NHibernate only reads this column from the database and
        /// never writes it.
        /// </summary>
        [Property("RowVersion", Update = false, Insert = false)]
        protected byte[] rowVersion { get; set; }

        /// <summary>
        /// Exposes the loaded row version as Base64 text. It returns null for a Doctor that was
        /// never loaded from the database.
        /// </summary>
        public string RowVersion {
            get {
                if (rowVersion != null)
                    return Convert.ToBase64String(this.rowVersion);
        
        return null;
            }
        }

        #region Methods

        /// <summary>
        /// Gives "Lastname, Firstname", or only the last name when the first name is blank after
        /// trimming. For example, "Smith" and "  " give "Smith". The Utils.ToZ results are written
        /// back into the fields before formatting.
        /// </summary>
        public override string ToString() {
            firstname = Tools.Utils.ToZ(firstname);
            lastname = Tools.Utils.ToZ(lastname);

            if (firstname.Trim().Length > 0)
                return string.Format("{0}, {1}", lastname, firstname);
            else
                return string.Format("{0}", lastname);
        }

        #region ActiveRecord Specific Things

        /// <summary>
        /// Passing false makes Castle return null instead of throwing when no row has this id.
        /// </summary>
        public static Doctor FindByID(int id) {
            return (Doctor)ActiveRecordBase.FindByPrimaryKey(typeof(Doctor), id, false);
        }

        /// <summary>
        /// Sorted ascending by last name, with first name breaking ties.
        /// </summary>
        public static Doctor[] FindAll() {
            return (Doctor[])ActiveRecordBase.FindAll(typeof(Doctor),
                new Order[] { Order.Asc("Lastname"), Order.Asc("Firstname") });
        }

        /// <summary>
        /// Exact, case-sensitive-as-the-database match on Lastname only, with no ordering.
        /// </summary>
        public static Doctor[] FindByName(string name) {
            return (Doctor[])ActiveRecordBase.FindAllByProperty(typeof(Doctor), "Lastname", name);
        }

        /// <summary>
        /// Both names must match as case-insensitive prefixes. For example, "jo" and "sm" find John
        /// Smith but not John Osmond.
        /// </summary>
        public static Doctor[] FindByFirstNameAndLastName(string firstName, string lastName) {
            return (Doctor[])ActiveRecordBase.FindAll(typeof(Doctor),
                Restrictions.And(
                    Restrictions.Like("Firstname", firstName, MatchMode.Start).IgnoreCase(),
                    Restrictions.Like("Lastname", lastName, MatchMode.Start).IgnoreCase()));
        }

        /// <summary>
        /// Same prefix match as the two-argument overload, restricted to doctors uploaded for the
        /// given pharmacy.
        /// </summary>
        public static Doctor[] FindByFirstNameAndLastName(string firstName, string lastName, Guid pharmacyGuid) {
            return (Doctor[])ActiveRecordBase.FindAll(typeof(Doctor),
                Restrictions.And(
                        Restrictions.And(
                            Restrictions.Like("Firstname", firstName, MatchMode.Start).IgnoreCase(),
                            Restrictions.Like("Lastname", lastName, MatchMode.Start).IgnoreCase()),
                        Restrictions.Eq("PharmacyGuid", pharmacyGuid)));
        }

        /// <summary>
        /// The text may occur anywhere in either name. For example, "mit" matches a last name
        /// "Smith" or a first name "Mitchell". Results are ordered like FindAll.
        /// </summary>
        public static Doctor[] FindByFirstNameOrLastName(string name) {
            return (Doctor[])ActiveRecordBase.FindAll(typeof(Doctor),
                new Order[] { Order.Asc("Lastname"), Order.Asc("Firstname") },
                Restrictions.Or(
                            Restrictions.Like("Firstname", name, MatchMode.Anywhere).IgnoreCase(),
                            Restrictions.Like("Lastname", name, MatchMode.Anywhere).IgnoreCase())
                );
        }
        

        /// <summary>
        /// Exact match on code and pharmacy. SaveDoctor uses only the first element of the result.
        /// </summary>
        public static Doctor[] FindByExternalCode(string externalCode, Guid pharmacyGuid) {
            return (Doctor[])ActiveRecordBase.FindAll(typeof(Doctor),
                Restrictions.And(
                    Restrictions.Eq("ExternalCode", externalCode),
                    Restrictions.Eq("PharmacyGuid", pharmacyGuid)));
        }

        public static Doctor[] FindByPharmacyGuid(Guid pharmacyGuid) {
            return (Doctor[])ActiveRecordBase.FindAll(typeof(Doctor),
                    Restrictions.Eq("PharmacyGuid", pharmacyGuid));
        }

        #endregion

        public string Fullname
        {
            // Trimmed so that an empty first name gives "Smith" rather than " Smith".
            get { return string.Format("{0} {1}", Utils.ToZ(firstname), Utils.ToZ(lastname)).Trim(); }
        }

        public int SmartSave()
        {
            // Stamped in UTC on every save, before either the insert or the update.
            LastUpdate = DateTime.UtcNow;
            
            // A zero id marks a doctor that was never saved. A new id comes from KeyKeeper under
            // KEY_DOCTOR, and CreateAndFlush writes the row immediately. Any non-zero id leads to
            // an update, whether or not that row exists.
            if (_id == 0){
                _id = KeyKeeper.GetNextID(Consts.KEY_DOCTOR);
                base.CreateAndFlush();
            }
            else{
                base.UpdateAndFlush();
            }
            return _id;
        }

        public static bool IsExistingID(int id)
        {
            bool isMatch = false;
            // Selects only ids, so a match is any result with at least one row.
            string hql = string.Format("select p.Id from Doctor p where p.Id = {0}", id);
            SimpleQuery<object> q = new SimpleQuery<object>(typeof(Doctor), hql);
            if (q.Execute().Length > 0)
            {
                isMatch = true;
            }
            return isMatch;
        }

        /// <param name="fredpakconn">in case: fredpakconn==null or fredpakconn.state ! = open;
        /// return an instance created by the constructor, with all string fields assigned to ""</param>
        public static Doctor GetDoctorFromSolreniaPatDetTable(OleDbConnection fredpakconn, int solreniaPatNumber)
        {
            Doctor d = new Doctor();
            // When the connection is null or not open, the empty, unsaved Doctor with Id 0 is
            // returned.
            if (fredpakconn == null || fredpakconn.State != ConnectionState.Open) return d;

            string cmdText = string.Format(@"SELECT PDDOCTOR, DOCPHNO
                FROM PATDET WHERE PDNUMBER = {0}", solreniaPatNumber);

            OleDbCommand cmd = fredpakconn.CreateCommand();
            cmd.CommandText = cmdText;
            OleDbDataReader rdr = cmd.ExecuteReader();
            // Only the first row is read. The whole PDDOCTOR value goes into Lastname and DOCPHNO
            // goes into Phone. With no row, the empty Doctor is returned.
            if (rdr.Read())
            {
                d.Lastname = Utils.ToZ(rdr, 0);
                d.Phone = Utils.ToZ(rdr, 1);
            }
            rdr.Close();
            rdr.Dispose();
            cmd.Dispose();

            return d;
        }

        /// <summary>
        /// In IOSS all doctors are those in temporary table, which have no linked patients.
        /// </summary>
        public static void PurgeNoLinkedDoctors()
        {
            try
            {
                IDbCommand cmd = Utils.GetConnection().CreateCommand();

                // Executed directly as SQL on the connection, not through NHibernate. The left
                // join leaves PATID null only for doctors that no patient references through
                // either DOC_PATID or DOC_PATID2, so only those are deleted.
                string hql = @"delete d from DOCTOR d  left join  PATIENT p on p.DOC_PATID = d.DOCID or p.DOC_PATID2 = d.DOCID where p.PATID is null";

                cmd.CommandText = hql;
                cmd.ExecuteNonQuery();
                cmd.Dispose();
            }
            catch (Exception)
            {                
                throw;
            }

        }

        public static Doctor SaveDoctor(string drCode, DataRow row, Guid pharmacyGuid, DispensingSystem? dispensingSystem = null)
        {
            // Returns null when the row is missing, or when the code is empty and no dispensing
            // system was given.
            if ((string.IsNullOrEmpty(drCode) && !dispensingSystem.HasValue)|| row == null) return null;

            Doctor dr = null;
            try
            {
                #region Doctor
                Doctor[] drs = FindByExternalCode(drCode, pharmacyGuid);
                if (drs != null && drs.Length > 0)
                    dr = drs[0];
                else
                {
                    // Zdispense: 1, doctor prescriber type, not the real doctor code.
                    if(dispensingSystem == DispensingSystem.Z)
                    {
                        logger.Info("SaveDoctorbyZDipense: " + Utils.ToZ(row, "DRPRESCTYP") + "," + Utils.ToZ(row, "DOCTORID"));
                        // For system Z, the DRPRESCTYP value is tried as the external code first,
                        // then the DOCTORID value.
                        drs = FindByExternalCode(Utils.ToZ(row, "DRPRESCTYP"), pharmacyGuid);
                        if (drs != null && drs.Length > 0)
                            dr = drs[0];
                        else
                        {
                            // try to get from docterId
                            drs = FindByExternalCode(Utils.ToZ(row, "DOCTORID"), pharmacyGuid);
                            if (drs != null && drs.Length > 0)
                                dr = drs[0];
                        }
                    }
                }

                // drs holds the result of the last lookup attempted. If it is empty, a new Doctor
                // with Id 0 is created, so SmartSave will insert it.
                if (drs == null || drs.Length == 0) dr = new Doctor();

                // ExternalCode is overwritten with the row's DRCODE even when the match came
                // through DRPRESCTYP or DOCTORID.
                dr.ExternalCode = Utils.ToZ(row, "DRCODE");
                dr.Lastname = Utils.ToZ(row, "DRSNAME");
                dr.Firstname = Utils.ToZ(row, "DRFNAME");
                string state = Utils.ToZ(row, "DRSTATE");
                // The address parts are joined with single spaces, and the state is included only
                // when it is non-empty. For example, "1 Main St", "Town", "" and "2000" give "1
                // Main St Town 2000".
                if (string.IsNullOrEmpty(state))
                    dr.Address = string.Format("{0} {1} {2}", Utils.ToZ(row, "DRADDRESS"), Utils.ToZ(row, "DRSUBURB"), Utils.ToZ(row, "DRPOSTCODE")).Trim();
                else
                    dr.Address = string.Format("{0} {1} {2} {3}", Utils.ToZ(row, "DRADDRESS"), Utils.ToZ(row, "DRSUBURB"), state, Utils.ToZ(row, "DRPOSTCODE")).Trim();
                dr.Phone = Utils.ToZ(row, "DRPHONENO");
                dr.Mobile = Utils.ToZ(row, "DRMOBILE");
                dr.PBSApprovalNumber = Utils.ToZ(row, "DRPRESCNO");
                dr.Email = Utils.ToZ(row, "DREMAIL");
                dr.PharmacyGuid = pharmacyGuid;

                // deal with strange cases in which both firstname and lastname are given in column lastname
                if (string.IsNullOrEmpty(dr.Lastname) && !string.IsNullOrEmpty(dr.Firstname))
                {
                    // For example, Lastname "" and Firstname "John Smith" become Lastname "John
                    // Smith" and Firstname "".
                    dr.Lastname = dr.Firstname;
                    dr.Firstname = string.Empty;
                }
                // Inserts or updates depending on whether a match was found, and stamps
                // LastUpdate.
                dr.SmartSave();
                    #endregion
            }
            catch (Exception ex)
            {
                // Any failure during lookup or save is logged and turned into a null result, so
                // callers see the same value as for rejected input.
                logger.Error(ex);
                dr = null;
            }

            return dr;
        }

        /// <summary>
        /// Temporal IOSS related method. 
        /// The doctor table  may contain many duplicate records.
        /// When load patient, fix different doctor id.
        /// </summary>
        /// <returns></returns>
        public static Doctor[] GetDoctors()
        {
            // Loads every doctor with no filter and no ordering.
            return
                (Doctor[])
                ActiveRecordBase.ExecuteQuery(
                    new SimpleQuery(typeof(Doctor), "from Doctor d"));
        }

        #endregion
    }
}
