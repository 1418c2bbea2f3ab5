/*
 * Four typed tables and their typed row classes, wired so that both NewRow and an adapter's Fill
 * produce the matching row subclass. Each table class overrides NewRowFromBuilder and, through
 * SolreniaDataTable, GetRowType, so the indexer's cast to the row type succeeds. Row getters go
 * through SolreniaDataRow.Get, which refuses DBNull; setters store the value directly. The
 * constructor registers each table under its name, so DataSet lookups by name and the typed
 * properties reach the same object.
 */
using System;
using System.Data;

namespace SyriVia
{
    /// <summary>
    /// Typed dataset over the Solrenia and pack tables: nursing, patient, med and drug, each with
    /// the columns the managers read and write. An adapter fills a table by its name, e.g.
    /// Fill(ds, "nursing"); columns a "select *" brings in beyond these are added untyped.
    /// Reading a typed column that holds DBNull throws StrongTypingException, which is why rows
    /// are passed through SolreniaServiceUtils.FillDBNull before they are written.
    /// </summary>
    public class dbSOLRENIA : DataSet
    {
        /// <summary>
        /// Created once in the constructor and never reassigned, so the properties below return the
        /// same instance before and after a Fill.
        /// </summary>
        private nursingDataTable tablenursing;
        private patientDataTable tablepatient;
        private medDataTable tablemed;
        private drugDataTable tabledrug;

        /// <summary>
        /// Each Tables.Add registers the table under its own name, which is how Fill(ds, "med")
        /// fills the object ds.med returns; Add order gives Tables indexes nursing 0, patient 1,
        /// med 2, drug 3.
        /// </summary>
        public dbSOLRENIA()
        {
            DataSetName = "dbSOLRENIA";
            tablenursing = new nursingDataTable();
            tablepatient = new patientDataTable();
            tablemed = new medDataTable();
            tabledrug = new drugDataTable();
            Tables.Add(tablenursing);
            Tables.Add(tablepatient);
            Tables.Add(tablemed);
            Tables.Add(tabledrug);
        }

        public nursingDataTable nursing { get { return tablenursing; } }
        public patientDataTable patient { get { return tablepatient; } }
        public medDataTable med { get { return tablemed; } }
        public drugDataTable drug { get { return tabledrug; } }

        /// <summary>
        /// Columns are appended in the order given, so the sequence of calls in each constructor
        /// fixes the ordinals; adding a name twice makes Columns.Add throw DuplicateNameException.
        /// </summary>
        private static void AddColumns(DataTable table, Type type, params string[] names)
        {
            foreach (string name in names)
            {
                table.Columns.Add(name, type);
            }
        }

        /// <summary>
        /// The rows of one table, by position.
        /// </summary>
        public abstract class SolreniaDataTable<TRow> : DataTable where TRow : DataRow
        {
            /// <summary>
            /// The name passed here becomes TableName, the key an adapter fills by and the name
            /// used in Get's error message.
            /// </summary>
            protected SolreniaDataTable(string tableName) : base(tableName)
            {
            }

            /// <summary>
            /// Counts every entry in Rows, including rows marked Deleted that have not yet been
            /// accepted.
            /// </summary>
            public int Count { get { return Rows.Count; } }

            /// <summary>
            /// The cast holds because each subclass's NewRowFromBuilder builds TRow; an index
            /// outside 0..Count-1 throws from Rows.
            /// </summary>
            public TRow this[int index] { get { return (TRow)Rows[index]; } }

            /// <summary>
            /// Tells DataTable which row class this table holds; it must agree with the class
            /// NewRowFromBuilder returns.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(TRow);
            }
        }

        /// <summary>
        /// Typed access to the columns of a row.
        /// </summary>
        public abstract class SolreniaDataRow : DataRow
        {
            /// <summary>
            /// Rows are only built through the DataRowBuilder a table supplies, in
            /// NewRowFromBuilder.
            /// </summary>
            protected SolreniaDataRow(DataRowBuilder rb) : base(rb)
            {
            }

            /// <summary>
            /// Looks the column up by name, so an unknown name throws from the indexer before the
            /// DBNull check.
            /// </summary>
            protected T Get<T>(string column)
            {
                object value = this[column];
                if (value == DBNull.Value)
                {
                    throw new StrongTypingException(string.Format("The value for column '{0}' in table '{1}' is DBNull.", column, Table.TableName));
                }
                // This is an unboxing cast, so T must be the column's exact type: reading the
                // decimal mrefno as int throws InvalidCastException, while Get<decimal> after
                // FillDBNull returns 0.
                return (T)value;
            }
        }

