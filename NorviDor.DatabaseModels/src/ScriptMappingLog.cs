/*
 * Logs each mapping a user makes from a script drug code to a MyDA drug code, with the time, in
 * SCRIPT_MAPPING_LOG. Read-only properties turn the codes and the user id into display text
 * through Drug.FindByCodeCaching and User.FindByIdCaching. The Drug objects they find are kept in
 * fields, so each code is looked up once per instance. AddLog creates a row stamped with local
 * time, and FindLogs returns the rows in a date range, newest first.
 */
using Castle.ActiveRecord;
using NHibernate.Criterion;
using NorviDor.Tools;
using System;

namespace NorviDor.DatabaseModels
{
    [ActiveRecord(Table = "SCRIPT_MAPPING_LOG")]
    public class ScriptMappingLog : ActiveRecordBase
    {
        [PrimaryKey(Castle.ActiveRecord.PrimaryKeyType.Assigned, "LOG_ID")]
        public int ID { get; set; }

        [Property("RECORD_TIME")]
        public DateTime RecordTime { get; set; }

        [Property("SCRIPT_DRUG_CODE")]
        public string ScriptDrugCode { get; set; }

        [Property("MYDA_DRUG_CODE")]
        public string MyDADrugCode { get; set; }
        
        [Property("USER_ID")]
        public int UserId { get; set; }
              
        public ScriptMappingLog()
        {

        }

        /// <summary>
        /// Shared by ScriptDrugName and ScriptDrugPackSize: whichever is read first loads the drug,
        /// and the other reuses it. When no drug is found the field stays null, so each later read
        /// repeats the lookup.
        /// </summary>
        private Drug scriptDrug;
        public string ScriptDrugName
        {
            get
            {
                if (scriptDrug == null)
                {
                    // Returns an empty string, not null, when the code has no matching drug.
                    scriptDrug = Drug.FindByCodeCaching(ScriptDrugCode);
                    if (scriptDrug != null)
                        return scriptDrug.LongName;
                    else
                        return string.Empty;
                }
                else
                    return scriptDrug.LongName;
            }
        }
        
        public string ScriptDrugPackSize
        {
            get
            {
                if (scriptDrug == null)
                {
                    scriptDrug = Drug.FindByCodeCaching(ScriptDrugCode);
                    if (scriptDrug != null)
                        return scriptDrug.PackSize.ToZ();
                    else
                        return string.Empty;
                }
                else
                    return scriptDrug.PackSize.ToZ();
            }
        }
        
        /// <summary>
        /// Plays the same role for the MyDA code as scriptDrug does for the script code.
        /// </summary>
        private Drug mydaDrug;
        public string MyDADrugName
        {
            get
            {
                if (mydaDrug == null)
                {
                    mydaDrug = Drug.FindByCodeCaching(MyDADrugCode);
                    if (mydaDrug != null)
                        return mydaDrug.LongName.ToZ();
                    else
                        return string.Empty;
                }
                else
                    return mydaDrug.LongName.ToZ();
            }
        }
        
        public string MyDADrugPackSize
        {
            get
            {
                if (mydaDrug == null)
                {
                    mydaDrug = Drug.FindByCodeCaching(MyDADrugCode);
                    if (mydaDrug != null)
                        return mydaDrug.PackSize.ToZ();
                    else
                        return string.Empty;
                }
                else
                    return mydaDrug.PackSize.ToZ();
            }
        }
        
        /// <summary>
        /// Not cached on the instance: each read calls User.FindByIdCaching again and falls back to
        /// an empty string.
        /// </summary>
        public string UserName
        {
            get
            {
                var user = User.FindByIdCaching(UserId);
                if (user != null)                
                    return user.FullName;
                else
                    return string.Empty;
            }
        }
        
        /// <summary>
        /// New rows (ID zero) get a KeyKeeper key and are inserted, and others are updated; both
        /// flush at once.
        /// </summary>
        public int SmartSave()
        {
            if (ID == 0)
            {
                ID = KeyKeeper.GetNextID(Consts.KEY_MAPPING_LOG);
                CreateAndFlush();
            }
            else
            {
                UpdateAndFlush();
            }
            return ID;
        }

        /// <summary>
        /// Passes the bounds through ToStartOfDay and ToEndOfDay before the between test, and
        /// orders the result by RecordTime descending.
        /// </summary>
        public static ScriptMappingLog[] FindLogs(DateTime dtFrom, DateTime dtTo)
        {
            return (ScriptMappingLog[])FindAll(typeof(ScriptMappingLog), new Order[] { Order.Desc("RecordTime") },
                           Restrictions.Between("RecordTime", dtFrom.ToStartOfDay(), dtTo.ToEndOfDay()));
        }

        public static void AddLog(string scriptDrugCode, string mydaDrugCode, int userId)
        {
            var newLog = new ScriptMappingLog() { ScriptDrugCode = scriptDrugCode, MyDADrugCode = mydaDrugCode, UserId = userId, RecordTime = DateTime.Now };
            newLog.SmartSave();
        }
    }
}
