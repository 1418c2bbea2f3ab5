/*
 * Maps one MIMS catalogue drug row through Castle ActiveRecord, with one property for each column.
 * Code joins several of the stored values into one compact code string, and ToString joins a few
 * others with semicolons. FindAll loads every row through ActiveRecord. FindDrugsByName instead
 * runs raw SQL on the connection of a session it creates, fills lightweight unsaved objects field
 * by field, and releases the session in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Castle.ActiveRecord;
using NorviDor.Tools;

namespace NorviDor.DatabaseModels
{
    /// <summary>
    /// Drug entry from the MIMS reference catalogue.
    /// </summary>
    [ActiveRecord]
    public class MIMSDrug : ActiveRecordBase
    {
        private int id;
        private int formcode;
        private int packcode;
        private int itemcode;
        private int acsort;
        private string productcode;
        private string mancode;
        private string productname;
        private string form;
        private string compabbrev;
        private string gencode;
        private string tfgeneric;
        private string nominalstrength;
        private string strengthunitcode;

        private string brand;
        private string useIndications;
        private string precautions;

        [Property]
        public string Brand
        {
            get { return brand; }
            set { brand = value; }
        }

        [Property]
        public string UseIndications
        {
            get { return useIndications; }
            set { useIndications = value; }
        }

        [Property]
        public string Precautions
        {
            get { return precautions; }
            set { precautions = value; }
        }

        /// <summary>
        /// The hi/lo generator assigns Id only when a record is saved through ActiveRecord. Objects
        /// built by FindDrugsByName never select the id column, so their Id stays 0.
        /// </summary>
        [PrimaryKey(PrimaryKeyType.HiLo)]
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        [Property]
        public string Productcode
        {
            get { return productcode; }
            set { productcode = value; }
        }

        [Property]
        public string Mancode
        {
            get { return mancode; }
            set { mancode = value; }
        }

        [Property]
        public string Productname
        {
            get { return productname; }
            set { productname = value; }
        }

        [Property]
        public string Form
        {
            get { return form; }
            set { form = value; }
        }

        [Property]
        public string Compabbrev
        {
            get { return compabbrev; }
            set { compabbrev = value; }
        }

        [Property]
        public string Gencode
        {
            get { return gencode; }
            set { gencode = value; }
        }

        [Property]
        public string Tfgeneric
        {
            get { return tfgeneric; }
            set { tfgeneric = value; }
        }

        [Property]
        public string Nominalstrength
        {
            get { return nominalstrength; }
            set { nominalstrength = value; }
        }

        [Property]
        public string Strengthunitcode
        {
            get { return strengthunitcode; }
            set { strengthunitcode = value; }
        }

        [Property]
        public int Formcode
        {
            get { return formcode; }
            set { formcode = value; }
        }

        [Property]
        public int Packcode
        {
            get { return packcode; }
            set { packcode = value; }
        }

        [Property]
        public int Itemcode
        {
            get { return itemcode; }
            set { itemcode = value; }
        }

        [Property]
        public int Acsort
        {
            get { return acsort; }
            set { acsort = value; }
        }

        /// <summary>
        /// Built from a five-digit zero-padded product code followed by the letter forms of
        /// formcode, packcode, itemcode and acsort; for example, product code 123 starts the code
        /// as "00123".
        /// </summary>
        public string Code
        {
            // The 00000 pattern pads but never truncates. A product code of 123456 keeps all six
            // digits, which makes the whole code one character longer than usual.
            get
            {
                return String.Format("{0:00000}{1}{2}{3}{4}", Utils.ToI(productcode), Utils.ToLetter(formcode), Utils.ToLetter(packcode), Utils.ToLetter(itemcode), Utils.ToLetter(acsort));
            }
        }

        public static MIMSDrug[] FindAll()
        {
            // Loads every row with all mapped columns, including Brand, UseIndications and
            // Precautions. FindDrugsByName leaves those unset.
            return (MIMSDrug[])FindAll(typeof(MIMSDrug));
        }

        /// <summary>
        /// Semicolon-separated fields: product code, name, form, generic and strength.
        /// </summary>
        public override string ToString()
        {
            // String.Format writes a null field as empty text, so a drug with no form yields two
            // adjacent semicolons.
            return String.Format("{0};{1};{2};{3};{4}", productcode, productname, form, tfgeneric, nominalstrength);
        }

        /// <summary>
        /// Finds drugs whose name, strength and unit, joined by single spaces, equal dname exactly.
        /// Single quotes are doubled so a name with an apostrophe stays inside the SQL literal.
        /// Only the selected columns are filled; Brand, Gencode and the other unselected fields
        /// stay null or 0.
        /// </summary>
        public static List<MIMSDrug> FindDrugsByName(string dname)
        {
            List<MIMSDrug> result = new List<MIMSDrug>();
            // Example: dname "Panadol 500 mg" matches a row with productname "Panadol",
            // nominalstrength "500" and strengthunitcode "mg". The column order here must stay in
            // step with the reader indexes 0 to 9 used below.
            var q = String.Format(@"select productcode, mancode, formcode, packcode, 
 itemcode, productname, form, nominalstrength, strengthunitcode, acsort from MIMSDrug 
 where productname || ' ' || nominalstrength || ' ' || strengthunitcode = '{0}'", dname.Replace("'", "''"));
            // The session is created only to borrow its connection. It must be handed back through
            // ReleaseSession, which the finally block always does, even when the query throws.
            var session = ActiveRecordMediator.GetSessionFactoryHolder().CreateSession(typeof(ActiveRecordBase));
            // These start as null so the finally block disposes only the objects that were
            // actually created before any failure.
            IDbConnection dbManager = null;
            IDbCommand dbCmd = null;
            IDataReader reader = null;
            try
            {
                dbManager = session.Connection;
                dbCmd = dbManager.CreateCommand();
                dbCmd.CommandText = q;
                reader = dbCmd.ExecuteReader();
                while (reader.Read())
                {
                    // The private fields are set directly, bypassing the property setters. The
                    // object is never attached to the session, so nothing here is saved back.
                    MIMSDrug ds = new MIMSDrug();
                    // The GetString and GetInt32 calls throw on a NULL column, so every selected
                    // column must hold a value.
                    ds.productcode = reader.GetString(0);
                    ds.mancode = reader.GetString(1);
                    ds.formcode = reader.GetInt32(2);
                    ds.packcode = reader.GetInt32(3);
                    ds.itemcode = reader.GetInt32(4);
                    ds.productname = reader.GetString(5);
                    ds.form = reader.GetString(6);
                    ds.nominalstrength = reader.GetString(7);
                    ds.strengthunitcode = reader.GetString(8);
                    ds.acsort = reader.GetInt32(9);
                    result.Add(ds);
                }
            }
            finally
            {
                // Cleanup runs from the inside out. The reader is closed first, then the command
                // and connection are disposed, and the session is released last, because each
                // object depends on the one after it.
                if (reader != null) reader.Close();
                if (dbCmd != null) dbCmd.Dispose();
                if (dbManager != null) dbManager.Dispose();
                ActiveRecordMediator.GetSessionFactoryHolder().ReleaseSession(session);
            }
            // Returns an empty list, not null, when no row matches. Duplicate catalogue rows each
            // produce their own entry.
            return result;
        }
    }
}