        /// <summary>
        /// Sixteen columns: ncode to nsuburb at ordinals 0-3, npcode 4, nphone 5, nfax 6,
        /// ntimeslot1-8 at 7-14, nendate 15.
        /// </summary>
        public class nursingDataTable : SolreniaDataTable<nursingRow>
        {
            public nursingDataTable() : base("nursing")
            {
                AddColumns(this, typeof(string), "ncode", "nname", "naddress", "nsuburb");
                AddColumns(this, typeof(decimal), "npcode");
                AddColumns(this, typeof(string), "nphone", "nfax", "ntimeslot1", "ntimeslot2", "ntimeslot3", "ntimeslot4", "ntimeslot5", "ntimeslot6", "ntimeslot7", "ntimeslot8");
                AddColumns(this, typeof(DateTime), "nendate");
            }

            /// <summary>
            /// The new row is detached and every column is DBNull, so its getters throw until each
            /// column is set or FillDBNull has run.
            /// </summary>
            public nursingRow NewnursingRow()
            {
                return (nursingRow)NewRow();
            }

            /// <summary>
            /// Marks the row Added, which is what makes an adapter's Update insert it; a row
            /// already in a table makes Rows.Add throw ArgumentException.
            /// </summary>
            public void AddnursingRow(nursingRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// Without this override NewRow and Fill would create plain DataRow objects and the
            /// casts in NewnursingRow and the indexer would fail.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new nursingRow(builder);
            }
        }

        /// <summary>
        /// Getters throw StrongTypingException on DBNull; setters accept any value of the
        /// property's type without checks.
        /// </summary>
        public class nursingRow : SolreniaDataRow
        {
            internal nursingRow(DataRowBuilder rb) : base(rb)
            {
            }

            public string ncode { get { return Get<string>("ncode"); } set { this["ncode"] = value; } }
            public string nname { get { return Get<string>("nname"); } set { this["nname"] = value; } }
            public string naddress { get { return Get<string>("naddress"); } set { this["naddress"] = value; } }
            public string nsuburb { get { return Get<string>("nsuburb"); } set { this["nsuburb"] = value; } }
            /// <summary>
            /// The only non-text, non-date column of nursing; FillDBNull writes 0 here when it is
            /// unset.
            /// </summary>
            public decimal npcode { get { return Get<decimal>("npcode"); } set { this["npcode"] = value; } }
            public string nphone { get { return Get<string>("nphone"); } set { this["nphone"] = value; } }
            public string nfax { get { return Get<string>("nfax"); } set { this["nfax"] = value; } }
            public string ntimeslot1 { get { return Get<string>("ntimeslot1"); } set { this["ntimeslot1"] = value; } }
            public string ntimeslot2 { get { return Get<string>("ntimeslot2"); } set { this["ntimeslot2"] = value; } }
            public string ntimeslot3 { get { return Get<string>("ntimeslot3"); } set { this["ntimeslot3"] = value; } }
            public string ntimeslot4 { get { return Get<string>("ntimeslot4"); } set { this["ntimeslot4"] = value; } }
            public string ntimeslot5 { get { return Get<string>("ntimeslot5"); } set { this["ntimeslot5"] = value; } }
            public string ntimeslot6 { get { return Get<string>("ntimeslot6"); } set { this["ntimeslot6"] = value; } }
            public string ntimeslot7 { get { return Get<string>("ntimeslot7"); } set { this["ntimeslot7"] = value; } }
            public string ntimeslot8 { get { return Get<string>("ntimeslot8"); } set { this["ntimeslot8"] = value; } }
            /// <summary>
            /// An unset nendate is written as FillDBNull's empty date, not as DBNull.
            /// </summary>
            public DateTime nendate { get { return Get<DateTime>("nendate"); } set { this["nendate"] = value; } }
        }

