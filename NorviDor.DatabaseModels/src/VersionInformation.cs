/*
 * Keeps one row per computer with the application version, role, local IP and last login time.
 * Record finds the row by machine name or creates one, updates it and saves it through SmartSave.
 * It logs any error instead of throwing it.
 */
using Castle.ActiveRecord;
using NHibernate.Criterion;
using NHibernate.Linq;
using NLog;
using NorviDor.Tools;
using System;
using System.Linq;

namespace NorviDor.DatabaseModels
{
    [ActiveRecord(Table = "VERSION_INFORMATION")]
    public class VersionInformation : ActiveRecordBase
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        [PrimaryKey(Castle.ActiveRecord.PrimaryKeyType.Assigned,"ID")]
        public int ID { get; set; }

        [Property("COMPUTER_NAME")]
        public string ComputerName { get; set; }

        [Property("APP_VERSION")]
        public string AppVersion { get; set; }

        [Property("LOCAL_IP")]
        public string LocalIP { get; set; }

        [Property("LAST_LOGIN")]
        public DateTime LastLogin { get; set; }

        [Property("ROLE")]
        public string Role { get; set; }

        public int SmartSave()
        {
            if (ID == 0)
            {
                ID = KeyKeeper.GetNextID(Consts.KEY_VERSION_INFORMATION);
                CreateAndFlush();
            }
            else
            {
                UpdateAndFlush();
            }
            return ID;
        }

        public static void Record(string appVersion, string role)
        {
            try
            {
                // The machine name is the lookup key, so runs from the same computer update one
                // row.
                var cName = System.Environment.MachineName;
                var ip = Utils.GetLocalIPAddress();
                var v = GetByComputerName(cName);
                if (v == null)
                {
                    v = new VersionInformation();
                    v.ComputerName = cName;
                    // The IP is set only on a new row, so an existing row keeps the address seen
                    // when it was created.
                    v.LocalIP = ip;
                }
                v.AppVersion = appVersion;
                v.LastLogin = DateTime.Now;
                v.Role = role;
                v.SmartSave();
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the caller carries on even when the write
                // fails.
                logger.Error(ex);
            }
        }

        public static VersionInformation[] FindAll()
        {
            return (VersionInformation[])ActiveRecordBase.FindAll(typeof(VersionInformation));
        }

        public static VersionInformation GetByComputerName(string name)
        {
            // Queries through the current NHibernate session with LINQ, and returns null when no
            // row has that name.
            var session = Utils.GetCurrentSession();
            return session.Query<VersionInformation>().FirstOrDefault(x => x.ComputerName == name);
        }
    }
}
