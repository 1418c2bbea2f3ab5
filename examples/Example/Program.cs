// Example caller of the back end: the part the front end plays. It starts the data layer on
// PostgreSQL, saves a facility, a patient with a foil and two prescriptions, finds them again, and
// imports the scripts of one patient from the Aquarius web service (or its stand-in).
// Usage: Example.exe [--create-schema] <Aquarius service URL> [Aquarius patient number]
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using AquariusService.Manager;
using AquariusService.Models;
using Castle.ActiveRecord;
using NorviDor.DatabaseModels;

namespace Example
{
    public static class Program
    {
        private const string DefaultConnectionString = "Host=127.0.0.1;Port=5432;Database=backend_test;Username=backend;Password=backend";

        public static int Main(string[] args)
        {
            bool createSchema = args.Contains("--create-schema");
            string[] rest = args.Where(a => a != "--create-schema").ToArray();
            if (rest.Length < 1)
            {
                Console.Error.WriteLine("usage: Example [--create-schema] <Aquarius service URL> [Aquarius patient number]");
                return 2;
            }
            long aquariusPatient = rest.Length > 1 ? long.Parse(rest[1]) : 501;

            // Data layer: the 001 models on PostgreSQL, connection string from BACKEND_DB.
            string connectionString = Environment.GetEnvironmentVariable("BACKEND_DB");
            if (string.IsNullOrEmpty(connectionString))
                connectionString = DefaultConnectionString;
            ActiveRecordStarter.Initialize(new Dictionary<string, string>
            {
                { "dialect", "NHibernate.Dialect.PostgreSQL83Dialect" },
                { "connection.driver_class", "NHibernate.Driver.NpgsqlDriver" },
                { "connection.provider", "NHibernate.Connection.DriverConnectionProvider" },
                { "connection.connection_string", connectionString },
            }, typeof(Patient).Assembly);
            if (createSchema)
            {
                ActiveRecordStarter.CreateSchema();
                Console.WriteLine("Schema created.");
            }

            // Save: ids come from KeyKeeper inside SmartSave.
            var facility = new Facility { Code = "NH1", Name = "Northside Nursing Home" };
            int facId = facility.SmartSave();
            var patient = new Patient { Firstname = "Mary", Lastname = "Citizen", Room = "12", Facility = facility };
            int patId = patient.SmartSave();
            var foil = new Foil { Label = "Blister 1", Patient = patient };
            int foilId = foil.SmartSave();
            new Prescription { DrugCode = "PAR500", DrugName = "PARACETAMOL 500MG TAB", Dir = "TWO TABLETS AT NIGHT", Dose4 = 2, Foil = foil }.SmartSave();
            new Prescription { DrugCode = "MET500", DrugName = "METFORMIN 500MG TAB", Dir = "ONE TABLET TWICE DAILY", Dose1 = 1, Dose3 = 1, Foil = foil }.SmartSave();

            // Find them again.
            Facility fac = Facility.FindById(facId);
            Console.WriteLine("Facility {0}: {1} {2} ({3} facilities in the database)", fac.Id, fac.Code, fac.Name, Facility.FindAll().Length);
            foreach (Patient p in Patient.FindAllByFacility(fac))
            {
                Console.WriteLine("  Patient {0}: {1} {2}, room {3}", p.Id, p.Firstname, p.Lastname, p.Room);
                foreach (Foil f in Foil.FindByPatientId(p.Id))
                {
                    Console.WriteLine("    Foil {0}: {1}", f.Id, f.Label);
                    foreach (Prescription rx in Prescription.FindPrescriptionByFoil(f))
                        Console.WriteLine("      Prescription {0}: {1} {2}, {3} (doses {4}/{5}/{6}/{7})", rx.Id, rx.DrugCode, rx.DrugName, rx.Dir,
                            rx.Dose1, rx.Dose2, rx.Dose3, rx.Dose4);
                }
            }

            // Import: the Aquarius adapter reads its address and branch from AquariusHelper.
            AquariusHelper.ServiceURL = rest[0];
            AquariusHelper.BranchId = "7";
            DataTable scripts = SimpleScriptManager.LoadScripts(aquariusPatient, new DateTime(2024, 1, 1), null);
            Console.WriteLine("Aquarius scripts of patient {0}: {1}", aquariusPatient, scripts.Rows.Count);
            foreach (DataRow r in scripts.Rows)
                Console.WriteLine("  {0} {1} {2} {3}, qty {4}, supplied {5}, repeats {6}, status {7}, dispensed {8}", r["SRXNO"], r["SDRUGCODE"], r["SDRUGDESC"],
                    r["SSIGS"], r["SQTY"], r["SDISPNO"], r["SMAXDISP"], r["SSTATUS"], r["SDISPDATE"]);
            return 0;
        }
    }
}