        /// <summary>
        /// Ten columns: pnumber 0, psurname to pstatus 1-5, pbirthdate 6, pnursecode 7, paddress 8,
        /// proomno 9.
        /// </summary>
        public class patientDataTable : SolreniaDataTable<patientRow>
        {
            public patientDataTable() : base("patient")
            {
                AddColumns(this, typeof(decimal), "pnumber");
                AddColumns(this, typeof(string), "psurname", "pfirstname", "ptitle", "psex", "pstatus");
                AddColumns(this, typeof(DateTime), "pbirthdate");
                AddColumns(this, typeof(string), "pnursecode", "paddress", "proomno");
            }

            /// <summary>
            /// Detached and all DBNull, like NewnursingRow.
            /// </summary>
            public patientRow NewpatientRow()
            {
                return (patientRow)NewRow();
            }

            /// <summary>
            /// Marks the row Added for the adapter's insert.
            /// </summary>
            public void AddpatientRow(patientRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// Makes NewRow and Fill produce patientRow.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new patientRow(builder);
            }
        }

        /// <summary>
        /// Same getter and setter rules as nursingRow.
        /// </summary>
        public class patientRow : SolreniaDataRow
        {
            internal patientRow(DataRowBuilder rb) : base(rb)
            {
            }

            /// <summary>
            /// Stored as decimal, so an int patient id such as 42 has to be converted to 42m to
            /// compare or assign.
            /// </summary>
            public decimal pnumber { get { return Get<decimal>("pnumber"); } set { this["pnumber"] = value; } }
            public string psurname { get { return Get<string>("psurname"); } set { this["psurname"] = value; } }
            public string pfirstname { get { return Get<string>("pfirstname"); } set { this["pfirstname"] = value; } }
            public string ptitle { get { return Get<string>("ptitle"); } set { this["ptitle"] = value; } }
            public string psex { get { return Get<string>("psex"); } set { this["psex"] = value; } }
            public string pstatus { get { return Get<string>("pstatus"); } set { this["pstatus"] = value; } }
            /// <summary>
            /// Reading this before it is set throws; FillDBNull replaces an unset value with its
            /// empty date.
            /// </summary>
            public DateTime pbirthdate { get { return Get<DateTime>("pbirthdate"); } set { this["pbirthdate"] = value; } }
            public string pnursecode { get { return Get<string>("pnursecode"); } set { this["pnursecode"] = value; } }
            public string paddress { get { return Get<string>("paddress"); } set { this["paddress"] = value; } }
            public string proomno { get { return Get<string>("proomno"); } set { this["proomno"] = value; } }
        }

        /// <summary>
        /// Twenty-one columns: mpnumber 0, mrefno 1, mpaktray 2, msdrugcode to mdescrptn 3-8,
        /// mstartdate 9, menddate 10, mfrequency 11, mdosedays 12, mbeforeb to matnight 13-20.
        /// </summary>
        public class medDataTable : SolreniaDataTable<medRow>
        {
            public medDataTable() : base("med")
            {
                // MedManager's update and delete commands find a row by mpnumber and mrefno
                // together.
                AddColumns(this, typeof(decimal), "mpnumber", "mrefno", "mpaktray");
                AddColumns(this, typeof(string), "msdrugcode", "msdrugname", "msaltname", "mssigs", "mstatus", "mdescrptn");
                AddColumns(this, typeof(DateTime), "mstartdate", "menddate");
                // Eight columns from mbeforeb to matnight, the same count as nursing's ntimeslot
                // columns.
                AddColumns(this, typeof(decimal), "mfrequency", "mdosedays", "mbeforeb", "mafterb", "mbeforel", "mafterl", "mbefored", "mafterd", "mbedtime", "matnight");
            }

            /// <summary>
            /// Detached and all DBNull; MedManager.AddMed expects the caller to have built it
            /// through this table.
            /// </summary>
            public medRow NewmedRow()
            {
                return (medRow)NewRow();
            }

            /// <summary>
            /// AddMed calls this before Update, so the row is in the Added state when the insert
            /// runs.
            /// </summary>
            public void AddmedRow(medRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// Makes NewRow and Fill produce medRow.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new medRow(builder);
            }
        }

        /// <summary>
        /// Same getter and setter rules as nursingRow; UpdateMed reads nineteen of these getters,
        /// so any of them left DBNull makes it throw before the command runs.
        /// </summary>
        public class medRow : SolreniaDataRow
        {
            internal medRow(DataRowBuilder rb) : base(rb)
            {
            }

