using System;
using System.Linq;
using System.Text;

using Castle.ActiveRecord;
using NHibernate.Criterion;
using NLog;

namespace NorviDor.DatabaseModels
{
    /// <summary>
    /// Pharmacy record. Its PPP and DoseAid settings are held in a separate PharmacySettings row,
    /// with the older byte columns on this table used as a fallback.
    /// </summary>
    [Serializable]
    [ActiveRecord]
    public class Pharmacy : ActiveRecordBase
    {
        /// <summary>
        /// Construct PPP instance
        /// </summary>
        public Pharmacy()
        {
            // This is for a new Entity Set
            this.ID = 0;
            // Text fields start empty rather than null. Email, State and the licence key stay
            // null.
            this.Name = ""; 
            this.Phone = "";
            this.PharmacyID = "";
            this.ApprovalNumber = "";
            this.Address = "";
            this.Fax = string.Empty;
        }

        #region Properties

        /// <summary>
        /// Obsolete
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// PK:  Assigned from the key keeper
        /// </summary>
        [PrimaryKey(PrimaryKeyType.Assigned)]
        public int ID { get; set; }
        
        /// <summary>
        /// Pharmacy Name
        /// </summary>
        [Property(Length = 250)]
        public string Name { get; set; }

        /// <summary>
        /// Phone
        /// </summary>
        [Property(Length = 20)]
        public string Phone { get; set; }

        /// <summary>
        /// Pharmacy ID
        /// </summary>
        [Property("PHARMACY_ID", Length = 4)]
        public string PharmacyID { get; set; }
        
        /// <summary>
        /// Pharmacy approval number
        /// </summary>
        [Property("APPROVAL_NUMBER", Length = 100)]
        public string ApprovalNumber { get; set; }

        /// <summary>
        /// Pharmacy Licence Key
        /// </summary>
        [Property(Length = 50)]
        public string PractiCountLicenceKey { get; set; }

        /// <summary>
        /// Address
        /// </summary>
        [Property(Length = 1024)]
        public string Address { get; set; }

        /// <summary>
        /// Pharmacy's Identity [Unique to direct messaging]
        /// </summary>
        [Property("UPLOADGUID")]
        public System.Guid PharmacyGuid { get; set; }

        /// <summary>
        /// Pharmacy Fax
        /// </summary>
        [Property(Length = 32)]
        public string Fax { get; set; }
        
        /// <summary>
        /// Pharmacy Email
        /// </summary>
        [Property(Length = 32)]
        public string Email { get; set; } //Email can be used for GP.

        public string PPPSettingsJson
        {
            get
            {
                // Every read queries the settings table. The settings row wins. Without it, the
                // getter falls back to the PPP_CONFIG bytes, then to the text last given to the
                // setter.
                PharmacySettings _pppSettings = PharmacySettings.FindByPharmacy(this);

                if (_pppSettings == null)
                {
                    if (this.PPPSettings != null)
                    {
                        System.Text.Encoding enc = System.Text.Encoding.GetEncoding("utf-8");
                        // When no text is pending, caching the decoded text here means a later
                        // SmartSave copies it into the settings row.
                        string stored = enc.GetString(this.PPPSettings);
                        if (string.IsNullOrEmpty(this.pppSettingsJson))
                        {
                            this.pppSettingsJson = stored;
                        }
                        return stored;
                    }

                    if (!string.IsNullOrEmpty(this.pppSettingsJson))
                    {
                        return this.pppSettingsJson;
                    }
                
                    return string.Empty;
                }

                // When a settings row exists but holds no PPP data, falls back to PPP_CONFIG, as
                // the DoseAid getter does.
                if (_pppSettings.PPPSettingsJson != null)
                {
                    System.Text.Encoding enc = System.Text.Encoding.GetEncoding("utf-8");
                    this.pppSettingsJson = enc.GetString(_pppSettings.PPPSettingsJson);
                    return this.pppSettingsJson;
                }

                if (this.PPPSettings != null)
                {
                    System.Text.Encoding enc = System.Text.Encoding.GetEncoding("utf-8");
                    string stored = enc.GetString(this.PPPSettings);
                    if (string.IsNullOrEmpty(this.pppSettingsJson))
                    {
                        this.pppSettingsJson = stored;
                    }
                    return stored;
                }

                return string.Empty;
            }

            set
            {
                // Only caches the text. Nothing is stored until SmartSave.
                pppSettingsJson = value;
            }
        }

        string pppSettingsJson = string.Empty;

        /// <summary>
        /// Length int.MaxValue makes the column map as maximum-sized binary.
        /// </summary>
        [Property("PPP_CONFIG", Length = int.MaxValue)] // max - 2 GB
        public byte[] PPPSettings { get; set; }

        /// <summary>
        /// Client ID for Safescript EMMA APIs
        /// </summary>
        [Property("EMMA_EXTERNAL_CLIENT_ID", Length = 50)]
        public string EmmaExternalClientId { get; set; }

