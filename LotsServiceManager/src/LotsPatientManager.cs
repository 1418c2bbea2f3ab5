/*
 * Reads people together with their institution and default doctor, returning rows whose columns
 * are aliased to fixed names through one shared static column list. LoadPatients first asks
 * LotsFacilityManager whether the lookup code exists, then picks a query text and binds positional
 * parameters in the order of its ? markers. GetPatient fetches one person by ID through the same
 * joins. Both methods log failures and fall back to an empty table, so callers see an empty result
 * or null instead of an exception.
 */
using System;
using System.Linq;
using NLog;
using System.Data.OleDb;
using System.Data;
using Common;

namespace LotsService.Manager
{
    public class LotsPatientManager
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// This column list is spliced into every SELECT here. alreadyImported is a constant 0, and
        /// RoomNumber is returned twice, as PROOMNO and PWARDNO, so reading either column gives the
        /// same value.
        /// </summary>
        private static String selectStmt = @"p.personid as pnumber, p.firstname as pfirstname, p.lastname as psurname, 
p.birthdate as pbirthdate
, p.gender as psex
, 0 as alreadyImported 
, p.address as paddress
, p.suburb as psuburb
, p.MedicareNo PMEDICARE
, p.RoomNumber PROOMNO
, p.RoomNumber PWARDNO
, d.FirstName as DoctorFirstName
, d.LastName as DoctorLastName
, d.FaxNumber
, p.PostCode
, p.CTG as IsCTGRegistered";

        /// <summary>
        /// max becomes the TOP limit, for example 50 gives "select top 50". name narrows the search
        /// only when the facility exists. A null name with an existing facility throws inside the
        /// try, so the error is logged and an empty table is returned.
        /// </summary>
        public static DataTable LoadPatients(OleDbConnection lotsconn, string nhcode, string name, int max, bool newLots = false)
        {
            string pre = "";
            if (newLots)
            {
                pre = "practicare.";
            }

            DataTable r = new DataTable();
            try
            {
                bool facExists = LotsFacilityManager.IsExistingNursingCode(lotsconn, nhcode, newLots);
                // This default text, kept when the facility check is false, filters by lookup code
                // only. For a code that matches no institution it simply returns no rows.
                string sql = String.Format(@"select top {0} {1}
                    from ({2}person p inner join {2}InstitutionNew b on p.InstitutionID = b.InstitutionID ) 
                    left join {2}doctor d on p.DefaultDoctor = d.DoctorID
                    where b.LookupCode = ? 
                    order by p.firstname, p.lastname", max, selectStmt, pre);
                if (facExists)
                {
                    if (name.Length > 0)
                    {
                        // Matches people whose first or last name begins with name. The two name
                        // markers come before the LookupCode marker, and that order fixes the
                        // order of the parameters added below.
                        sql = String.Format(@"select top {0} {1}
                    from ({2}person p inner join {2}InstitutionNew b on p.InstitutionID = b.InstitutionID) 
                    left join {2}doctor d on p.DefaultDoctor = d.DoctorID  where  (p.firstname like ? or p.lastname like ?) 
                    and b.LookupCode = ? 
                    order by p.firstname, p.lastname", max, selectStmt, pre);
                    }
                    else
                    {
                        sql = String.Format(@"select top {0} {1}
                    from ({2}person p inner join {2}InstitutionNew b on p.InstitutionID = b.InstitutionID) 
                    left join {2}doctor d on p.DefaultDoctor = d.DoctorID  where  b.LookupCode = ? 
                    order by p.firstname, p.lastname", max, selectStmt, pre);
                    }
                }

                OleDbCommand sqlcom1 = lotsconn.CreateCommand();
                sqlcom1.CommandText = sql;
                // Parameters must be added in the order the ? markers appear, because OleDb
                // ignores their names. For name "Smi", both name parameters get "Smi%".
                if (facExists && name.Length > 0)
                {
                    sqlcom1.Parameters.AddWithValue("firstname", name + "%");
                    sqlcom1.Parameters.AddWithValue("lastname", name + "%");
                }
                sqlcom1.Parameters.AddWithValue("LookupCode", nhcode ?? "");
                OleDbDataAdapter da = new OleDbDataAdapter(sqlcom1);
                DataSet dataset;
                dataset = new DataSet();
                da.Fill(dataset, "T");
                // If anything above throws, r keeps the empty DataTable created before the try.
                r = dataset.Tables["T"];
            }
            catch (System.Exception e)
            {
                logger.Error(e);
            }

            return r;
        }
        public static DataRow GetPatient(OleDbConnection lotsconn,  int patNum, bool newLots = false)
        {
            string pre = "";
            if (newLots)
            {
                pre = "practicare.";
            }
            DataTable r = new DataTable();
            try
            {
                // Because of the inner join to InstitutionNew, a person without a matching
                // institution is not found.
                String byPatientDOB = String.Format(@"select {1}
                    from ({2}person p inner join {2}InstitutionNew b on p.InstitutionID = b.InstitutionID ) 
                    left join {2}doctor d on p.DefaultDoctor = d.DoctorID
                    where p.personid = {0}", patNum, selectStmt, pre);

                OleDbCommand sqlcom1 = lotsconn.CreateCommand();
                sqlcom1.CommandText = byPatientDOB;
                OleDbDataAdapter da = new OleDbDataAdapter(sqlcom1);
                DataSet dataset;
                dataset = new DataSet();
                da.Fill(dataset, "T");
                r = dataset.Tables["T"];
            }
            catch (System.Exception e)
            {
                logger.Error(e);
            }
            // Only the first row is returned. An empty table, including one left after a logged
            // failure, gives null.
            if (r.Rows.Count > 0)
            {
                return r.Rows[0];
            }
            return null;
        }
    }
}