            public decimal mpnumber { get { return Get<decimal>("mpnumber"); } set { this["mpnumber"] = value; } }
            /// <summary>
            /// MedManager.GetLastRefNo reports the highest value of this column for a patient, or 0
            /// when the patient has none.
            /// </summary>
            public decimal mrefno { get { return Get<decimal>("mrefno"); } set { this["mrefno"] = value; } }
            public decimal mpaktray { get { return Get<decimal>("mpaktray"); } set { this["mpaktray"] = value; } }
            public string msdrugcode { get { return Get<string>("msdrugcode"); } set { this["msdrugcode"] = value; } }
            public string msdrugname { get { return Get<string>("msdrugname"); } set { this["msdrugname"] = value; } }
            public string msaltname { get { return Get<string>("msaltname"); } set { this["msaltname"] = value; } }
            public string mssigs { get { return Get<string>("mssigs"); } set { this["mssigs"] = value; } }
            public string mstatus { get { return Get<string>("mstatus"); } set { this["mstatus"] = value; } }
            public string mdescrptn { get { return Get<string>("mdescrptn"); } set { this["mdescrptn"] = value; } }
            /// <summary>
            /// Both date getters throw on DBNull, so unset dates must be filled before UpdateMed
            /// reads them.
            /// </summary>
            public DateTime mstartdate { get { return Get<DateTime>("mstartdate"); } set { this["mstartdate"] = value; } }
            public DateTime menddate { get { return Get<DateTime>("menddate"); } set { this["menddate"] = value; } }
            public decimal mfrequency { get { return Get<decimal>("mfrequency"); } set { this["mfrequency"] = value; } }
            public decimal mdosedays { get { return Get<decimal>("mdosedays"); } set { this["mdosedays"] = value; } }
            public decimal mbeforeb { get { return Get<decimal>("mbeforeb"); } set { this["mbeforeb"] = value; } }
            public decimal mafterb { get { return Get<decimal>("mafterb"); } set { this["mafterb"] = value; } }
            public decimal mbeforel { get { return Get<decimal>("mbeforel"); } set { this["mbeforel"] = value; } }
            public decimal mafterl { get { return Get<decimal>("mafterl"); } set { this["mafterl"] = value; } }
            public decimal mbefored { get { return Get<decimal>("mbefored"); } set { this["mbefored"] = value; } }
            public decimal mafterd { get { return Get<decimal>("mafterd"); } set { this["mafterd"] = value; } }
            public decimal mbedtime { get { return Get<decimal>("mbedtime"); } set { this["mbedtime"] = value; } }
            public decimal matnight { get { return Get<decimal>("matnight"); } set { this["matnight"] = value; } }
        }

        /// <summary>
        /// Five text columns; dcode is the value DrugManager.DeleteDrug matches on.
        /// </summary>
        public class drugDataTable : SolreniaDataTable<drugRow>
        {
            public drugDataTable() : base("drug")
            {
                AddColumns(this, typeof(string), "dcode", "dname", "dgenname", "dstrength", "dformabb");
            }

            /// <summary>
            /// Detached and all DBNull, like the other New*Row methods.
            /// </summary>
            public drugRow NewdrugRow()
            {
                return (drugRow)NewRow();
            }

            /// <summary>
            /// DrugManager.AddDrug calls this so the adapter's Update inserts the row.
            /// </summary>
            public void AdddrugRow(drugRow row)
            {
                Rows.Add(row);
            }

            /// <summary>
            /// Makes NewRow and Fill produce drugRow.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new drugRow(builder);
            }
        }

        /// <summary>
        /// Same getter and setter rules as nursingRow.
        /// </summary>
        public class drugRow : SolreniaDataRow
        {
            internal drugRow(DataRowBuilder rb) : base(rb)
            {
            }

            /// <summary>
            /// The code DrugManager addresses a drug by; reading it when unset throws.
            /// </summary>
            public string dcode { get { return Get<string>("dcode"); } set { this["dcode"] = value; } }
            public string dname { get { return Get<string>("dname"); } set { this["dname"] = value; } }
            public string dgenname { get { return Get<string>("dgenname"); } set { this["dgenname"] = value; } }
            public string dstrength { get { return Get<string>("dstrength"); } set { this["dstrength"] = value; } }
            public string dformabb { get { return Get<string>("dformabb"); } set { this["dformabb"] = value; } }
        }
    }
}