        public string DoseAidSettingsJson
        {
            get
            {
                // Same order as PPPSettingsJson, but it also falls back to the DOSEAID_CONFIG
                // bytes when the settings row has no DoseAid data.
                PharmacySettings _pppSettings = PharmacySettings.FindByPharmacy(this);
                if (_pppSettings == null)
                {
                    if (this.DoseAidSettings != null)
                    {
                        System.Text.Encoding enc = System.Text.Encoding.GetEncoding("utf-8");
                        this.doseAidSettingsJson = enc.GetString(this.DoseAidSettings);
                        return this.doseAidSettingsJson;
                    }

                    if (!string.IsNullOrEmpty(this.doseAidSettingsJson))
                    {
                        return this.doseAidSettingsJson;
                    }

                    return string.Empty;                    
                }

                if (_pppSettings.DoseAidSettingsJson != null)
                {
                    System.Text.Encoding enc = System.Text.Encoding.GetEncoding("utf-8");
                    this.doseAidSettingsJson = enc.GetString(_pppSettings.DoseAidSettingsJson);

                    return this.doseAidSettingsJson;
                }

                if (this.DoseAidSettings != null)
                {
                    System.Text.Encoding enc = System.Text.Encoding.GetEncoding("utf-8");
                    this.doseAidSettingsJson = enc.GetString(this.DoseAidSettings);
                
                    return this.doseAidSettingsJson;
                }

                return string.Empty;
            }

            set
            {
                doseAidSettingsJson = value;
            }
        }

        string doseAidSettingsJson = string.Empty;

        /// <summary>
        /// DoseAid settings. Example: How it should visually present in a cassette. Not to be confused with DoseAid database connection string.
        /// </summary>
        [Property("DOSEAID_CONFIG")]
        public byte[] DoseAidSettings { get; set; }

        /// <summary>
        /// Last time the setting was updated on database
        /// </summary>
        [Property("LAST_UPDATE")]
        public DateTime? LastUpdate { get; set; }

        private PharmacySettings _pharmacySettings = null;

        public PharmacySettings PharmacySettings {
            get {
                return _pharmacySettings;
            }
            set { _pharmacySettings = value; }
        }

        #endregion

        /// <summary>
        /// Create / Update - Smart enough to determine when to update or create.
        /// Note:  Returned generated ID is asigned to member variable ID as well
        /// </summary>
        public int SmartSave()
        {
            // Set before the insert or update so the timestamp is saved with the row.
            LastUpdate = DateTime.UtcNow;
            if (this.ID == 0)
            {
                // This is for a new Entity set
                this.ID = KeyKeeper.GetNextID(Tools.Consts.KEY_PHARMACY);
                CreateAndFlush();
            }
            else
            {
                UpdateAndFlush();
            }

            // overwrite SetContent: Because sometimes this method is called without updating PPP, DA Settings.
            var pharmacySetting = PharmacySettings.FindByPharmacy(this);
            // When the settings attached here are older than those in the database, the cached
            // JSON is not written over them. The pharmacy row itself is already saved at this
            // point.
            if (PharmacySettings != null && pharmacySetting != null && PharmacySettings.LastUpdate < pharmacySetting.LastUpdate) {
                return this.ID;
            }

            // An empty string leaves the stored value unchanged.
            if (!string.IsNullOrEmpty(pppSettingsJson)) {
                if (pharmacySetting == null) {
                    pharmacySetting = new PharmacySettings { Pharmacy = this, LastUpdate = DateTime.UtcNow };
                }
                var encode = System.Text.Encoding.GetEncoding("utf-8");
                pharmacySetting.PPPSettingsJson = encode.GetBytes(pppSettingsJson);
            }

            if (!string.IsNullOrEmpty(doseAidSettingsJson)) {
                if (pharmacySetting == null) {
                    pharmacySetting = new PharmacySettings { Pharmacy = this, LastUpdate = DateTime.UtcNow };
                }
                var encode = System.Text.Encoding.GetEncoding("utf-8");
                pharmacySetting.DoseAidSettingsJson = encode.GetBytes(doseAidSettingsJson);
            }

            // The settings row is saved after the pharmacy so the pharmacy already has its key.
            if (pharmacySetting != null) {
                this.PharmacySettings = pharmacySetting;
                pharmacySetting.SmartSave();
            }

            return this.ID;
        }
        
        /// <summary>
        /// First pharmacy record
        /// </summary>
        public static Pharmacy First()
        {
            // Note:  Always Use only the first pharmacy record as assumed there is 
            // no more than one
            return (Pharmacy)FindFirst(typeof(Pharmacy));
        }

        /// <summary>
        /// Supplied pharmacy ID
        /// </summary>
        public static Pharmacy FindById(string pharmacyId)
        {
            // Returns null when no pharmacy has this ID.
            return (Pharmacy)FindFirst(typeof(Pharmacy), Restrictions.Eq("PharmacyID", pharmacyId));
        }

        /// <summary>
        /// Find by uploadGUID
        /// </summary>
        /// <param name="pharmacyGuid"></param>
        /// <returns></returns>
        public static Pharmacy FindByGuid(System.Guid pharmacyGuid)
        {
            // Returns null when no pharmacy has this GUID.
            return (Pharmacy)FindFirst(typeof(Pharmacy), Restrictions.Eq("PharmacyGuid", pharmacyGuid));
        }

        /// <summary>
        /// Hope not to use this method...
        /// </summary>
        /// <returns></returns>
        public static Pharmacy[] FindAll()
        {
            return (Pharmacy[])FindAll(typeof(Pharmacy));
        }

        /// <summary>
        /// To String
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// The database maintains this column, so NHibernate never inserts or updates it.
        /// </summary>
        [Property("RowVersion", Update=false, Insert=false)]
        protected byte[] rowVersion { get; set; }

        public string RowVersion
        {
            get
            {
                if (this.rowVersion != null)
                {
                    // Base64 text of the row version. Null until the value has been loaded from
                    // the database.
                    return Convert.ToBase64String(this.rowVersion);
                }
                return null;
            }
        }

        [Property("STATE", Length = 10)]
        public string State { get; set; }
    }
}
