/*
 * Persists and queries per-patient, per-drug stock movement records and builds running balances
 * and packing reports from them. Each row is one transaction with a signed quantity: the factory
 * methods store packing consumption as negative and additions as positive, and SmartSave assigns
 * the key and inserts or updates. Criteria finders, HQL queries and native SQL read rows back,
 * mostly filtered by patient number, drug code, transaction type and a date window. Balance
 * queries walk rows in order and fold their quantities into an opening balance, and the duplicate
 * checks tell callers whether a pack already exists for a period. The bulk update methods change
 * rows in place by id and bypass the mapped entity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Castle.ActiveRecord;
using Castle.ActiveRecord.Queries;
using NHibernate.Criterion;
using NorviDor.Tools;

namespace NorviDor.DatabaseModels
{
    [ActiveRecord, Serializable]
    public class VPB_History : ActiveRecordBase
    {
        /// <summary>
        /// Backing fields for the date properties whose getters normalise what they return: the
        /// time part is stripped from two of them, and values earlier than Consts.EmptyDate are
        /// clamped for two others.
        /// </summary>
        private DateTime _RecordedDate, _TransactionDate, _DateReverted, _PackStartDate, _PackEndDateOnWeek;

        /// <summary>
        /// New records start with the empty-date marker in the reverted and pack date fields and
        /// batch 0, so an unset date never reaches the mapped columns.
        /// </summary>
        public VPB_History()
        {
            DateReverted = Consts.EmptyDate;
            BatchId = 0;
            PackStartDate = Consts.EmptyDate;
            PackEndDateOnWeek = Consts.EmptyDate;
        }

        /// <summary>
        /// Copies another record into a new unsaved one; Id is forced to 0 so a later SmartSave
        /// inserts a fresh row instead of overwriting the source. A null source leaves every field
        /// at its default, without even the defaults the parameterless constructor sets.
        /// </summary>
        public VPB_History(VPB_History h)
        {
            if (h == null) return;
            Id = 0;
            TransType = h.TransType;
            RecordedDate = h.RecordedDate;
            SolreniaPatientNumber = h.SolreniaPatientNumber;
            // Dates earlier than Consts.EmptyDate are clamped to it when copied. The clamped
            // RecordedDate written further down replaces the unclamped one assigned above.
            if (h.DateReverted < Consts.EmptyDate)
                DateReverted = Consts.EmptyDate;
            else
                DateReverted = h.DateReverted;

            if (h.TransactionDate < Consts.EmptyDate)
                TransactionDate = Consts.EmptyDate;
            else
                TransactionDate = h.TransactionDate;

            if (h.PackStartDate < Consts.EmptyDate)
                PackStartDate = Consts.EmptyDate;
            else
                PackStartDate = h.PackStartDate;

            if (h.RecordedDate < Consts.EmptyDate)
                RecordedDate = Consts.EmptyDate;
            else
                RecordedDate = h.RecordedDate;

            FirstName = h.FirstName;
            LastName = h.LastName;
            DrugCode = h.DrugCode;
            DrugName = h.DrugName;
            GenericName = h.GenericName;
            ScriptNumber = h.ScriptNumber;
            Qty = h.Qty;
            BatchId = h.BatchId;
            PatientNumber = h.PatientNumber;
            Timeslot = h.Timeslot;
            zTimeslot = h.zTimeslot;
            UpdateUserID = h.UpdateUserID;
            Weeks = h.Weeks;
            ImportSource = h.ImportSource;
            Manually = h.Manually;
            Note = h.Note;
            PackType = h.PackType;
            PrescriptionId = h.PrescriptionId;
            IsUnitDose = h.IsUnitDose;
            // PackEndDateOnWeek is copied unclamped here, but its getter clamps values below
            // Consts.EmptyDate on read anyway.
            PackEndDateOnWeek = h.PackEndDateOnWeek;
            DrugScannedSameGenericAsThePackedOne = h.DrugScannedSameGenericAsThePackedOne;
        }
                
        /// <summary>
        /// The key is Assigned, so NHibernate never generates it; SmartSave must set Id from
        /// KeyKeeper before the first insert.
        /// </summary>
        [PrimaryKey(PrimaryKeyType.Assigned, "VPB_HISTORY_ID")]
        public int Id { get; set; }

        [Property("TRANS_TYPE", Length = 4)]
        public string TransType { get; set; }

        [Property("SCRIPT_NUM", Length = 20)]
        public string ScriptNumber { get; set; }

        [Property("DATE_TRANS")]
        public DateTime TransactionDate
        {
            // Only the calendar day is exposed: a value set with a time of day reads back at
            // midnight of that day.
            get { return _TransactionDate.Date; }
            set { _TransactionDate = value; }
        }

        [Property("DATE_REVERTED")]
        public DateTime DateReverted
        {
            // Reads back without the time part, like TransactionDate; HasReverted and Revert only
            // look at the year of this value.
            get { return _DateReverted.Date; }
            set { _DateReverted = value; }
        }

        [Property("DATE_RECORDED")]
        public DateTime RecordedDate
        {
            // Unlike TransactionDate, this keeps the full time of day, so queries on it compare
            // against exact timestamps.
            get { return _RecordedDate; }
            set { _RecordedDate = value; }
        }

        [Property("PPP_PAT_NUM")]
        public int PatientNumber { get; set; }

        [Property("SOLRENIA_PAT_NUM")]
        public long SolreniaPatientNumber { get; set; }

        [Property("FIRST_NAME", Length = 150)]
        public string FirstName { get; set; }

        [Property("LAST_NAME", Length = 150)]
        public string LastName { get; set; }

        [Property("DRUG_CODE", Length = 50)]
        public string DrugCode { get; set; }

        [Property("DRUG_NAME", Length = 250)]
        public string DrugName { get; set; }

        [Property("GENERIC_NAME", Length = 250)]
        public string GenericName { get; set; }

        [Property("NOTE", Length = 512)]
        public string Note { get; set; }

        [Property("QTY")]
        public double Qty { get; set; }

        [Property("TIMESLOT")]
        public Int16 Timeslot { get; set; }

        [Property("ZTIMESLOT")]
        public string zTimeslot { get; set; }

        [Property("IMPORT_SOURCE")]
        public string ImportSource { get; set; }

        [Property("UPDATED_BY")]
        public int UpdateUserID { get; set; }

        [Property("PACK_TYPE", Length = 1)]
        public string PackType { get; set; }

        /// <summary>
        /// Backing field for BatchId; the constructor sets it to 0.
        /// </summary>
        int batchId;
        [Property("BATCH_ID")]
        public int BatchId
        {
            get { return batchId; }
            set { batchId = value; }
        }

        [Property("MANUALLY")]
        public bool Manually { get; set; }

        [Property("PRESCRIPTION_ID")]
        public int PrescriptionId { get; set; }

        [Property("PACK_START_DATE")]
        public DateTime PackStartDate
        {
            // A stored value below Consts.EmptyDate is overwritten in the field with
            // Consts.EmptyDate before it is returned, so the getter also changes state.
            get {
                if (_PackStartDate < Consts.EmptyDate)
                {
                    _PackStartDate = Consts.EmptyDate;
                    return _PackStartDate;
                }
                else { return _PackStartDate; }
            }
            set { _PackStartDate = value; }
        }

        [Property("PACK_END_DATE_ON_WEEK")]
        public DateTime PackEndDateOnWeek
        {
            // Same clamping as PackStartDate; Subtract fills this with the pack start plus whole
            // weeks.
            get {

                if (_PackEndDateOnWeek < Consts.EmptyDate)
                {
                    _PackEndDateOnWeek = Consts.EmptyDate;
                    return _PackEndDateOnWeek;
                }
                else { return _PackEndDateOnWeek; }
            }
            set { _PackEndDateOnWeek = value; }
        }

        [Property("WEEKS")]
        public int Weeks { get; set; }

        [Property("UNITDOSE")]
        public bool IsUnitDose { get; set; }

        [Property("DrugScannedSameGenericAsThePackedOne")]
        public string DrugScannedSameGenericAsThePackedOne { get; set; }

        /// <summary>
        /// Has no Property attribute, so it is not mapped and is never saved or loaded.
        /// </summary>
        public double RevertQty { get; set; }

        public string Revert
        {
            // Shows "Revert" while the reverted date is still in the null year or earlier, and
            // "N/A" once a revert date is set; the exact opposite test of HasReverted.
            get { if (DateReverted.Year <= Consts.NULL_YEAR) return "Revert"; else return "N/A"; }          
        }

        public bool HasReverted
        {
            // A row counts as reverted only when DateReverted has a year after Consts.NULL_YEAR.
            get { return (DateReverted.Year > Consts.NULL_YEAR); }
        }

        public bool IsImportedFromExcelOriCare
        {
            get
            {
                // Matching is case-sensitive: a note containing "excel" in lower case does not
                // count.
                if (string.IsNullOrEmpty(Note)) return false;
                // Rows flagged here hold an absolute stock count instead of a delta;
                // FindLastTransactionBeforeFromDate resets its running balance to their quantity.
                return Note.IndexOf("Excel") >= 0 || Note.IndexOf("iCare") >= 0;
            }
        }

        public static VPB_History[] FindAll()
        {
            return (VPB_History[])VPB_History.FindAll(typeof(VPB_History));
        }

        public static VPB_History FindById(int id)
        {
            return (VPB_History)VPB_History.FindByPrimaryKey(typeof(VPB_History), id);
        }

        public static VPB_History[] FindByScriptNumber(string scriptnum)
        {
            return (VPB_History[])VPB_History.FindAllByProperty(typeof(VPB_History), "ScriptNumber", scriptnum);
        }
        /// <summary>
        /// Returns the packing row with the highest Id for the patient and drug, or whatever
        /// FindFirst gives when nothing matches.
        /// </summary>
        public static VPB_History FindLastPackTransaction(int patientId, string drugcode)
        {
            return (VPB_History)VPB_History.FindFirst(typeof(VPB_History),
                                                   new Order[] { Order.Desc("Id") },
                                                   Restrictions.And(Restrictions.And(Restrictions.Eq("PatientNumber", patientId), Restrictions.Eq("DrugCode", drugcode)), Restrictions.Eq("TransType", Consts.VPB_PACKING)));

        }
        /// <summary>
        /// Same as FindLastPackTransaction but for dispensing rows.
        /// </summary>
        public static VPB_History FindLastDispenseTransaction(int patientId, string drugcode)
        {
            return (VPB_History)VPB_History.FindFirst(typeof(VPB_History),
                                                   new Order[] { Order.Desc("Id") },
                                                   Restrictions.And(Restrictions.And(Restrictions.Eq("PatientNumber", patientId), Restrictions.Eq("DrugCode", drugcode)), Restrictions.Eq("TransType", Consts.VPB_DISPENSING)));

        }
        /// <summary>
        /// Every transaction type for the patient and drug, newest Id first.
        /// </summary>
        public static VPB_History[] FindByPatientNumberDrugCode(int patientId, string drugcode)
        {
            return (VPB_History[])VPB_History.FindAll(typeof(VPB_History),
                                                   new Order[] { Order.Desc("Id") },
                                                   Restrictions.And(Restrictions.Eq("PatientNumber", patientId), Restrictions.Eq("DrugCode", drugcode)));
        }

        

        /// <summary>
        /// True only when exactly one row carries the script number and that row is not reverted
        /// and has a non-negative quantity. Two or more rows, even valid ones, give false.
        /// </summary>
        public static bool HasScriptImported(string scriptNum)
        {
            bool result = false;

            VPB_History[] his = FindByScriptNumber(scriptNum);
            if (his != null && his.Length == 1)
            {
                foreach (VPB_History h in his) {
                    if (h.DateReverted.Year <= Consts.NULL_YEAR && h.Qty >= 0)
                    {
                        result = true;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Looks for dispensing rows for the script on the given day. Between includes both ends,
        /// so a row stamped exactly at midnight of the following day also matches.
        /// </summary>
        public static bool HasScriptImported(string scriptNumber, DateTime transactionDate)
        {
            if (VPB_History.FindAll(typeof(VPB_History),
                Restrictions.Conjunction().
                Add(Restrictions.Eq("ScriptNumber", scriptNumber)).
                Add(Restrictions.Eq("TransType", Consts.VPB_DISPENSING)).Add(Restrictions.Between("TransactionDate", transactionDate.Date, transactionDate.Date.AddDays(1)))).Length > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// RecordedDate keeps its time of day, so toDate must carry the end time the caller wants
        /// included.
        /// </summary>
        public static VPB_History[] FindByPatientNumberDrugCode(int patnum, string drugCode, string drugName, DateTime fromDate, DateTime toDate)
        {
            return (VPB_History[])VPB_History.FindAll(typeof(VPB_History),
                Restrictions.Conjunction().
                Add(Restrictions.Eq("PatientNumber", patnum)).
                Add(Restrictions.Eq("DrugCode", drugCode)).
                Add(Restrictions.Eq("DrugName", drugName)).
                Add(Restrictions.Between("RecordedDate", fromDate, toDate)));
        }        
       
        public static VPB_History[] FindByPatientNumberDrugCode(int patnum, string drugCode, DateTime fromDate, DateTime toDate)
        {
            return (VPB_History[])VPB_History.FindAll(typeof(VPB_History),
                Restrictions.Conjunction().
                Add(Restrictions.Eq("PatientNumber", patnum)).
                Add(Restrictions.Eq("DrugCode", drugCode)).                
                Add(Restrictions.Between("RecordedDate", fromDate, toDate)));
        }

        /// <summary>
        /// Filters on the day-only TransactionDate rather than RecordedDate, narrowed to a single
        /// prescription.
        /// </summary>
        public static VPB_History[] FindByPrescriptionId(int patnum, string drugCode, int prescriptionId, DateTime fromDate, DateTime toDate)
        {
            return (VPB_History[])VPB_History.FindAll(typeof(VPB_History),
                Restrictions.Conjunction().
                Add(Restrictions.Eq("PatientNumber", patnum)).
                Add(Restrictions.Eq("DrugCode", drugCode)).
                Add(Restrictions.Eq("PrescriptionId", prescriptionId)).
                Add(Restrictions.Between("TransactionDate", fromDate, toDate)));
        }

        public static VPB_History[] FindByTransactionDate(int patnum, string drugCode, DateTime fromDate, DateTime toDate)
        {
            return (VPB_History[])VPB_History.FindAll(typeof(VPB_History),
                Restrictions.Conjunction().
                Add(Restrictions.Eq("PatientNumber", patnum)).
                Add(Restrictions.Eq("DrugCode", drugCode)).
                Add(Restrictions.Between("TransactionDate", fromDate, toDate)));
        }

        /// <summary>
        /// Exact match on the transaction day, packing rows only; date should therefore carry no
        /// time part to match anything.
        /// </summary>
        public static VPB_History[] FindByTransactionDate(int patnum, string drugCode, DateTime date)
        {
            return (VPB_History[])VPB_History.FindAll(typeof(VPB_History),
                          Restrictions.Conjunction().
                          Add(Restrictions.Eq("PatientNumber", patnum)).
                          Add(Restrictions.Eq("DrugCode", drugCode)).
                          Add(Restrictions.Eq("TransType", Consts.VPB_PACKING)).
                          Add(Restrictions.Eq("TransactionDate", date)));
        }        

        public static VPB_History[] FindByPatientNumber(int patnum)
        {
            return (VPB_History[])VPB_History.FindAll(typeof(VPB_History), new Order[] { Order.Asc("DrugCode") },
                Restrictions.Eq("PatientNumber", patnum));
        }

        /// <summary>
        /// Strictly earlier than packDate; rows on packDate itself are left out.
        /// </summary>
        public static VPB_History[] FindByPatientNumberBeforePackDate(int patnum, DateTime packDate)
        {
            return (VPB_History[])VPB_History.FindAll(typeof(VPB_History),
                Restrictions.And(Restrictions.Eq("PatientNumber", patnum), Restrictions.Lt("TransactionDate", packDate)));
        }

        public static VPB_History[] FindByDrugCode(string drugCode)
        {
            return (VPB_History[])VPB_History.FindAll(typeof(VPB_History),
                new ICriterion[] { Restrictions.Eq("DrugCode", drugCode) });
        }

        /// <summary>
        /// Both names must match exactly; a row with the right drug name but a different generic
        /// name is excluded.
        /// </summary>
        public static VPB_History[] FindByDrugName(string drugName, string altName)
        {
            return (VPB_History[])VPB_History.FindAll(typeof(VPB_History),
                new ICriterion[] { Restrictions.And(Restrictions.Eq("DrugName", drugName), Restrictions.Eq("GenericName", altName)) });
        }

        /// <summary>
        /// Newest transaction day first, both ends of the range inclusive.
        /// </summary>
        public static VPB_History[] FindByPatientBetweenDates(int patientId, DateTime from, DateTime to)
        {
            return (VPB_History[])VPB_History.FindAll(typeof(VPB_History),
                                                   new Order[] { Order.Desc("TransactionDate") },
                                                   Restrictions.And(Restrictions.Eq("PatientNumber", patientId),Restrictions.Between("TransactionDate", from, to)));
        }

        /// <summary>
        /// Collects the ids of the facility's patients first, then selects packing rows for any of
        /// them within the transaction-day range.
        /// </summary>
        public static VPB_History[] FindPackedPatientByFacilityTransactionDate(int facilityId, DateTime from, DateTime to)
        {
            PatientData[] pp = Patient.FindAllPatientData(true, false, string.Empty, facilityId);
            int[] list = new int[pp.Length];
            for (int i = 0; i < pp.Length; i++)
            {
                list[i] = pp[i].Id;
            }
            return (VPB_History[])VPB_History.FindAll(typeof(VPB_History),                                                   
                                                   Restrictions.And(
                                                   Restrictions.Eq("TransType", Consts.VPB_PACKING), Restrictions.And(Restrictions.In("PatientNumber", list), Restrictions.Between("TransactionDate", from, to))));
        }

        /// <summary>
        /// Same patient lookup as FindPackedPatientByFacilityTransactionDate, but the range applies
        /// to PackStartDate.
        /// </summary>
        public static VPB_History[] FindPackedPatientByFacilityPackStartDate(int facilityId, DateTime from, DateTime to)
        {
            PatientData[] pp = Patient.FindAllPatientData(true, false, string.Empty, facilityId);
            int[] list = new int[pp.Length];
            for (int i = 0; i < pp.Length; i++)
            {
                list[i] = pp[i].Id;
            }
            return (VPB_History[])VPB_History.FindAll(typeof(VPB_History),
                                                   Restrictions.And(
                                                   Restrictions.Eq("TransType", Consts.VPB_PACKING), Restrictions.And(Restrictions.In("PatientNumber", list), Restrictions.Between("PackStartDate", from, to))));
        }

        /// <summary>
        /// Id 0 marks an unsaved row: the next key for the history sequence is fetched, then the
        /// row is inserted and flushed; any other Id is updated in place. Returns the Id, which is
        /// new after an insert.
        /// </summary>
        public int SmartSave()
        {
            if (Id == 0)
            {
                // The key must be set before CreateAndFlush because the primary key is Assigned.
                this.Id = KeyKeeper.GetNextID(Consts.KEY_VPB_HISTORY);
                this.CreateAndFlush();
            }
            else
            {
                this.UpdateAndFlush();
            }
            return this.Id;
        }

        public static bool IsExistingID(int id)
        {
            // HQL over the mapped entity; only checks that some row has this Id.
            string sql = string.Format("select p.Id from VPB_History p where p.Id = {0}", id);
            SimpleQuery<object> query = new SimpleQuery<object>(typeof(VPB_History), sql);
            object[] rows = query.Execute();

            return rows.Length > 0;
        }

        /// <summary>
        /// Joins history to Patient through PatientNumber and keeps rows of patients in the given
        /// facility for one drug code, which is bound as the positional ? parameter. Rows are
        /// rebuilt by hand from the 18 selected columns, so fields not selected, such as BatchId or
        /// PackType, keep constructor defaults.
        /// </summary>
        public static VPB_History[] HistoriesByFacility(int facilityId, string drugCode)
        {
            string sql = string.Format(@"select p.Id, p.TransType, p.ScriptNumber, p.TransactionDate,
                    p.DateReverted, p.RecordedDate, p.PatientNumber, p.SolreniaPatientNumber,
                    p.FirstName, p.LastName, p.DrugCode, p.DrugName, p.GenericName,
                    p.Note, p.Qty, p.Timeslot, p.zTimeslot, p.ImportSource
                    from VPB_History p, Patient pat 
                    where p.PatientNumber = pat.Id and pat.Facility.Id = {0} and p.DrugCode = ?", facilityId);

            SimpleQuery<object[]> query = new SimpleQuery<object[]>(typeof(VPB_History), sql, drugCode);
            object[][] rows = query.Execute();

            List<VPB_History> his = new List<VPB_History>();

            foreach (object[] o in rows)
            {
                VPB_History h = new VPB_History();
                // Column positions follow the select list above; adding or reordering a selected
                // field requires shifting every index below.
                h.Id = Utils.ToI(o[0]);
                h.TransType = Utils.ToZ(o[1]);
                h.ScriptNumber = Utils.ToZ(o[2]);
                h.TransactionDate = Utils.toDT(o[3]);
                h.DateReverted = Utils.toDT(o[4]);
                h.RecordedDate = Utils.toDT(o[5]);

                h.PatientNumber = Utils.ToI(o[6]);
                // The long SolreniaPatientNumber is filled through an int conversion here.
                h.SolreniaPatientNumber = Utils.ToI(o[7]);
                h.FirstName = Utils.ToZ(o[8]);
                h.LastName = Utils.ToZ(o[9]);
                h.DrugCode = Utils.ToZ(o[10]);
                h.DrugName = Utils.ToZ(o[11]);
                h.GenericName = Utils.ToZ(o[12]);
                h.Note = Utils.ToZ(o[13]);
                h.Qty = Utils.toD(o[14]);
                h.Timeslot = Convert.ToInt16(o[15]);
                h.zTimeslot = Utils.ToZ(o[16]);
                h.ImportSource = Utils.ToZ(o[17]);
                his.Add(h);
            }

            return his.ToArray();
        }

        /// <summary>
        /// Native SQL against the table and column names, not HQL, so it returns only id, drug code
        /// and patient number; every other field of the returned objects stays at its default.
        /// </summary>
        public static List<VPB_History> HistoriesByIds(List<int> ids)
        {
            string sql = string.Format(@"
                                        select 
                                            vb.VPB_HISTORY_ID,
                                            vb.DRUG_CODE,
                                            vb.PPP_PAT_NUM
                                        From VPB_HISTORY vb 
                                        where vb.VPB_HISTORY_ID IN({0}) ", string.Join<int>(",", ids));

            // ActiveRecordMediator.Execute hands over the current NHibernate session so a raw SQL
            // query can run inside ActiveRecord's session scope.
            IList results = (IList)ActiveRecordMediator<VPB_History>.Execute(delegate (NHibernate.ISession session, object instance)
            {
                NHibernate.IQuery query = session.CreateSQLQuery(sql);
                return query.List<object>();
            }, null);

            List<VPB_History> his = new List<VPB_History>();

            foreach (object[] o in results)
            {
                VPB_History h = new VPB_History();
                // Cast directly, so the database driver must return the id column as a boxed int.
                h.Id = (int)o[0];
                h.DrugCode = Utils.ToZ(o[1]);
                h.PatientNumber = Utils.ToI(o[2]);
                his.Add(h);
            }

            return his;
        }

        /// <summary>
        /// Builds a synthetic opening-balance record from all non-reverted rows for the patient and
        /// drug recorded before fromDate, in Id order. The same object is overwritten per row, so
        /// names and codes end up from the last row, while Qty holds the running balance.
        /// </summary>
        internal static VPB_History FindLastTransactionBeforeFromDate(int patientId, string drugCode, DateTime fromDate)
        {
            // fromDate is cut to its day, so rows recorded any time before midnight of that day
            // are included.
            string sql = string.Format(@"select p.Id, p.TransType, p.ScriptNumber, p.TransactionDate,
                    p.DateReverted, p.RecordedDate, p.PatientNumber, p.SolreniaPatientNumber,
                    p.FirstName, p.LastName, p.DrugCode, p.DrugName, p.GenericName,
                    p.Note, p.Qty, p.Timeslot, p.zTimeslot, p.ImportSource
                    from VPB_History p, Patient pat 
                    where p.PatientNumber = pat.Id and pat.Id = {0} and p.DrugCode = ?
                    and p.RecordedDate < '{1}' and p.DateReverted <= '1900-01-01' order by p.Id", patientId, fromDate.ToString("yyyy-MM-dd"));

            SimpleQuery<object[]> query = new SimpleQuery<object[]>(typeof(VPB_History), sql, drugCode);
            object[][] rows = query.Execute();

            // Created before the loop, so the method always returns an object: with no matching
            // rows it has Qty 0, Id 0 and the opening note, but a null TransType.
            VPB_History h = new VPB_History();

            double balance = 0d;

            foreach (object[] o in rows)
            {
                // Every opening record is labelled as packing and gets empty transaction and
                // recorded dates, whatever the source rows were.
                h.TransType = Consts.VPB_PACKING; ;
                h.ScriptNumber = Utils.ToZ(o[2]);
                h.TransactionDate = Consts.EmptyDate;
                h.DateReverted = Utils.toDT(o[4]);
                h.RecordedDate = Consts.EmptyDate;

                h.PatientNumber = Utils.ToI(o[6]);
                h.SolreniaPatientNumber = Utils.ToI(o[7]);
                h.FirstName = Utils.ToZ(o[8]);
                h.LastName = Utils.ToZ(o[9]);
                h.DrugCode = Utils.ToZ(o[10]);
                h.DrugName = Utils.ToZ(o[11]);
                h.GenericName = Utils.ToZ(o[12]);
                h.Note = Utils.ToZ(o[13]);
                if (!h.HasReverted)
                {
                    // Imported rows replace the balance and other rows add to it. For rows with
                    // quantities 10, -3, an imported 20, then -2, the balance runs 10, 7, 20, 18,
                    // so the opening Qty is 18.
                    if (h.IsImportedFromExcelOriCare)
                    {
                        balance = Utils.toD(o[14]);
                    }
                    else
                    {
                        balance += Utils.toD(o[14]);
                    }
                }
                h.Qty = balance;
                h.Timeslot = Convert.ToInt16(o[15]);
                h.zTimeslot = Utils.ToZ(o[16]);
                h.ImportSource = Utils.ToZ(o[17]);
            }
            // Id 0 keeps the synthetic record from being mistaken for a stored row, and a
            // SmartSave on it would insert instead of update.
            h.Id = 0;
            h.Note = "Opening Balance";
            return h;
        }

        /// <summary>
        /// Returns the rows recorded within the date range for one patient and drug, optionally
        /// preceded by the computed opening balance so a caller can fold quantities into a running
        /// total. Unlike the other balance query it also loads the batch, pack and prescription
        /// fields.
        /// </summary>
        public static VPB_History[] PatientBalanceHistories(int patientId, string drugCode, DateTime fromDate, DateTime toDate,bool addStartingRecord)
        {
            // The upper bound is the day after toDate at midnight and Between includes it: for
            // toDate on day X, every row recorded during X and any stamped exactly at the start of
            // X+1 are returned.
            string sql = string.Format(@"select p.Id, p.TransType, p.ScriptNumber, p.TransactionDate,
                    p.DateReverted, p.RecordedDate, p.PatientNumber, p.SolreniaPatientNumber,
                    p.FirstName, p.LastName, p.DrugCode, p.DrugName, p.GenericName,
                    p.Note, p.Qty, p.Timeslot, p.zTimeslot, p.ImportSource, p.BatchId, p.PackStartDate, p.Weeks, p.PackType, p. PrescriptionId, p.IsUnitDose,
                    p.UpdateUserID, p.DrugScannedSameGenericAsThePackedOne
                    from VPB_History p, Patient pat 
                    where p.PatientNumber = pat.Id and pat.Id = {0} and p.DrugCode = ?
                    and p.RecordedDate between '{1}' and '{2}'", patientId, fromDate.ToString("yyyy-MM-dd"), toDate.AddDays(1).ToString("yyyy-MM-dd"));

            SimpleQuery<object[]> query = new SimpleQuery<object[]>(typeof(VPB_History), sql, drugCode);
            object[][] rows = query.Execute();

            List<VPB_History> his = new List<VPB_History>();

            if (addStartingRecord)
            {
                // The opening record goes first in the list, ahead of all range rows, so a running
                // sum starts from it.
                VPB_History startRec = FindLastTransactionBeforeFromDate(patientId, drugCode, fromDate);
                if (startRec != null) his.Add(startRec);
            }

            // Range rows are not explicitly ordered; the order is whatever the database returns.
            foreach (object[] o in rows)
            {
                VPB_History h = new VPB_History();
                h.Id = Utils.ToI(o[0]);
                h.TransType = Utils.ToZ(o[1]);
                h.ScriptNumber = Utils.ToZ(o[2]);
                h.TransactionDate = Utils.toDT(o[3]);
                h.DateReverted = Utils.toDT(o[4]);
                h.RecordedDate = Utils.toDT(o[5]);

                h.PatientNumber = Utils.ToI(o[6]);
                h.SolreniaPatientNumber = Utils.ToI(o[7]);
                h.FirstName = Utils.ToZ(o[8]);
                h.LastName = Utils.ToZ(o[9]);
                h.DrugCode = Utils.ToZ(o[10]);
                h.DrugName = Utils.ToZ(o[11]);
                h.GenericName = Utils.ToZ(o[12]);
                h.Note = Utils.ToZ(o[13]);
                h.Qty = Utils.toD(o[14]);
                h.Timeslot = Convert.ToInt16(o[15]);
                h.zTimeslot = Utils.ToZ(o[16]);
                h.ImportSource = Utils.ToZ(o[17]);
                //BatchId, PackStartDate, Weeks, PackType, PrescriptionId, IsUnitDose
                h.BatchId = Utils.ToI(o[18]);
                h.PackStartDate = Utils.toDT(o[19]);
                h.Weeks = Utils.ToI(o[20]);
                h.PackType = Utils.ToZ(o[21]);
                h.PrescriptionId = Utils.ToI(o[22]);
                h.IsUnitDose = Utils.ToBool(o[23]);
                h.UpdateUserID = Utils.ToI(o[24]);
                h.DrugScannedSameGenericAsThePackedOne = Utils.ToZ(o[25]);
                his.Add(h);
            }

            return his.ToArray();
        }

        /// <summary>
        /// Every row for the patient and drug with no date filter and no opening record, loading
        /// only the first 18 columns.
        /// </summary>
        internal static VPB_History[] PatientBalanceHistories(int patientId, string drugCode)
        {
            string sql = string.Format(@"select p.Id, p.TransType, p.ScriptNumber, p.TransactionDate,
                    p.DateReverted, p.RecordedDate, p.PatientNumber, p.SolreniaPatientNumber,
                    p.FirstName, p.LastName, p.DrugCode, p.DrugName, p.GenericName,
                    p.Note, p.Qty, p.Timeslot, p.zTimeslot, p.ImportSource
                    from VPB_History p, Patient pat 
                    where p.PatientNumber = pat.Id and pat.Id = {0} and p.DrugCode = ?", patientId);

            SimpleQuery<object[]> query = new SimpleQuery<object[]>(typeof(VPB_History), sql, drugCode);
            object[][] rows = query.Execute();

            List<VPB_History> his = new List<VPB_History>();

            foreach (object[] o in rows)
            {
                VPB_History h = new VPB_History();
                h.Id = Utils.ToI(o[0]);
                h.TransType = Utils.ToZ(o[1]);
                h.ScriptNumber = Utils.ToZ(o[2]);
                h.TransactionDate = Utils.toDT(o[3]);
                h.DateReverted = Utils.toDT(o[4]);
                h.RecordedDate = Utils.toDT(o[5]);

                h.PatientNumber = Utils.ToI(o[6]);
                h.SolreniaPatientNumber = Utils.ToI(o[7]);
                h.FirstName = Utils.ToZ(o[8]);
                h.LastName = Utils.ToZ(o[9]);
                h.DrugCode = Utils.ToZ(o[10]);
                h.DrugName = Utils.ToZ(o[11]);
                h.GenericName = Utils.ToZ(o[12]);
                h.Note = Utils.ToZ(o[13]);
                h.Qty = Utils.toD(o[14]);
                h.Timeslot = Convert.ToInt16(o[15]);
                h.zTimeslot = Utils.ToZ(o[16]);
                h.ImportSource = Utils.ToZ(o[17]);
                his.Add(h);
            }

            return his.ToArray();
        }

        /// <summary>
        /// Checks for a non-reverted packing row for the patient and drug on or after the pack
        /// start day. A timeslot of -1 matches any timeslot; otherwise the stored Timeslot must
        /// equal it as given. The ref parameter is only read.
        /// </summary>
        public static bool IsInHistory(int patientNumber, string drugCode, DateTime packStartDate, ref Int16 timeslot)
        {
            string sql = "";

            if (timeslot == -1)
            {
                // The literal 'PAK' is used directly here, where the criteria finders use
                // Consts.VPB_PACKING.
                sql = string.Format(@"select p.Id from VPB_History p where p.PatientNumber = {0} and p.DrugCode = ? 
            and p.TransactionDate >= '{1}' and p.DateReverted <= '1900-01-01' and p.TransType = 'PAK'", patientNumber, packStartDate.ToString("yyyy-MM-dd"));
            }
            else
            {
                sql = string.Format(@"select p.Id from VPB_History p where p.PatientNumber = {0} and p.DrugCode = ? 
            and p.TransactionDate >= '{1}' and p.DateReverted <= '1900-01-01' and p.Timeslot = {2}  and p.TransType = 'PAK'", patientNumber, packStartDate.ToString("yyyy-MM-dd"), timeslot);
            }
           
            SimpleQuery<object> query = new SimpleQuery<object>(typeof(VPB_History), sql, drugCode);
            object[] rows = query.Execute();

            return rows.Length > 0;
        }

        /// <summary>
        /// Duplicate-pack check for one prescription. PRN prescriptions must match the start day
        /// exactly; others match any row from the start day up to, but not including, week × 7 days
        /// later. isManually is copied from the first matching row and left unchanged when nothing
        /// matches.
        /// </summary>
        public static bool IsInHistory(int patientNumber, string drugCode, DateTime packStartDate,int week,string packType, int prescriptionId, bool isPRN, ref Int16 timeslot, ref bool isManually)
        {
            bool result = false;
            string sql = "";

            if (isPRN) //caters for PRN prescription
            {
                sql = string.Format(@"select p.Id, p.Manually from VPB_History p where p.PatientNumber = {0} and p.DrugCode = ? 
            and p.TransactionDate = '{1}' and PackType = ? and p.DateReverted <= '1900-01-01' and p.PrescriptionId = {2}", patientNumber, packStartDate.ToString("yyyy-MM-dd"), prescriptionId);
            }
            else if (timeslot == -1) //caters for regular prescription
            {
                // For a start day D and week 2 the window is D inclusive to D + 14 days exclusive,
                // compared as date strings.
                sql = string.Format(@"select p.Id, p.Manually from VPB_History p where p.PatientNumber = {0} and p.DrugCode = ? 
            and p.TransactionDate >= '{1}' and p.TransactionDate < '{2}' and PackType = ? and p.DateReverted <= '1900-01-01' and p.PrescriptionId = {3}", patientNumber, packStartDate.ToString("yyyy-MM-dd"), packStartDate.AddDays(week * 7).ToString("yyyy-MM-dd"), prescriptionId);
            }
            else
            {
                // The stored Timeslot is compared against timeslot + 1, so a caller passing 0
                // matches rows stored with Timeslot 1; the overload above compares without the
                // offset.
                sql = string.Format(@"select p.Id, p.Manually from VPB_History p where p.PatientNumber = {0} and p.DrugCode = ? 
            and p.TransactionDate >= '{1}' and p.TransactionDate < '{2}' and PackType = ? and p.DateReverted <= '1900-01-01' and p.Timeslot = {3} and p.PrescriptionId = {4}", patientNumber, packStartDate.ToString("yyyy-MM-dd"), packStartDate.AddDays(week * 7).ToString("yyyy-MM-dd"), timeslot + 1, prescriptionId);
            }
            // Positional parameters bind in order: the first ? is the drug code and the second the
            // pack type.
            SimpleQuery<object[]> query = new SimpleQuery<object[]>(typeof(VPB_History), sql, drugCode, packType);
            object[][] rows = query.Execute();

            if (rows.Length > 0)
            {
                isManually = Utils.ToBool(rows[0][1]);
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Same as the detailed IsInHistory, except that non-PRN rows also match when an existing
        /// pack's range covers the start day: its PackStartDate day is on or before it and its
        /// PackEndDateOnWeek is after it.
        /// </summary>
        public static bool IsEqualsHistory(int patientNumber, string drugCode, DateTime packStartDate, int week, string packType, int prescriptionId, bool isPRN, ref Int16 timeslot, ref bool isManually)
        {
            bool result = false;
            string sql = "";

            if (isPRN) //caters for PRN prescription
            {
                sql = string.Format(@"select p.Id, p.Manually from VPB_History p where p.PatientNumber = {0} and p.DrugCode = ? 
            and p.TransactionDate = '{1}' and PackType = ? and p.DateReverted <= '1900-01-01' and p.PrescriptionId = {2}", patientNumber, packStartDate.ToString("yyyy-MM-dd"), prescriptionId);
            }
            else if (timeslot == -1) //caters for regular prescription
            {
                // CONVERT(DATE, …) is SQL Server syntax inside the HQL string, so this query
                // depends on that dialect passing it through.
                sql = string.Format(@"select p.Id, p.Manually from VPB_History p where p.PatientNumber = {0} and p.DrugCode = ? 
            and ((p.TransactionDate >= '{1}' and p.TransactionDate < '{2}') or (CONVERT(DATE, p.PackStartDate) <= '{1}' and p.PackEndDateOnWeek > '{1}')) and PackType = ? and p.DateReverted <= '1900-01-01' and p.PrescriptionId = {3}", patientNumber, packStartDate.ToString("yyyy-MM-dd"), packStartDate.AddDays(week * 7).ToString("yyyy-MM-dd"), prescriptionId);
            }
            else
            {
                // Same timeslot + 1 offset as the detailed IsInHistory overload.
                sql = string.Format(@"select p.Id, p.Manually from VPB_History p where p.PatientNumber = {0} and p.DrugCode = ? 
            and ((p.TransactionDate >= '{1}' and p.TransactionDate < '{2}') or (CONVERT(DATE, p.PackStartDate) <= '{1}' and p.PackEndDateOnWeek > '{1}')) and PackType = ? and p.DateReverted <= '1900-01-01' and p.Timeslot = {3} and p.PrescriptionId = {4}", patientNumber, packStartDate.ToString("yyyy-MM-dd"), packStartDate.AddDays(week * 7).ToString("yyyy-MM-dd"), timeslot + 1, prescriptionId);
            }
            SimpleQuery<object[]> query = new SimpleQuery<object[]>(typeof(VPB_History), sql, drugCode, packType);
            object[][] rows = query.Execute();

            if (rows.Length > 0)
            {
                isManually = Utils.ToBool(rows[0][1]);
                result = true;
            }

            return result;
        }
        
        /// <summary>
        /// True when the patient has any non-reverted packing row on or after the pack start day,
        /// for any drug.
        /// </summary>
        public static bool IsInHistory(int patientNumber, DateTime packStartDate)
        {
            string sql = string.Format(@"select p.Id from VPB_History p where p.PatientNumber = {0} " +
            "and p.TransactionDate >= '{1}' and p.DateReverted <= '1900-01-01' and p.TransType = 'PAK'", patientNumber, packStartDate.ToString("yyyy-MM-dd"));           

            SimpleQuery<object> query = new SimpleQuery<object>(typeof(VPB_History), sql);
            object[] rows = query.Execute();

            return rows.Length > 0;
        }

        /// <summary>
        /// Display name: the drug name in upper case alone, or "generic - DRUG" when a generic name
        /// exists. For generic "Paracetamol" and drug "Panadol" it gives "paracetamol - PANADOL".
        /// Both names must be non-null, or Length and ToUpper throw.
        /// </summary>
        public string cuiDrugName
        {
            get
            {
                if (this.GenericName.Length == 0)
                    return Utils.ToZ(string.Format("{0}", this.DrugName.ToUpper()));
                else                
                    return Utils.ToZ(string.Format("{0} - {1}", this.GenericName.ToLower(), this.DrugName.ToUpper()));
            }
        }
        
        /// <summary>
        /// Records one packed dose as a negative packing transaction and saves it immediately.
        /// </summary>
        public static VPB_History Subtract(
            Patient patient, 
            Prescription p, 
            DateTime adminDate, 
            string adminTime, 
            Int16 timeslot,
            double dose, 
            string batchNumber, 
            int currentUserID, 
            string importSource, 
            bool isManually, 
            DateTime packStartDate,
            int weeks,
            bool isUnitDose,
            string note = "")
        {
            // Nothing is saved and null is returned when the administration time is blank or the
            // dose is zero or negative; a null adminTime throws from Trim.
            if (string.IsNullOrEmpty(adminTime.Trim()) || dose <= 0) return null;

            VPB_History h = new VPB_History();
            h.DrugCode = p.DrugCode;
            h.DrugName = p.DrugName;
            h.FirstName = patient.Firstname;
            h.SolreniaPatientNumber = patient.SolreniaPatientId;
            h.GenericName = p.AltName;
            h.LastName = patient.Lastname;
            h.PatientNumber = patient.Id;
            h.RecordedDate = DateTime.Now;
            // Without a batch number the script number becomes "0".
            if (batchNumber != null)
            {
                h.ScriptNumber = batchNumber;
            }
            else { h.ScriptNumber = "0"; }
            h.TransactionDate = adminDate;
            h.TransType = Consts.VPB_PACKING;
            // Packing consumes stock, so the dose is stored negated: a dose of 2.5 becomes Qty
            // -2.5.
            h.Qty = dose * (-1);
            h.Timeslot = timeslot;
            h.zTimeslot = adminTime;
            h.ImportSource = importSource;
            h.UpdateUserID = currentUserID;
            h.PackType = p.PackType;
            h.PrescriptionId = p.Id;
            h.Manually = isManually;
            h.PackStartDate = packStartDate;
            h.Weeks = weeks;
            h.Note = note;
            h.IsUnitDose = isUnitDose;
            // For weeks 2 and a pack start on day D, the end is D + 14 days at midnight;
            // IsEqualsHistory's coverage test relies on this end being after the covered days.
            h.PackEndDateOnWeek = packStartDate.AddDays(7 * weeks).Date;

            // Keeps the constructor's null when the prescription carries no substitution value.
            if(!string.IsNullOrEmpty(p.DrugScannedSameGenericAsThePackedOne)) h.DrugScannedSameGenericAsThePackedOne = p.DrugScannedSameGenericAsThePackedOne;

            // The new row has Id 0, so SmartSave inserts it with a fresh key.
            h.SmartSave();
            return h;
        }

        /// <summary>
        /// Negative-quantity entry with a caller-chosen transaction type and no validation: a zero
        /// or negative dose is saved as given, negated. Timeslot, batch and pack dates keep
        /// constructor defaults.
        /// </summary>
        public static VPB_History ManuallySubtract(Patient patient, Prescription p, DateTime adminDate, double dose, int currentUserID, string transType, string importSource, string note, bool isManually)
        {
            VPB_History h = new VPB_History();
            h.DrugCode = p.DrugCode;
            h.DrugName = p.DrugName;
            h.FirstName = patient.Firstname;
            h.SolreniaPatientNumber = patient.SolreniaPatientId;
            h.GenericName = p.AltName;
            h.LastName = patient.Lastname;
            h.PatientNumber = patient.Id;
            h.RecordedDate = DateTime.Now;
            h.ScriptNumber = "0";
            h.TransactionDate = adminDate;
            h.TransType = transType;
            h.Qty = dose * (-1);
            h.ImportSource = importSource;
            h.UpdateUserID = currentUserID;
            h.PackType = p.PackType;
            h.PrescriptionId = p.Id;
            h.Manually = isManually;
            h.Note = note;

            h.SmartSave();
            return h;
        }

        /// <summary>
        /// Counterpart of Subtract that stores the dose as a positive packing quantity, with the
        /// import source fixed to "SACHET" and no pack type; the same blank-time and
        /// non-positive-dose rule returns null without saving.
        /// </summary>
        public static VPB_History Addition(Patient patient, Prescription p, DateTime adminDate, string adminTime, Int16 timeslot, double dose, string batchNumber, int currentUserID)
        {
            if (string.IsNullOrEmpty(adminTime.Trim()) || dose <= 0) return null;

            VPB_History h = new VPB_History();
            h.DrugCode = p.DrugCode;
            h.DrugName = p.DrugName;
            h.FirstName = patient.Firstname;
            h.SolreniaPatientNumber = patient.SolreniaPatientId;
            h.GenericName = p.AltName;
            h.LastName = patient.Lastname;
            h.PatientNumber = patient.Id;
            h.RecordedDate = DateTime.Now;
            if (batchNumber != null)
            {
                h.ScriptNumber = batchNumber;
            }
            else { h.ScriptNumber = "0"; }
            h.TransactionDate = adminDate;
            h.TransType = Consts.VPB_PACKING;
            h.Qty = dose;
            h.Timeslot = timeslot;
            h.zTimeslot = adminTime;
            h.ImportSource = "SACHET";
            h.UpdateUserID = currentUserID;
            h.PackType = string.Empty;           

            h.SmartSave();
            return h;
        }
  
        /// <summary>
        /// Saves a transaction of any type with the quantity stored as given, drug details taken
        /// from the balance record and no return value.
        /// </summary>
        public static void AddTransaction(string transType, DateTime transDate, Patient patient, VPB_Balance balance, string scriptNum, double qty, string note, int currentUserID)
        {
            VPB_History h = new VPB_History()
            {
                TransType = transType,
                TransactionDate = transDate,
                RecordedDate = DateTime.Now,
                SolreniaPatientNumber = patient.SolreniaPatientId,
                FirstName = patient.Firstname,
                LastName = patient.Lastname,
                DrugCode = balance.DrugCode,
                DrugName = balance.DrugName,
                GenericName = balance.GenericName,
                ScriptNumber = scriptNum,
                Qty = qty,
                Note = note,
                PatientNumber = patient.Id,
                UpdateUserID = currentUserID,
                PackType = string.Empty
            };

            h.SmartSave();
        }

        /// <summary>
        /// Dispensing rows for a script on an exact transaction day; the day-only TransactionDate
        /// means date should have no time part.
        /// </summary>
        public static VPB_History[] FindByScriptNumberAndDateTrans(string scriptNum, DateTime date)
        {
            return (VPB_History[])VPB_History.FindAll(typeof(VPB_History),
                Restrictions.Conjunction().
                Add(Restrictions.Eq("ScriptNumber", scriptNum)).
                Add(Restrictions.Eq("TransType", Consts.VPB_DISPENSING)).
                Add(Restrictions.Eq("TransactionDate", date)));
        }

        /// <summary>
        /// All rows of one transaction type, with no ordering.
        /// </summary>
        public static VPB_History[] FindByTransType (string transType)
        {
            return (VPB_History[])VPB_History.FindAllByProperty(typeof(VPB_History), "TransType", transType);
        }
             
        #region Reports

        /// <summary>
        /// Builds a packing report table across facilities, summing quantities per facility, record
        /// timestamp, batch and drug, with the drug's barcode joined from DRUGAPN where one exists.
        /// </summary>
        public static DataTable GetPackingHistories(int[] facilityIds, DateTime from, DateTime to)
        {
            from = from.Date;
            // The window becomes midnight of from through midnight of the day after to, inclusive
            // on both ends by BETWEEN.
            to = to.AddDays(1).Date;

            // Facility ids are joined into the IN list text; the date bounds are bound as named
            // parameters instead.
            string facIdLine = string.Join(",", facilityIds.Select(x => x.ToString()).ToArray());

            // Native SQL over table names. Grouping by DATE_RECORDED, which keeps its time, means
            // only rows with the same timestamp, batch and drug are summed into one line.
            string sql = string.Format(@"select 
FAC.CODE as 'FacilityCode',
FAC.NAME as 'FacilityName', 
VPB.DATE_RECORDED as DateRecorded,
VPB.BATCH_ID as 'BatchId',
concat(VPB.DRUG_NAME,' [',VPB.DRUG_CODE,']') as DrugName,
APN.DRUGAPN as DrugAPN,
SUM(VPB.QTY) as 'DrugQty'
from 
PATIENT as PAT,
FACILITY as FAC,
VPB_HISTORY as VPB
LEFT JOIN DRUGAPN as APN on VPB.DRUG_CODE=APN.DRUGCODE
where
VPB.TRANS_TYPE='PAK' and VPB.PPP_PAT_NUM=PAT.PATID and PAT.FAC_PATID=FAC.FACID
and PAT.FAC_PATID in ({0}) and VPB.DATE_RECORDED BETWEEN :start AND :end
GROUP BY FAC.CODE, FAC.NAME, VPB.DATE_RECORDED, VPB.BATCH_ID, VPB.DRUG_CODE, VPB.DRUG_NAME, APN.DRUGAPN
ORDER BY VPB.DATE_RECORDED, BATCH_ID, VPB.DRUG_NAME", facIdLine);

            IList<object> results = (IList<object>)ActiveRecordMediator<VPB_History>.Execute(delegate(NHibernate.ISession session, object instance)
            {
                NHibernate.IQuery query = session.CreateSQLQuery(sql);
                query.SetParameter("start", from);
                query.SetParameter("end", to);
                return query.List<object>();
            }, null);

            // Only the Date column is typed; the others default to string columns, so the ints and
            // doubles assigned below are stored as their text.
            DataTable dt = new DataTable();


            dt.Columns.Add("Facility Code");
            dt.Columns.Add("Facility");
            dt.Columns.Add("Date", typeof(DateTime));
            dt.Columns.Add("Batch ID");
            dt.Columns.Add("Drug");
            dt.Columns.Add("Drug Barcode");
            dt.Columns.Add("Drug Quantity");
            
            foreach (object[] o in results)
            {
                DataRow row = dt.NewRow();
                // Indexes follow the select list: code, name, recorded date, batch, combined drug
                // label, barcode, summed quantity.
                row["Facility Code"] = Utils.ToZ(o[0]);
                row["Facility"] = Utils.ToZ(o[1]);
                row["Date"] = Utils.toDT(o[2]);
                row["Batch ID"] = Utils.ToI(o[3]);
                row["Drug"] = Utils.ToZ(o[4]);
                row["Drug Barcode"] = Utils.ToZ(o[5]);
                row["Drug Quantity"] = Utils.toD(o[6]);
                dt.Rows.Add(row);
            }

            return dt;
        }

        #endregion

        /// <summary>
        /// Direct table update of one row that sets user and import source and clears the pack
        /// type; the loaded entity is not touched, so an object already in memory still holds the
        /// old values. The result list is discarded.
        /// </summary>
        public static void UpdateVPB_HistoryById(int id,string importSource,string userId) {
            string sql = string.Format(@" update VPB_HISTORY set UPDATED_BY = :userId, IMPORT_SOURCE = :importSource , PACK_TYPE = '' WHERE VPB_HISTORY_ID = {0} ", id);

            IList<object> results = (IList<object>)ActiveRecordMediator<VPB_History>.Execute(delegate (NHibernate.ISession session, object instance)
            {
                NHibernate.IQuery query = session.CreateSQLQuery(sql);
                query.SetParameter("userId", userId);
                query.SetParameter("importSource", importSource);
                return query.List<object>();
            }, null);
        }

        public static void UpdateDateRevertedVPB_HistoryByIds(List<int> ids) {
            // Stamps the database server's current date as the revert date on each listed row. The
            // queries here that keep only rows with DateReverted on or before 1900-01-01 then
            // exclude them.
            string sql = string.Format(@" update VPB_HISTORY set DATE_REVERTED = GETDATE()  WHERE VPB_HISTORY_ID IN({0}) ", string.Join<int>(",", ids));

            IList<object> results = (IList<object>)ActiveRecordMediator<VPB_History>.Execute(delegate (NHibernate.ISession session, object instance)
            {
                NHibernate.IQuery query = session.CreateSQLQuery(sql);
                return query.List<object>();
            }, null);          

        }
        /// <summary>
        /// Bulk form of UpdateVPB_HistoryById for several ids: same columns, but the user id is
        /// formatted into the SQL as an int rather than bound.
        /// </summary>
        public static void UpdateImportSourceAndUserIdVPB_HistoryByIds(List<int> ids,string importSource,int userId)
        {
            string sql = string.Format(@" update VPB_HISTORY set UPDATED_BY = {0},IMPORT_SOURCE = :importSource , PACK_TYPE = ''   WHERE VPB_HISTORY_ID IN({1}) ", userId, string.Join<int>(",", ids));

            IList<object> results = (IList<object>)ActiveRecordMediator<VPB_History>.Execute(delegate (NHibernate.ISession session, object instance)
            {
                NHibernate.IQuery query = session.CreateSQLQuery(sql);
                query.SetParameter("importSource", importSource);
                return query.List<object>();
            }, null);

        }       
    }
}
