using System;
using System.Data;
using Castle.ActiveRecord;
using NHibernate.Criterion;
using NLog;
using NorviDor.Tools;

namespace NorviDor.DatabaseModels
{
    /// <summary>
    /// Tracking log entry
    /// </summary>
    [ActiveRecord("TRACKER_LOG")]
    public class TrackerLog:ActiveRecordBase
    {
        private static Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private int id;
        /// <summary>
        /// Primary Key
        /// </summary>
        [PrimaryKey(PrimaryKeyType.Native, "TRACKER_LOG_ID")]
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        private DateTime date;

        /// <summary>
        /// Date de tracking
        /// </summary>
        [Property("TRACKER_DATE")]
        public DateTime Date
        {
            get { return date; }
            set { date = value; }
        }
        private string  note;
        /// <summary>
        /// Note
        /// </summary>
        [Property("TRACKER_NOTE", Length = 1024)]
        public string Note
        {
            get { return note; }
            set { note = value; }
        }
        /// <summary>
        /// Finding all entries within a period, newest first
        /// </summary>
        /// <param name="fromDate">Start of the period</param>
        /// <param name="toDate">End of the period</param>
        public static TrackerLog[] FindAll(DateTime fromDate, DateTime toDate)
        {


            // The period is inclusive at both ends, and ordering by Id descending stands in for
            // newest first because identity keys grow with insertion.
            return (TrackerLog[])FindAll(typeof(TrackerLog), new Order[] { Order.Desc("Id")} , new ICriterion[] 
            {
		        Restrictions.Ge("Date", fromDate),
                Restrictions.Le("Date", toDate)               
	        });
        }
        /// <summary>
        /// Logging Execution
        /// </summary>
        /// <param name="note">Text of the entry</param>
        public static void AddLog(string note)
        {
            logger.Info(note);
            // Plain SQL instead of ActiveRecord: the row gets only date and note, so
            // TRACKER_LOG_ID is filled by the database (an identity key).
            IDbCommand cmd = Utils.GetConnection().CreateCommand();
            cmd.CommandText = @"INSERT INTO TRACKER_LOG (TRACKER_DATE, TRACKER_NOTE) 
                VALUES (@P1, @P2)";
            // The entry is stamped with the local clock at insert time, not with a caller-supplied
            // date.
            cmd.Parameters.Add(Common.IDbUtils.CreateParameter(cmd, "@P1",DateTime.Now));
            cmd.Parameters.Add(Common.IDbUtils.CreateParameter(cmd, "@P2", note));
            // If the insert throws, the command is left undisposed and the exception reaches the
            // caller, although the note was already written to NLog.
            cmd.ExecuteNonQuery();
            cmd.Dispose();
        }
        /// <summary>
        /// Clearing old tracking files. 
        /// </summary>
        public static void ClearLog()
        {
            // Clearing is best effort: any failure is logged and swallowed, so the caller never
            // learns whether rows were removed.
            try
            {
                IDbCommand cmd = Utils.GetConnection().CreateCommand();
                cmd.CommandText = @"DELETE FROM TRACKER_LOG WHERE TRACKER_DATE < @P1";
                // Entries strictly older than thirty days before now go; run at 10:00 on day 31,
                // an entry from day 1 at 09:59 is deleted, one at 10:00 is kept.
                cmd.Parameters.Add(Common.IDbUtils.CreateParameter(cmd, "@P1", DateTime.Now.AddDays(-30)));
                cmd.ExecuteNonQuery();
                cmd.Dispose();
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }
    }
}
