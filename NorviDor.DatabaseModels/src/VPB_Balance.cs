/*
 * Maps the vpb_balance table, one row per patient and drug code holding a running pill balance, a
 * weekly quantity and a new-script flag, and keeps it in step with VPB_History. Most reads go
 * through FindByPatientNumberDrugCode, which first runs UpdateBalance to rewrite BALANCE_QTY as
 * the sum of history QTY from the newest overwrite or import row onwards. Writers add a history
 * quantity to a stored balance, set the weekly quantity and flag, or move a balance between drug
 * codes for code changes, swaps and merges while logging paired history transactions. Batch
 * methods load the matching rows in one native SQL query and end with
 * UpdateBalancesByListVPB_History, which redoes that history sum for every pair. New rows get
 * their key from KeyKeeper through SmartSave.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Castle.ActiveRecord;
using NHibernate;
using NHibernate.SqlCommand;
using NHibernate.Criterion;
using NorviDor.Tools;
using System.Windows.Forms;
using Castle.ActiveRecord.Queries;
using System.Data.SqlClient;
using Common.Models;
using NLog;
using System.Data;
using System.Diagnostics;
using System.Data.OleDb;
using System.Data.Common;
using Newtonsoft.Json;

namespace NorviDor.DatabaseModels
{
    /// <summary>
    /// The object model for the database table vpb_balance.
    /// </summary>
    [Serializable,ActiveRecord]
    public class VPB_Balance : ActiveRecordBase
    {
        #region Logger
        /// <summary>
        /// Shared NLog logger; the two balance recomputations write their exceptions here instead
        /// of throwing them to the caller.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();
        #endregion
        
        /// <summary>
        /// Object property for <c>Id</c>.
        /// </summary>
       [PrimaryKey(generator: PrimaryKeyType.Assigned, Column = "VPB_BALANCE_ID")]
        public int Id
        {get; set;}
        
        /// <summary>
        /// Object property for the database column Pat_num (INT NOT NULL).
        /// </summary>
        /// <DBInfo>
        /// <para>
        /// Database Column name is 
        /// <c>Pat_num</c> (INT NOT NULL)
        /// </para>
        /// </DBInfo>
        [Property("PAT_NUM")]
        public int PatientNumber
        {
            // Patient number; together with DrugCode it is the pair that every lookup and batch
            // update in this class keys on.
            get; set;
        }
        
        /// <summary>
        /// Object property for the database column Drug_code (VARCHAR(50) NOT NULL).
        /// </summary>
        /// <DBInfo>
        /// <para>
        /// Database Column name is 
        /// <c>Drug_code</c> (VARCHAR(50) NOT NULL)
        /// </para>
        /// </DBInfo>
        [Property("DRUG_CODE", Length = 50)]
        public string DrugCode
        {
            // Drug code; rows under Consts.UNKNOWN_DRUG_CODE are told apart by DrugName instead,
            // and UpdateBalance leaves those rows alone.
            get; set;
        }
        
          /// <summary>
          /// Drug name; besides display, it is a lookup key only for rows whose DrugCode is
          /// Consts.UNKNOWN_DRUG_CODE.
          /// </summary>
          [Property("DRUG_NAME", Length = 250)]
        public string DrugName { get; set; }

        /// <summary>
        /// Generic name, copied from the history, prescription or drug when a row is created; no
        /// lookup here uses it.
        /// </summary>
        [Property("GENERIC_NAME", Length = 250)]
        public string GenericName { get; set; }
        
        /// <summary>
        /// Object property for the database column Balance_qty (SMALLINT NOT NULL).
        /// </summary>
        /// <DBInfo>
        /// <para>
        /// Database Column name is 
        /// <c>Balance_qty</c> (SMALLINT NOT NULL)
        /// </para>
        /// </DBInfo>
        [Property("BALANCE_QTY")]
        public double Balance
        {
            // Running quantity, signed, so reverts and cancellations can take it below zero.
            // FindByPatientNumberDrugCode overwrites the stored value from VPB_History before it
            // loads rows.
            get; set;
        }

        /// <summary>
        /// Most writers here store this through Math.Abs, and it is compared with Balance: Balance
        /// at or below WeeklyQty sets NewScriptNeeded to 1.
        /// </summary>
        [Property("WEEKLY_QTY")]
        public double WeeklyQty { get; set; }

        /// <summary>
        /// Kept at 0 or 1 by this class under two rules: Balance &lt;= WeeklyQty in the
        /// weekly-quantity paths, and Balance &lt; 0 in the paths that add history quantities.
        /// </summary>
        [Property("NEW_SCRIPT_NEEDED")]
        public short NewScriptNeeded { get; set; }
        /// <summary>
        /// Object property for the database column Import_source (VARCHAR(50) NULL).
        /// </summary>
        /// <DBInfo>
        /// <para>
        /// Database Column name is 
        /// <c>Import_source</c> (VARCHAR(50) NULL)
        /// </para>
        /// </DBInfo>
        [Property("IMPORT_SOURCE")]
        public string ImportSource
        {
            // Import source text; FindImportedICareByPatientIdDrugCode matches it exactly against
            // "ICARE".
            get;
            set;
        }

        /// <summary>
        /// Nullable; several update methods stamp it with DateTime.Now, but
        /// ListVPB_BalanceByCodeAndPATNum does not select it, so balances built there carry null.
        /// </summary>
        [Property("LAST_UPDATE")]
        public DateTime? LastUpdate
        {
            get;
            set;
        }
        
        #region Methods

		/// <summary>
		/// Find All Method for the VPB_Balance Object
		/// </summary>
		public static VPB_Balance[] FindAll()
		{
			// Loads every row of the table as stored, without the history recomputation that
			// FindByPatientNumberDrugCode does.
			return (VPB_Balance[]) FindAll(typeof (VPB_Balance));
        }

		/// <summary>
		/// Find by Identity (Primary Key) Method for the VPB_Balance Object
		/// </summary>
		public static VPB_Balance FindById(System.Int32 id)
		{
			// Returns the row for this primary key as stored; the balance is not recomputed from
			// history.
			return (VPB_Balance) FindByPrimaryKey(typeof (VPB_Balance), id);
        }

        /// <summary>
        /// Reads one row through an HQL projection and copies its columns by position into a new,
        /// detached object; when no row matches, an empty VPB_Balance with Id 0 comes back instead
        /// of null.
        /// </summary>
        public static VPB_Balance FindVPB_BalanceById(System.Int32 id)
        {

            VPB_Balance vpb_b = new VPB_Balance();
            // The projection order must match the indexes below, 0 for Id through 8 for
            // LastUpdate; NEW_SCRIPT_NEEDED is not selected but derived.
            string hql = string.Format(@"select p.Id, p.PatientNumber,p.DrugCode ,p.DrugName, p.GenericName, p.Balance, p.WeeklyQty, p.ImportSource, p.LastUpdate   from VPB_Balance p where p.Id = {0}", id);
            SimpleQuery<object> q = new SimpleQuery<object>(typeof(VPB_Balance), hql);
            object[] objs = q.Execute();
            if (objs.Length > 0)
            {
                vpb_b.Id = Utils.ToI(((object[])objs[0])[0]);
                vpb_b.PatientNumber = Utils.ToI(((object[])objs[0])[1]);
                vpb_b.DrugCode = Utils.ToZ(((object[])objs[0])[2]);
                vpb_b.DrugName = Utils.ToZ(((object[])objs[0])[3]);
                vpb_b.GenericName = Utils.ToZ(((object[])objs[0])[4]);
                vpb_b.Balance = Utils.toD(((object[])objs[0])[5]);
                vpb_b.WeeklyQty = Utils.toD(((object[])objs[0])[6]);
                // The flag is computed here rather than read: WeeklyQty is made positive and
                // compared with Balance. Example: Balance 10 and a stored WeeklyQty of -14 give
                // WeeklyQty 14, and 10 <= 14 sets the flag to 1.
                vpb_b.NewScriptNeeded = 0;
                vpb_b.WeeklyQty = Math.Abs(vpb_b.WeeklyQty);
                if (vpb_b.Balance <= vpb_b.WeeklyQty)
                {
                    vpb_b.NewScriptNeeded = 1;
                }
                vpb_b.ImportSource = Utils.ToZ(((object[])objs[0])[7]);
                vpb_b.LastUpdate = Utils.toDT(((object[])objs[0])[8]);
              
            }
            return vpb_b;
        }

		/// <summary>
		/// Find All by Patient Number method for the VPB_Balance Object
		/// </summary>
		public static VPB_Balance[] FindByPatientNumber(System.Int32 patnum)
		{
			// Returns all drug rows of one patient as stored, with no recomputation from history.
			return (VPB_Balance[]) FindAllByProperty(typeof (VPB_Balance), "PatientNumber", patnum);
        }

        /// <summary>
        /// Recomputes BALANCE_QTY from history before the criteria query, so the rows it loads
        /// carry the fresh sum; matching on name as well is how rows under the unknown drug code
        /// are picked out. Pass false for isUpdateBalance to read the stored value.
        /// </summary>
        public static VPB_Balance[] FindByPatientNumberDrugCode(int patnum, string drugCode, string drugName, bool isUpdateBalance = true)
        {

            // The connection is used only when isUpdateBalance is true; the as-cast gives null for
            // an object that is not a DbConnection.
            var conn = Utils.GetConnection();
            if (isUpdateBalance)
            {
                UpdateBalance(conn as DbConnection, patnum, drugCode);
            }
            return (VPB_Balance[])FindAll(typeof(VPB_Balance), Restrictions.And(Restrictions.And(Restrictions.Eq("PatientNumber", patnum), Restrictions.Eq("DrugCode", drugCode)), Restrictions.Eq("DrugName", drugName)));
        }

        /// <summary>
        /// Same as the overload above without the DrugName condition, so every row of the patient
        /// and code matches; callers take index 0.
        /// </summary>
        public static VPB_Balance[] FindByPatientNumberDrugCode(int patnum, string drugCode, bool isUpdateBalance = true)
        {

            var conn = Utils.GetConnection();
            if (isUpdateBalance)
            {
                UpdateBalance(conn as DbConnection, patnum, drugCode);
            }
            return (VPB_Balance[])FindAll(typeof(VPB_Balance), Restrictions.And(Restrictions.Eq("PatientNumber", patnum), Restrictions.Eq("DrugCode", drugCode)));
        }

        /// <summary>
        /// Always recomputes first, then keeps only rows whose ImportSource is exactly ICARE; for
        /// the unknown drug code UpdateBalance returns at once and nothing is recomputed.
        /// </summary>
        public static VPB_Balance[] FindImportedICareByPatientIdDrugCode(int patId, string drugCode)
        {
            UpdateBalance(Utils.GetConnection() as DbConnection, patId, drugCode);
            return (VPB_Balance[])FindAll(typeof(VPB_Balance), Restrictions.And(Restrictions.And(Restrictions.Eq("PatientNumber", patId), Restrictions.Eq("DrugCode", drugCode)), Restrictions.Eq("ImportSource", "ICARE")));
        }



        /// <summary>
        /// Saves the Balance to the Database.  
        /// Determines wheater to use new ID or update an existing ID
        /// <pre>This should be used if you're unsure weather it's a new object or an existing object</pre>
        /// </summary>
        /// <returns>The VBP_Balance.Id for the newest object in the DB</returns>
        public int SmartSave()
        {
            // The mapping uses an assigned key, so the database does not generate one; Id 0 marks
            // an unsaved object and the next value is drawn from KeyKeeper before the insert. Any
            // nonzero Id goes down the update path, and both branches flush at once.
            if (Id == 0)
            {
                Id = KeyKeeper.GetNextID(Consts.KEY_VPB_BALANCE);
                CreateAndFlush();
            }
            else
            {
                UpdateAndFlush();
            }
            return Id;
        }


        /// <summary>
		/// Used to check so that the ID being set to new balance is not a duplicate ID
		/// </summary>
		/// <returns>True if a balance with this ID already exists in the database</returns>
		public static bool IsExistingID(int id)
		{
			// Projects only the Id column; any returned row means the id is already taken.
			string hql = string.Format("select p.Id from VPB_Balance p where p.Id = {0}", id);
			SimpleQuery<object> q = new SimpleQuery<object>(typeof(VPB_Balance), hql);
			object[] objs = q.Execute();
			return objs.Length > 0;
        }

		/// <summary>
		/// Update a user transaction for a VPB history to the 
		/// VPBBalance table as an ActiveRecord meaning the update will 
		/// be done to the DB
		/// </summary>
		/// <param name="h">The VPB History that is to be used for the update</param>
		public static void UpdateVPBBalanceToDB(VPB_History h, double weeklyQty, int userId, string importSource)
		{
            // Looks up the balance without recomputing from history (isUpdateBalance false). A
            // missing pair becomes a new row whose balance is the history quantity; an existing
            // row keeps its balance and only takes the weekly quantity, the import source and
            // possibly the flag. The history row is then stamped with the import source and user
            // and saved.
            VPB_Balance[] bals = null;
            if (h.DrugCode == Consts.UNKNOWN_DRUG_CODE) 
            {
                bals = FindByPatientNumberDrugCode(h.PatientNumber, h.DrugCode, h.DrugName, false);
            }
            else{
                bals = FindByPatientNumberDrugCode(h.PatientNumber, h.DrugCode, false);
            }
			if(bals.Length == 0)
			{
				VPB_Balance bal = new VPB_Balance();
				bal.PatientNumber = h.PatientNumber;
				bal.DrugCode = h.DrugCode;
                bal.DrugName = h.DrugName;
                bal.GenericName = h.GenericName;
				bal.Balance = h.Qty;
				bal.NewScriptNeeded = 0;
                // Example: weeklyQty -14 is stored as 14, and with h.Qty 10 the check 10 <= 14
                // sets NewScriptNeeded to 1.
                bal.WeeklyQty = Math.Abs(weeklyQty);//weekly qty is meant to be in the minus
                if (bal.Balance <= bal.WeeklyQty)
                {
                    bal.NewScriptNeeded = 1;
                }
                bal.ImportSource = importSource;
				bal.SmartSave();
			}
			else
			{
				VPB_Balance balance = bals[0];
                balance.WeeklyQty = Math.Abs(weeklyQty);//weekly qty is meant to be in the minus
                balance.ImportSource = importSource;
                // This branch can set the flag to 1 but never back to 0.
                if (balance.Balance <= balance.WeeklyQty)
                {
                    balance.NewScriptNeeded = 1;
                }
				balance.SmartSave();
			}
			h.ImportSource = importSource;
			h.UpdateUserID = userId;
            // Every history row saved through this path gets an empty PackType.
            h.PackType = string.Empty;
			h.SmartSave();
		}

        /// <summary>
        /// Search Imported VPB_Balance by list of id 
        /// </summary>
        public static List<VPB_Balance> ListVPB_BalanceByCodeAndPATNum(List<string> drugCodes, List<int> patIds)
        {
            // Each drug code is wrapped in quotes with its own quotes doubled, while patient
            // numbers go in as bare integers. The two IN lists select every combination of the
            // given patients and codes, so callers filter the result by both fields again.
            var items = drugCodes.Select(x => "'" + EscapeSqlLiteral(x) + "'").ToList();
            List<VPB_Balance> newBalances = new List<VPB_Balance>();
            var sql =
                $@"
                                        select 
                                            vb.VPB_BALANCE_ID,
                                            vb.DRUG_CODE,
                                            vb.PAT_NUM,
                                            vb.BALANCE_QTY,
                                            vb.DRUG_NAME,
                                            vb.GENERIC_NAME,
                                            vb.WEEKLY_QTY,
                                            vb.NEW_SCRIPT_NEEDED,
                                            vb.IMPORT_SOURCE
                                        From VPB_BALANCE vb 
                                        where vb.PAT_NUM IN({string.Join(",", patIds)}) and DRUG_CODE IN ({string.Join(",", items)}) ";

            // Runs the native SQL in an NHibernate session supplied by ActiveRecordMediator; each
            // result row comes back as an object[] in SELECT order.
            var list = ActiveRecordMediator<VPB_Balance>.Execute(
                delegate (ISession session, object instance)    //...the "NHibernateDelegate"
                {
                    var q = session.CreateSQLQuery(sql);
                    return q.List<object>();
                }, null //this line is the object instance with parameters from the above method parameters.
                 ) as IList<object>;

            foreach (object[] myArray in list)
            {
                VPB_Balance newBalance = new VPB_Balance();

                // Indexes follow the SELECT list: 0 id, 1 code, 2 patient, 3 balance, 4 name, 5
                // generic, 6 weekly, 7 flag, 8 source. The id is unboxed directly, so that column
                // must arrive as an Int32.
                newBalance.Id = (int)myArray[0];
                newBalance.DrugCode = Utils.ToZ(myArray[1]);
                newBalance.PatientNumber = Utils.ToI(myArray[2]);
                newBalance.Balance = Utils.toD(myArray[3]);
                newBalance.DrugName = Utils.ToZ(myArray[4]);
                newBalance.GenericName = Utils.ToZ(myArray[5]);
                newBalance.WeeklyQty = Convert.ToDouble(myArray[6]);
                newBalance.NewScriptNeeded = Utils.ToSmallInt(myArray[7]);
                newBalance.ImportSource = Utils.ToZ(myArray[8]);

                newBalances.Add(newBalance);
            }

            return newBalances;
        }

        /// <summary>
        /// Writes the weekly quantity and import source of one row by id with native SQL, without
        /// loading the row. The passed balance decides the flag: only when balance &lt;=
        /// |weeklyQty| is NEW_SCRIPT_NEEDED set to 1, otherwise the column keeps its value.
        /// Example: weeklyQty -14 and balance 10 write WEEKLY_QTY 14 and a flag of 1.
        /// </summary>
        public static void UpdateVPBSachetById(int id, double weeklyQty, string importSource, double balance )
        {

            weeklyQty = Math.Abs(weeklyQty);
            var sql = $@" update VPB_BALANCE set WEEKLY_QTY = {weeklyQty}, IMPORT_SOURCE = '{EscapeSqlLiteral(importSource)}' ";
            if (balance <= weeklyQty)
            {
                sql += $@" , NEW_SCRIPT_NEEDED =  1 ";
            }
            // The WHERE clause is appended last so that the optional flag assignment lands inside
            // the SET list.
            sql += $@"where VPB_BALANCE_ID = {id}";

            ActiveRecordMediator<VPB_Balance>.Execute(
            delegate (ISession session, object instance)    //...the "NHibernateDelegate"
            {
                var q = session.CreateSQLQuery(sql);
                return q.List<object>();
            }, null //this line is the object instance with parameters from the above method parameters.
             );
        }
        /// <summary>
        /// update user to VPB_Balance
        /// </summary>
        public static void UpdateListVPBBalanceToDB(List<VPB_History> vpbs, int userId, string importSource, Facility facility)
        {
           
            // Batch import path: loads the existing balances once, sums history quantities per
            // patient and drug, derives a weekly quantity from the facility's packing cycle,
            // creates or updates one balance per pair, stamps the histories and finally recomputes
            // every pair's balance from history.
            logger.Debug($"Start UpdateListVPBBalanceToDB with Total VPB_History " + vpbs.Count);
          
            // query 
            var drugCodes = vpbs.Select(s => s.DrugCode).Distinct().ToList();
            var patIds = vpbs.Select(s => s.PatientNumber).Distinct().ToList();
            // One query covers all patients and codes; matches are picked out below by both
            // fields.
            var bals = ListVPB_BalanceByCodeAndPATNum(drugCodes, patIds);
            Dictionary<string, double> hasSummedQuantityMonthlyPills = new Dictionary<string, double>();
            foreach (var item in vpbs)
            {
                // Key format is -patient-code-, so patient 7 and code ABC give -7-ABC-; the
                // separators keep pairs like 1 with 2X apart from 12 with X.
                string key = $"-{item.PatientNumber}-{item.DrugCode}-";
                if (hasSummedQuantityMonthlyPills.ContainsKey(key))
                {
                    // Repeated pairs add up: two histories of 28 under -7-ABC- give 56.
                    hasSummedQuantityMonthlyPills[key] += item.Qty;
                }
                else
                {
                    hasSummedQuantityMonthlyPills.Add(key, item.Qty);
                }

            }
            // Anonymous types compare by value, so Distinct yields one entry per patient and drug
            // pair.
            foreach (var item in vpbs.Select(s => new { s.DrugCode, s.PatientNumber }).Distinct().ToList())
            {
                string key = $"-{item.PatientNumber}-{item.DrugCode}-";
                double qty = hasSummedQuantityMonthlyPills[key];
                double qtyWeekly = qty;
                // Fortnightly divides the sum by 2 and monthly by 4; any other cycle uses the sum
                // as the weekly quantity. Example: 56 on a monthly cycle gives 14.
                if (facility.PackingCycle == Facility.FORTNIGHTLY_PACKING_CYCLE)
                {
                    qtyWeekly = qty / 2;
                }
                if (facility.PackingCycle == Facility.MONTHLY_PACKING_CYCLE)
                {
                    qtyWeekly = qty / 4;
                }
                var existSquenceByPat = bals.FirstOrDefault(s => s.DrugCode == item.DrugCode && s.PatientNumber == item.PatientNumber);
                if (existSquenceByPat == null)
                {
                    // A new row's Balance starts from the Qty of the first history for the pair,
                    // while WeeklyQty uses the sum; the recomputation at the end of this method
                    // rewrites BALANCE_QTY from history in any case.
                    var item_vpb = vpbs.FirstOrDefault(s => s.DrugCode == item.DrugCode && s.PatientNumber == item.PatientNumber);
                    VPB_Balance balance = new VPB_Balance();
                    balance.PatientNumber = item_vpb.PatientNumber;
                    balance.DrugCode = item_vpb.DrugCode;
                    balance.DrugName = item_vpb.DrugName;
                    balance.GenericName = item_vpb.GenericName;
                    balance.Balance = item_vpb.Qty;
                    balance.NewScriptNeeded = 0;
                    balance.WeeklyQty = Math.Abs(qtyWeekly);//weekly qty is meant to be in the minus
                    if (balance.Balance <= balance.WeeklyQty)
                    {
                        balance.NewScriptNeeded = 1;
                    }
                    balance.ImportSource = importSource;
                    balance.SmartSave();
                }
                else
                {
                    // Existing rows are updated by id with native SQL, and the flag uses the
                    // balance loaded before this import.
                    UpdateVPBSachetById(existSquenceByPat.Id, qtyWeekly, importSource, existSquenceByPat.Balance);
                }
            }
            // The history rows are stamped before the recomputation runs.
            VPB_History.UpdateImportSourceAndUserIdVPB_HistoryByIds(vpbs.Select(s => s.Id).ToList(), importSource, userId);
            // Recomputes BALANCE_QTY for every pair in the list from history in one batch.
            UpdateBalancesByListVPB_History(vpbs);
            logger.Debug($"End UpdateListVPBBalanceToDB with Total VPB_History " + vpbs.Count);
        }

        /// <summary>
        /// Batch form of UpdateBalance: for each distinct patient and drug pair it finds the newest
        /// history id whose note marks an overwrite or import, sums QTY from that id on where
        /// DATE_REVERTED's year is at most 1900, and writes the sum to BALANCE_QTY. Three commands
        /// run whatever the number of pairs. Any exception is logged and swallowed, so callers go
        /// on with the balances as they were.
        /// </summary>
        public static void UpdateBalancesByListVPB_History(List<VPB_History> list)
        {

            try
            {
                logger.Info($"Start UpdateBalancesByListVPB_History with Total VPB_History " + list.Count);
                var conn = Utils.GetConnection() as DbConnection;
                //get max id desending to get index latest reverted
                string beginZeroBalanceById = "";

                DataTable dataTable = new DataTable();
                var groupCodeAndPatId = list.Select(s => new { s.PatientNumber, s.DrugCode }).Distinct().ToList();
                logger.Info($"Start UpdateBalancesByListVPB_History with Total VPB_History had groupby" + groupCodeAndPatId.Count);
                for (int i = 0; i < groupCodeAndPatId.Count(); i++)
                {
                    // Builds an OR of code-and-patient terms, the first without a leading or.
                    // Example for two pairs: (DRUG_CODE = 'A' and PPP_PAT_NUM = 1) or (DRUG_CODE =
                    // 'B' and PPP_PAT_NUM = 2).
                    beginZeroBalanceById += $" {(i == 0 ? "" : "or")} (DRUG_CODE  = '{EscapeSqlLiteral(groupCodeAndPatId[i].DrugCode)}' and PPP_PAT_NUM = {groupCodeAndPatId[i].PatientNumber}) ";
                }
                string sqlSelect = $@"select MAX(VPB_HISTORY_ID)  VPB_HISTORY_ID ,DRUG_CODE,PPP_PAT_NUM  from VPB_HISTORY WHERE 1 = 1 and ({beginZeroBalanceById})";
                // Only history rows whose note contains one of these three phrases count as
                // starting points, and MAX per group picks the newest.
                sqlSelect = sqlSelect + $@"AND (NOTE LIKE '%overwritten previous balance%' or NOTE LIKE '%Import from Excel%' or NOTE LIKE '%Import from iCare%' ) ";
                sqlSelect = sqlSelect + $@"GROUP BY DRUG_CODE , PPP_PAT_NUM";
                var command = conn.CreateCommand();
                command.CommandText = sqlSelect;
                var rdr = command.ExecuteReader();
                if (rdr != null)
                {
                    // The result is buffered in a DataTable so the reader can be closed before the
                    // next command runs on the same connection.
                    dataTable.Load(rdr);
                }
                rdr.Close();
                rdr.Dispose();
                logger.Info($"End UpdateBalancesByListVPB_History with Total VPB_History had groupby" + groupCodeAndPatId.Count);

                var patSelect = "";
                for (int i = 0; i < groupCodeAndPatId.Count(); i++)
                {
                    // A pair with no marker row keeps maxId 0, so its whole history counts.
                    // Example: a marker at id 120 for code ABC and patient 7 limits that pair to
                    // ids 120 and up.
                    int maxId = 0;
                    if (dataTable.Rows.Count > 0)
                    {
                        // Field<string> and Field<int> require DRUG_CODE and PPP_PAT_NUM to arrive
                        // as string and int.
                        var rows = dataTable.AsEnumerable().Where(myRow => myRow.Field<string>("DRUG_CODE") == groupCodeAndPatId[i].DrugCode
                        && myRow.Field<int>("PPP_PAT_NUM") == groupCodeAndPatId[i].PatientNumber);
                        if (rows != null && rows.Any())
                        {
                            maxId = Convert.ToInt32(rows.ToList()[0]["VPB_HISTORY_ID"]);
                        }
                    }
                    patSelect += $@" {(i == 0 ? "" : "or")} (DRUG_CODE  = '{EscapeSqlLiteral(groupCodeAndPatId[i].DrugCode)}' and PPP_PAT_NUM = {groupCodeAndPatId[i].PatientNumber} and VPB_HISTORY_ID >= {maxId}) ";
                }

                // Sums the counted history per pair; a pair with no qualifying rows gets no result
                // row and so no UPDATE.
                string sqlSelectSum = $@"SELECT  SUM(QTY) TotalQTY ,DRUG_CODE , PPP_PAT_NUM FROM VPB_HISTORY WHERE  DATEPART(YEAR, DATE_REVERTED) <= 1900 AND ({patSelect}) ";
                sqlSelectSum = sqlSelectSum + $@"GROUP BY DRUG_CODE , PPP_PAT_NUM";
                logger.Info($"Start Querry dataTableSumQantity with Total VPB_History group  " + groupCodeAndPatId.Count);
                DataTable dataTableSumQantity = new DataTable();
                var commandSumQantity = conn.CreateCommand();
                commandSumQantity.CommandText = sqlSelectSum;
                var rdrSumQantity = commandSumQantity.ExecuteReader();
                if (rdrSumQantity != null)
                {
                    dataTableSumQantity.Load(rdrSumQantity);
                }
                rdrSumQantity.Close();
                rdrSumQantity.Dispose();
                logger.Info($"End Querry dataTableSumQantity with Total VPB_History group  " + groupCodeAndPatId.Count);


                string sqlUpdateVPB_BALANCE = "";
                if (dataTableSumQantity.Rows.Count > 0)
                {
                    for (int i = 0; i < dataTableSumQantity.Rows.Count; i++)
                    {
                        // Each result row appends one UPDATE and all are sent as one batch.
                        // Example: TotalQTY 36 for patient 7 and code ABC writes 36 to every row
                        // of that pair, whatever its DRUG_NAME.
                        sqlUpdateVPB_BALANCE += $@" UPDATE VPB_BALANCE  SET BALANCE_QTY = {dataTableSumQantity.Rows[i]["TotalQTY"]} WHERE PAT_NUM = {dataTableSumQantity.Rows[i]["PPP_PAT_NUM"]} AND DRUG_CODE = '{EscapeSqlLiteral(Convert.ToString(dataTableSumQantity.Rows[i]["DRUG_CODE"]))}'";
                    }

                }
                // The sum command object is reused to send the batch of updates.
                commandSumQantity.CommandText = sqlUpdateVPB_BALANCE;
                commandSumQantity.ExecuteNonQuery();
                commandSumQantity.Dispose();
                logger.Info($"End Querry sqlUpdateVPB_BALANCE with Total VPB_History group " + groupCodeAndPatId.Count);


            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// update balance when reverting
        /// </summary>
        public static void UpdateRevertVPBBalanceByListIdHistory(List<int> idHistories)
        {
            // Loads the histories and recomputes their pairs from history first, then loads the
            // balances and applies each history's quantity on top, negated when HasReverted is
            // true. Finally VPB_History sets the revert date on the given ids.
            List<VPB_History> histories = VPB_History.HistoriesByIds(idHistories);
            UpdateBalancesByListVPB_History(histories);
            var drugCodes = histories.Select(s => s.DrugCode).ToList();
            var patIds = histories.Select(s => s.PatientNumber).ToList();
            var bals = ListVPB_BalanceByCodeAndPATNum(drugCodes, patIds);
            foreach (VPB_History h in histories)
            {
                VPB_Balance[] balanceByPats = null;
                if (h.DrugCode == Consts.UNKNOWN_DRUG_CODE)
                {
                    // For the unknown drug code the name must match as well, as in
                    // FindByPatientNumberDrugCode.
                    balanceByPats = bals.Where(s => s.PatientNumber == h.PatientNumber && s.DrugCode == h.DrugCode && s.DrugName == h.DrugName).ToArray();
                }
                else
                {
                    balanceByPats = bals.Where(s => s.PatientNumber == h.PatientNumber && s.DrugCode == h.DrugCode).ToArray();
                }
                VPB_Balance balance;
                if (balanceByPats.Length == 0)
                {
                    balance = new VPB_Balance();
                    balance.PatientNumber = h.PatientNumber;
                    balance.DrugCode = h.DrugCode;
                    balance.DrugName = h.DrugName;
                    balance.GenericName = h.GenericName;
                }
                else
                {
                    balance = balanceByPats[0];
                }
                // Example: balance 20 and a history of Qty 7 give 13 when HasReverted is true and
                // 27 when it is false.
                balance.Balance += (h.HasReverted ? (h.Qty * -1) : h.Qty);
                // Here the flag follows the sign alone, 1 for a negative balance and 0 otherwise,
                // unlike the weekly-quantity rule used elsewhere.
                balance.NewScriptNeeded = (short)(balance.Balance < 0 ? 1 : 0);
                balance.LastUpdate = DateTime.Now;
                balance.SmartSave();

            }
            VPB_History.UpdateDateRevertedVPB_HistoryByIds(idHistories);
        }


        /// <summary>
        /// Update VPB_Balance
        /// </summary>
        public static int UpdateVPBBalanceToDB(VPB_History h)
        {
            // Applies one history row to its balance: the lookup recomputes BALANCE_QTY from
            // history first, since isUpdateBalance defaults to true, then h.Qty is added, or
            // subtracted when h.HasReverted. The balance is saved before the history row, and the
            // method returns what h.SmartSave returns.
            VPB_Balance[] bals = null;
            if (h.DrugCode == Consts.UNKNOWN_DRUG_CODE)
            {
                bals = FindByPatientNumberDrugCode(h.PatientNumber, h.DrugCode, h.DrugName); 
            }
            else
            {
                bals = FindByPatientNumberDrugCode(h.PatientNumber, h.DrugCode); 
            }
            VPB_Balance balance;
            if (bals.Length == 0)
            {
                balance = new VPB_Balance();
                balance.PatientNumber = h.PatientNumber;
                balance.DrugCode = h.DrugCode;
                balance.DrugName = h.DrugName;
                balance.GenericName = h.GenericName;
               
            }
            else
            {
                balance = bals[0];
            }

            balance.Balance += (h.HasReverted ? (h.Qty * -1) : h.Qty);

            // Example: a recomputed balance of 5 and h.Qty -7 give -2, which sets the flag to 1.
            balance.NewScriptNeeded = (short)(balance.Balance < 0 ? 1 : 0);
            balance.LastUpdate = DateTime.Now;
            balance.SmartSave();
             
            return h.SmartSave(); ;

                
        }

        /// <summary>
        /// update to VPB by Balances
        /// </summary>
        public static void UpdateVPBBalanceToDB(VPB_Balance bal)
        {
            // Upserts a balance built by the caller after the lookup has recomputed from history.
            // A missing pair saves bal itself as a new row; an existing row takes only bal's
            // WeeklyQty, copied as given without Math.Abs, and its flag is reset to 1 or 0 by
            // Balance <= WeeklyQty.
            VPB_Balance[] bals = null;
            if (bal.DrugCode == Consts.UNKNOWN_DRUG_CODE)
            {
                bals = FindByPatientNumberDrugCode(bal.PatientNumber, bal.DrugCode, bal.DrugName);
            }
            else
            {
                bals = FindByPatientNumberDrugCode(bal.PatientNumber, bal.DrugCode);
            }
            if (bals.Length == 0)
            {
                bal.LastUpdate = DateTime.Now;
                bal.SmartSave();
            }
            else
            {
                VPB_Balance balance = bals[0];
                balance.WeeklyQty = bal.WeeklyQty;
                balance.NewScriptNeeded = (short)(balance.Balance <= balance.WeeklyQty ? 1 : 0);
                balance.LastUpdate = DateTime.Now;
                balance.SmartSave();
            }
        }
        /// <summary>
        /// Update List VPB_Balance To DB
        /// </summary>
        public static void UpdateListVPBBalanceToDB(List<VPB_Balance> bals)
        {

            // Batch form of the overload above: one query loads the existing rows, each input
            // either becomes a new row or updates WeeklyQty and the flag of its match, and then
            // every pair is recomputed from history.
            logger.Debug($"Start UpdateListVPBBalanceToDB with Total VPB_Balance " + bals.Count);
            // query 
            var drugCodes = bals.Select(s => s.DrugCode).Distinct().ToList();
            var patIds = bals.Select(s => s.PatientNumber).Distinct().ToList();
            var balancesExist = ListVPB_BalanceByCodeAndPATNum(drugCodes, patIds);
            foreach (VPB_Balance bal in bals)
            {
                VPB_Balance[] balanceByPats = null;
                if (bal.DrugCode == Consts.UNKNOWN_DRUG_CODE)
                {
                    balanceByPats = balancesExist.Where(s => s.PatientNumber == bal.PatientNumber && s.DrugCode == bal.DrugCode && s.DrugName == bal.DrugName).ToArray();
                }
                else
                {
                    balanceByPats = balancesExist.Where(s => s.PatientNumber == bal.PatientNumber && s.DrugCode == bal.DrugCode).ToArray();
                }
                if (balanceByPats.Length == 0)
                {
                    bal.LastUpdate = DateTime.Now;
                    bal.SmartSave();
                }
                else
                {
                    VPB_Balance balance = balanceByPats[0];
                    balance.WeeklyQty = bal.WeeklyQty;
                    // Example: Balance 20 and WeeklyQty 14 give 0; Balance 14 gives 1, since
                    // equality counts.
                    balance.NewScriptNeeded = (short)(balance.Balance <= balance.WeeklyQty ? 1 : 0);
                    balance.LastUpdate = DateTime.Now;
                    balance.SmartSave();
                }
            }
            // UpdateBalancesByListVPB_History reads only DrugCode and PatientNumber, so throwaway
            // VPB_History objects carrying those two fields are enough; they are never saved.
            UpdateBalancesByListVPB_History(bals.Select(s => new VPB_History()
            {
                DrugCode = s.DrugCode,
                PatientNumber = s.PatientNumber
            }).ToList());

        }

		/// <summary>
		/// True when at least one row exists, whatever its quantity; a row holding 0 still counts
		/// as having a balance.
		/// </summary>
		private static bool hasBalance(VPB_Balance[] b)
		{
			return b != null && b.Length != 0;
		}

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL string literal; null
        /// stays null. Example: a'b becomes a''b.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            return value?.Replace("'", "''");
        }


		/// <summary>
		/// Moves a patient's balance from the old prescription's drug code to the new one, logging
		/// ADJUST transactions with the given note. Both lookups use the old prescription's patient
		/// and recompute from history first. Four branches follow on whether each code has a row.
		/// </summary>
		public static void UpdateVPBBalanceToDB(Prescription old_pres, Prescription new_pres, string note, int currentUserId)
		{
            VPB_Balance[] old_balances = FindByPatientNumberDrugCode(old_pres.Foil.Patient.Id, old_pres.DrugCode);
            VPB_Balance[] new_balances = FindByPatientNumberDrugCode(old_pres.Foil.Patient.Id, new_pres.DrugCode);

			if (hasBalance(old_balances) && hasBalance(new_balances))
			{
				VPB_Balance old_b = old_balances[0];
				VPB_Balance new_b = new_balances[0];

				// Both rows exist: the old quantity is added to the new row and logged as +temp,
				// then the old row is zeroed and logged as -temp. Example: old 30 and new 12 end
				// as 0 and 42.
				double temp = old_b.Balance;
				new_b.Balance += temp;
				new_b.SmartSave();
				VPB_History.AddTransaction(Consts.VPB_ADJUST, DateTime.Now, 
					old_pres.Foil.Patient, new_b, "", temp, note, currentUserId);
				old_b.Balance = 0;
				old_b.SmartSave();
				VPB_History.AddTransaction(Consts.VPB_ADJUST, DateTime.Now, 
					old_pres.Foil.Patient, old_b, "", temp * -1, note, currentUserId);
			} else if (hasBalance(old_balances) && !hasBalance(new_balances))
			{
				//New Pres has no balance. Old Pres has Balance.  We can just change the drugcode of the old balance to the new pres code and keep the same balance
				VPB_Balance old_b = old_balances[0];
				// The old row keeps its Id and is relabelled with the new code; the -balance
				// transaction is recorded while it still holds the old code and the +balance one
				// after the relabel, so the net change is 0.
				double tempBalance = old_b.Balance;
				VPB_History.AddTransaction(Consts.VPB_ADJUST, DateTime.Now, old_pres.Foil.Patient, 
					old_b, "", tempBalance * -1, note, currentUserId);
				old_b.DrugCode = new_pres.DrugCode;
                old_b.DrugName = new_pres.DrugName;
                old_b.GenericName = new_pres.GenericFullName;
				old_b.SmartSave();
				VPB_History.AddTransaction(Consts.VPB_ADJUST, DateTime.Now, old_pres.Foil.Patient,
					old_b, "", tempBalance, note, currentUserId);
			}
			else if (!hasBalance(old_balances) && hasBalance(new_balances))
			{
				//Old pres has no balance and new pres has balance, so the new code is left as it is
			}
			else if (!hasBalance(old_balances) && !hasBalance(new_balances))
			{
                // Neither row exists: a zero row is created for the new code only, with one
                // zero-quantity transaction.
                VPB_Balance temp_b = new VPB_Balance();
                temp_b.PatientNumber = old_pres.Foil.Patient.Id;
                temp_b.DrugCode = new_pres.DrugCode;
                temp_b.DrugName = new_pres.DrugName;
                temp_b.GenericName = new_pres.GenericFullName;
                temp_b.Balance = 0;
                temp_b.WeeklyQty = 0;
                temp_b.SmartSave();
                VPB_History.AddTransaction(Consts.VPB_ADJUST, DateTime.Now, old_pres.Foil.Patient,
                    temp_b, "", 0, note, currentUserId);
            }
		}

		/// <summary>
		/// Brand Swap
		/// </summary>
		public static double UpdateVPBBalanceForSwaping(Prescription old_pres, Prescription new_pres, int currentUserId)
		{
			// Brand swap: moves the whole old-code balance to the new code, copies the weekly
			// quantity, logs paired SWAP transactions and returns the quantity moved, which is 0
			// when the old code had no row. The new-code row is logged with the swap-from note and
			// the old-code row with the swap-to note.
			double result = 0;
            VPB_Balance[] old_balances = FindByPatientNumberDrugCode(old_pres.Foil.Patient.Id, old_pres.DrugCode);
            VPB_Balance[] new_balances = FindByPatientNumberDrugCode(old_pres.Foil.Patient.Id, new_pres.DrugCode);

			string note_to_new_code = string.Format("swap to brand {0}", new_pres.DrugCode);
			string note_from_old_code = string.Format("swap from brand {0}", old_pres.DrugCode);

			if (hasBalance(old_balances) && hasBalance(new_balances))
			{
				VPB_Balance old_b = old_balances[0];
				double temp = old_b.Balance;

				VPB_Balance new_b = new_balances[0];
				// Example: old 30 and new 5 end as 0 and 35, and 30 is returned.
				new_b.Balance += temp;
                new_b.WeeklyQty = old_b.WeeklyQty;
				new_b.SmartSave();
				VPB_History.AddTransaction(Consts.VPB_SWAP, DateTime.Now, 
					old_pres.Foil.Patient, new_b, "", temp, note_from_old_code, currentUserId);

				old_b.Balance = 0;
				old_b.SmartSave();
				VPB_History.AddTransaction(Consts.VPB_SWAP, DateTime.Now, 
					old_pres.Foil.Patient, old_b, "", temp * -1, note_to_new_code, currentUserId);

				result = temp;
			}
			else if (hasBalance(old_balances) && !hasBalance(new_balances))
			{
				VPB_Balance old_b = old_balances[0];
				double temp = old_b.Balance;

				VPB_Balance b = new VPB_Balance();
				b.PatientNumber = old_pres.Foil.Patient.Id;
				b.DrugCode = new_pres.DrugCode;
				b.DrugName = new_pres.DrugName;
                b.GenericName = new_pres.GenericFullName;
				// b starts at 0, so the addition leaves it equal to the old balance.
				b.Balance += temp;
                b.WeeklyQty = old_b.WeeklyQty;
				b.SmartSave();
				VPB_History.AddTransaction(Consts.VPB_SWAP, DateTime.Now, old_pres.Foil.Patient,
					b, "", temp, note_from_old_code, currentUserId);

				old_b.Balance = 0;
				old_b.SmartSave();
				VPB_History.AddTransaction(Consts.VPB_SWAP, DateTime.Now, old_pres.Foil.Patient, 
					old_b, "", temp * -1, note_to_new_code, currentUserId);
			 
				result = temp;
			}
			else if (!hasBalance(old_balances) && hasBalance(new_balances))
			{
				//New Brand it already there. Old Brand does not exist
				VPB_Balance new_balance = new VPB_Balance();
				// A zero row is created for the old code so that both codes have a row; the
				// existing new-code row is not changed, and both get zero-quantity transactions.
				new_balance.PatientNumber = old_pres.Foil.Patient.Id;
				new_balance.DrugCode = old_pres.DrugCode;
				new_balance.DrugName = old_pres.DrugName;
                new_balance.GenericName = old_pres.GenericFullName;
				new_balance.Balance = 0;
				new_balance.WeeklyQty = 0;
				new_balance.SmartSave();
				VPB_Balance b = new_balances[0];
				VPB_History.AddTransaction(Consts.VPB_SWAP, DateTime.Now, old_pres.Foil.Patient, 
					new_balance, "", 0, note_to_new_code, currentUserId);
				VPB_History.AddTransaction(Consts.VPB_SWAP, DateTime.Now, old_pres.Foil.Patient, 
					b, "", 0, note_from_old_code, currentUserId);
			}
			else if (!hasBalance(old_balances) && !hasBalance(new_balances))
			{
                // Neither row exists: zero rows are created for both codes, each with a
                // zero-quantity transaction.
                VPB_Balance balance_to_code = new VPB_Balance();
                balance_to_code.PatientNumber = old_pres.Foil.Patient.Id;
                balance_to_code.DrugCode = old_pres.DrugCode;
                balance_to_code.DrugName = old_pres.DrugName;
                balance_to_code.GenericName = old_pres.GenericFullName;
                balance_to_code.Balance = 0;
                balance_to_code.WeeklyQty = 0;
                balance_to_code.SmartSave();
                VPB_History.AddTransaction(Consts.VPB_SWAP, DateTime.Now, old_pres.Foil.Patient,
                    balance_to_code, "", 0, note_to_new_code, currentUserId);
                 
                VPB_Balance balance_from_code = new VPB_Balance();
                balance_from_code.PatientNumber = old_pres.Foil.Patient.Id;
                balance_from_code.DrugCode = new_pres.DrugCode;
                balance_from_code.DrugName = new_pres.DrugName;
                balance_from_code.GenericName = new_pres.GenericFullName;
                balance_from_code.Balance = 0;
                balance_from_code.WeeklyQty = 0;
                balance_from_code.SmartSave();
                VPB_History.AddTransaction(Consts.VPB_SWAP, DateTime.Now, old_pres.Foil.Patient,
                    balance_from_code, "", 0, note_from_old_code, currentUserId);
            }
			return result;
		}


		/// <summary>
		/// Same moves as the swap, logged as MERGE with merge notes, without copying WeeklyQty when
		/// both rows exist and without a return value. When only the new code has a row, no branch
		/// matches and nothing is written.
		/// </summary>
		public static void UpdateVPBBalanceForMerging(Prescription old_pres, Prescription new_pres, int currentUserId)
		{
            VPB_Balance[] old_balances = FindByPatientNumberDrugCode(old_pres.Foil.Patient.Id, old_pres.DrugCode);
            VPB_Balance[] new_balances = FindByPatientNumberDrugCode(old_pres.Foil.Patient.Id, new_pres.DrugCode);

			string note_to_new_code = string.Format("merge into brand {0}", new_pres.DrugCode);
			string note_from_old_code = string.Format("merge from brand {0}", old_pres.DrugCode);

			if (hasBalance(old_balances) && hasBalance(new_balances))
			{
				VPB_Balance old_b = old_balances[0];
				double temp = old_b.Balance;

				VPB_Balance new_b = new_balances[0];
				new_b.Balance += temp;
				new_b.SmartSave();
				VPB_History.AddTransaction(Consts.VPB_MERGE, DateTime.Now, old_pres.Foil.Patient, 
					new_b, "", temp, note_from_old_code, currentUserId);

				old_b.Balance = 0;
				old_b.SmartSave();
				VPB_History.AddTransaction(Consts.VPB_MERGE, DateTime.Now, old_pres.Foil.Patient, 
					old_b, "", temp * -1, note_to_new_code, currentUserId);
			}
			else if (hasBalance(old_balances) && !hasBalance(new_balances))
			{
				VPB_Balance old_b = old_balances[0];
				double balance = old_b.Balance;

				VPB_Balance b = new VPB_Balance();
				b.PatientNumber = old_pres.Foil.Patient.Id;
				b.DrugCode = new_pres.DrugCode;
				b.DrugName = new_pres.DrugName;
                b.GenericName = new_pres.GenericFullName;
				b.Balance += balance;
                b.WeeklyQty = old_b.WeeklyQty;
				b.SmartSave();
				VPB_History.AddTransaction(Consts.VPB_MERGE, DateTime.Now, old_pres.Foil.Patient, 
					b, "", balance, note_from_old_code, currentUserId);

				old_b.Balance = 0;
				old_b.SmartSave();
				VPB_History.AddTransaction(Consts.VPB_MERGE, DateTime.Now, old_pres.Foil.Patient,
					old_b, "", balance * -1, note_to_new_code, currentUserId);
			}
			else if (!hasBalance(old_balances) && !hasBalance(new_balances))
			{
				VPB_Balance balance_to_code = new VPB_Balance();
                balance_to_code.PatientNumber = old_pres.Foil.Patient.Id;
                balance_to_code.DrugCode = old_pres.DrugCode;
                balance_to_code.DrugName = old_pres.DrugName;
                balance_to_code.GenericName = old_pres.GenericFullName;
                balance_to_code.Balance = 0;
                balance_to_code.WeeklyQty = 0;
                balance_to_code.SmartSave();
                VPB_History.AddTransaction(Consts.VPB_MERGE, DateTime.Now, old_pres.Foil.Patient,
                    balance_to_code, "", 0, note_to_new_code, currentUserId);

                VPB_Balance balance_from_code = new VPB_Balance();
                balance_from_code.PatientNumber = old_pres.Foil.Patient.Id;
                balance_from_code.DrugCode = new_pres.DrugCode;
                balance_from_code.DrugName = new_pres.DrugName;
                balance_from_code.GenericName = new_pres.GenericFullName;
                balance_from_code.Balance = 0;
                balance_from_code.WeeklyQty = 0;
                balance_from_code.SmartSave();
                VPB_History.AddTransaction(Consts.VPB_MERGE, DateTime.Now, old_pres.Foil.Patient,
                    balance_from_code, "", 0, note_from_old_code, currentUserId);
            }
		}

        /// <summary>
        /// Rewrites BALANCE_QTY for one patient and drug from VPB_History: the newest history id
        /// whose note marks an overwrite or import is the starting point, and the QTY of every row
        /// from that id on whose DATE_REVERTED year is at most 1900 is summed. Errors are logged
        /// and swallowed, leaving the stored value.
        /// </summary>
        public static void UpdateBalance(DbConnection conn, int patientId, string drugCode)
        {
            try
            {
                // The unknown drug code is skipped; the note above the UPDATE below gives the
                // reason.
                if (drugCode == Consts.UNKNOWN_DRUG_CODE)
                {
                    return;
                }
                int maxId = 0;
                double qtyBalance = 0;
                string hql = $@"select MAX(VPB_HISTORY_ID) from VPB_HISTORY WHERE 
(NOTE LIKE '%overwritten previous balance%' or NOTE LIKE '%Import from Excel%' or NOTE LIKE '%Import from iCare%' ) AND  PPP_PAT_NUM = {patientId} AND DRUG_CODE = '{EscapeSqlLiteral(drugCode)}' ";
                var command = conn.CreateCommand();
                command.CommandText = hql;
                var rdr = command.ExecuteReader();

                // MAX over no rows returns NULL, read here as no marker, so maxId stays 0 and the
                // whole history counts.
                if (rdr.Read() && !rdr.IsDBNull(0))
                {
                    maxId = rdr.GetInt32(0);
                }
                rdr.Close();
                rdr.Dispose();

                // Example: a marker at id 120 and counted rows 120, 125 and 130 with QTY 50, -7
                // and -7 give 36.
                string sqlSelect = $@"SELECT SUM(QTY)  FROM VPB_HISTORY WHERE PPP_PAT_NUM = {patientId} AND DRUG_CODE = '{EscapeSqlLiteral(drugCode)}' 
AND DATEPART(YEAR, DATE_REVERTED) <= 1900 AND VPB_HISTORY_ID >= {maxId}";
                var command2 = conn.CreateCommand();
                command2.CommandText = sqlSelect;
                var rdr2 = command2.ExecuteReader();
                // SUM over no rows is also NULL, which leaves qtyBalance at 0, and 0 is then
                // written.
                if (rdr2.Read() && !rdr2.IsDBNull(0))
                {
                    qtyBalance = rdr2.GetDouble(0);
                }
                rdr2.Close();
                rdr2.Dispose();


                // This updates every VPB_BALANCE row for the patient and drug code, whatever its
                // DRUG_NAME. The unknown drug code is skipped above, because its rows are told
                // apart by name.
                string sqlUpdate = $@"UPDATE VPB_BALANCE  SET BALANCE_QTY = {qtyBalance} WHERE PAT_NUM = {patientId} AND DRUG_CODE = '{EscapeSqlLiteral(drugCode)}'";
                // command2 is reused for the update once its reader is closed.
                command2.CommandText = sqlUpdate;
                command2.ExecuteNonQuery();
                command2.Dispose();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Applies a script event to the balance of the drug actually used: the substituting code
        /// when one is set and is not the blank marker. It derives a signed quantity from the
        /// status, adds it to the first balance row or creates one, records a VPB_History row and
        /// returns that quantity.
        /// </summary>
        public static double UpdatePillBalance(ScriptTracking st, CurrentScriptStatus status, double manuallyAddQty, int currentUserID, string additionalNote = "")
        {
            string targetDrugCode = st.DrugCode;
            if (!string.IsNullOrEmpty(st.SubstitutedByDrugCode) && st.SubstitutedByDrugCode != Consts.BLANK_SUBSTITUTED_DRUG_CODE)
            {
                targetDrugCode = st.SubstitutedByDrugCode;
            }

            // This lookup runs before the patient and drug checks, so BALANCE_QTY is recomputed
            // even when 0 is then returned without any write.
            VPB_Balance[] balances = FindByPatientNumberDrugCode(st.PatientID, targetDrugCode);
            Patient pat = Patient.FindByIdCaching(st.PatientID);
            if (pat == null)
            {
                return 0;
            }

            Drug drug = Drug.FindByCodeCaching(targetDrugCode);
            if (drug == null)
            {
                return 0;
            }

            string snoteForTransaction = "";
            string transactionType = "";
            double quantity = 0;
            // New script: NewQuantity is used when Quantity is 0 and NewQuantity is not. Example:
            // Quantity 0, NewQuantity 56 and manual 4 give 60.
            if (status == CurrentScriptStatus.ADDED)
            {
                //added
                if (st.Quantity == 0 && st.NewQuantity != 0)
                {
                    quantity = (st.NewQuantity) + manuallyAddQty;
                }
                else
                {
                    quantity = (st.Quantity) + manuallyAddQty;
                }
                if (string.IsNullOrEmpty(additionalNote))
                {
                    snoteForTransaction = $"New script #{st.ScriptNumber}";
                }
                else
                {
                    snoteForTransaction = $"New script #{st.ScriptNumber}; {additionalNote}";
                }
                transactionType = Consts.VPB_DISPENSING;

            }
            else if (status == CurrentScriptStatus.CHANGED)
            {
                //changed
                quantity = st.NewQuantity - st.Quantity + manuallyAddQty;
                // A change adds only the difference: Quantity 28 moving to NewQuantity 56 with no
                // manual quantity adds 28. The note is built before Quantity is overwritten, so it
                // shows both values.
                snoteForTransaction = $"Quantity changed from {st.Quantity} to {st.NewQuantity}. Script #{st.ScriptNumber}";
                transactionType = Consts.VPB_ADJUST;
                // After this, a later cancel or change starts from the new figure.
                st.Quantity = st.NewQuantity;//use for future reverting
                st.SmartSave();
            }
            else if (status == CurrentScriptStatus.CANCELLED)
            {
                //cancelled
                if (st.NewQuantity != 0)
                {
                    // NewQuantity is used when nonzero, otherwise Quantity, with the manual
                    // quantity inside the negation. Example: NewQuantity 56 and manual 4 give -60.
                    quantity = -(st.NewQuantity + manuallyAddQty);
                }
                else
                {
                    quantity = -(st.Quantity + manuallyAddQty);
                }
                snoteForTransaction = $"Script cancelled. Script #{st.ScriptNumber}";
                transactionType = Consts.VPB_ADJUST;
            }

            // Any other status leaves quantity at 0 with an empty note and type, yet the balance
            // is still saved and a history row written.
            if (balances.Length > 0)
            {
                VPB_Balance bal = balances[0];
                bal.Balance = bal.Balance + quantity;
                bal.SmartSave();
            }
            else
            {
                // A new row gets only the event quantity; WeeklyQty and the flag keep their
                // defaults of 0.
                VPB_Balance bal = new VPB_Balance();
                bal.PatientNumber = st.PatientID;
                bal.DrugCode = targetDrugCode;
                bal.DrugName = drug.Name;
                bal.GenericName = drug.Genname;
                bal.Balance = quantity;
                bal.SmartSave();
            }

            VPB_History vpb_h = new VPB_History();
            vpb_h.TransType = transactionType;
            vpb_h.ScriptNumber = st.NativeScriptNumberOrCalculated;
            // TransactionDate is set only when the script has a dispensed date and is left unset
            // otherwise.
            if (st.DateDispensed.HasValue)
            {
                vpb_h.TransactionDate = st.DateDispensed.Value;
            }
            vpb_h.RecordedDate = DateTime.Now;
            vpb_h.PatientNumber = st.PatientID;
            vpb_h.SolreniaPatientNumber = st.ExternalPatientID;
            vpb_h.FirstName = pat.Firstname;
            vpb_h.LastName = pat.Lastname;
            vpb_h.DrugCode = targetDrugCode;
            vpb_h.DrugName = drug.Name;
            vpb_h.GenericName = drug.Genname;
            vpb_h.Qty = quantity;
            vpb_h.Note = snoteForTransaction;
            vpb_h.UpdateUserID = currentUserID;
            vpb_h.PackType = string.Empty;
            vpb_h.SmartSave();

            return quantity;
        }

        /// <summary>
        /// update to 0 when brand swapping with script ceased
        /// </summary>
        public static void UpdateCeasedDrugBalToZeroForBrandSwap(Patient p, Prescription pre, DateTime dateCeased, int currentUserID)
        {
            // Zeroes the old drug's balance for a brand swap with a ceased script, logging
            // -balance as ADJUST dated dateCeased, then logs the same amount as SWAP on the
            // substitute code's row if one exists, and finally marks the prescription ceased. Only
            // a transaction is recorded for the substitute; its Balance is not changed here. With
            // no old row, qtyRemaining stays 0 and the SWAP transaction carries 0.
            var balanceByDrugCodes = FindByPatientNumberDrugCode(p.Id, pre.DrugCode);
            double qtyRemaining = 0;
            if (hasBalance(balanceByDrugCodes))
            {
                qtyRemaining = balanceByDrugCodes[0].Balance;
                // The transaction is logged while the row still holds its quantity; the row is
                // zeroed and saved afterwards.
                VPB_History.AddTransaction(Consts.VPB_ADJUST, dateCeased,
                    p, balanceByDrugCodes[0], "", balanceByDrugCodes[0].Balance * -1, "Ceased from brand swap", currentUserID);
                balanceByDrugCodes[0].Balance = 0;
                balanceByDrugCodes[0].SmartSave();
            }
            if (!string.IsNullOrEmpty(pre.SubstituteCode))
            {
                var balanceBySustCodes = FindByPatientNumberDrugCode(p.Id, pre.SubstituteCode);
                if (hasBalance(balanceBySustCodes))
                {
                    string note = string.Format("Transfer balance from {0}", pre.DrugCode);
                    VPB_History.AddTransaction(Consts.VPB_SWAP, dateCeased,
                          p, balanceBySustCodes[0], "", qtyRemaining, note, currentUserID);
                }
            }

            // The prescription is ceased whether or not either code had a balance row.
            pre.State = PrescriptionState.Ceased;
            pre.SmartSave();
        }


        #endregion Methods
    }
}
