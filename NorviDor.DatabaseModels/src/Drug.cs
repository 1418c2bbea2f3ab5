/*
 * Maps the drug table to an ActiveRecord entity and collects the queries the program runs against
 * it. Instance members expose stored columns and derived values, such as display names, schedule
 * checks, expiry months, a dash-delimited barcode list and an HTML monograph. Static finders query
 * by code, register number, barcode, product codes, names and flags. Some return full Drug
 * entities; others project selected columns into DrugData objects. Rows imported from a dispensing
 * system are matched through a chain of barcode, register-number and foreign-code lookups, and a
 * new drug is created as the last step. Saves go through SmartSave, which assigns the key from
 * KeyKeeper and then refreshes the code-keyed drug cache that FindByCodeCaching reads.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using NHibernate.Criterion;
using Castle.ActiveRecord;
using NorviDor.Tools;
using System.Collections.Generic;
using NorviDor.DatabaseModels;
using NLog;
using System.Linq;
using System.Text;
using Common;
using NHibernate;
using NHibernate.Linq;
using Castle.ActiveRecord.Queries;
using System.Data;
using Newtonsoft.Json;
using System.Data.Common;
using NorviDor.DatabaseModels.Caching;

namespace NorviDor.DatabaseModels
{
    /// <summary>
    /// The attribute gives no table name, so the entity maps to a table named after the class.
    /// Columns follow the property names unless a Property attribute names one, as with dName or
    /// dType.
    /// </summary>
    [ActiveRecord()]
    public class Drug : ActiveRecordBase
    {
        private int id;
        private int formcode;
        private int packcode;
        private int itemcode;
        private int acsort;
        private int hasMultiPhotos;
        /// <summary>
        /// Backing field for Version, which NHibernate uses for optimistic concurrency checks.
        /// </summary>
        private long version;
        private string code;
        private string name;
        private string supplier;
        private string type;
        private string colour;
        private string shape;
        private string marking;
        private string description;
        private string warning;
        private string genname;
        private string presentation;
        private string mims_filename;
        private string direction;
        private string status;
        private string altbrands;
        /// <summary>
        /// Short flags like this one and doNotCrush are stored as numbers, not booleans, so callers
        /// compare them with 0 or 1.
        /// </summary>
        private short hasPMPImg;
        private short doNotCrush;
        /// <summary>
        /// This list is not mapped to a column. APNList fills it from DrugAPN rows the first time
        /// it is read while empty. A drug with no APN rows therefore queries again on every read,
        /// because the list stays empty.
        /// </summary>
        IList apns = new ArrayList();
        private byte[] image;
        private byte[] pmpimage;
        private string austr;
        private string drugPhotoName;
        private int productcode;
        private int mancode;

        /// <summary>
        /// A new drug starts with AuthorisedDateTime set to Consts.EmptyDate rather than null. It
        /// is stored with that value unless the date is set before the drug is saved.
        /// </summary>
        public Drug()
        {
            AuthorisedDateTime = Consts.EmptyDate;
        }

        /// <summary>
        /// Austrailian Register of Therapeutic Goods drug identification
        /// </summary>
        [Property()]
        public string Austr
        {
            get { return austr; }
            set { austr = value; }
        }
        /// <summary>
        /// An Authorised drug which is usable across all chemists
        /// </summary>
        [Property("PHARMACIST_INSERT")]
        public Boolean PharmacistToInsert { get; set; }
        /// <summary>
        /// Shelf Life will only be populated for Tablets
        /// </summary>
        [Property("SHELF_LIFE")]
        public int ShelfLife { get; set; }
        /// <summary>
        /// pack size only for tablets
        /// </summary>
        [Property("PACK_SIZE")]
        public int PackSize { get; set; }
        /// <summary>
        /// Drugs which have been authorised for use by a pharmacy. Visibility only for that pharmacy set.
        /// </summary>
        [Property("AUTHORISED")]
        public Boolean AuthorisedMedicine { get; set; }
        /// <summary>
        /// Authorised by alpaca would be given to all new drugs added from R8 Data
        /// </summary>
        [Property("AUTHORISED_ALPACA")]
        public Boolean AuthorisedByAlpaca { get; set; }
        /// <summary>
        /// Used to store the date an authorised medication was added.
        /// </summary>
        [Property("TS_AUTHORISED")]
        public DateTime? AuthorisedDateTime { get; set; }
        /// <summary>
        /// Pharmacy drug Code of the PReferred Medication 1
        /// </summary>
        [Property("PREFERRED1")]
        public String PreferredBrandCode1 { get; set; }
        /// <summary>
        /// Pharmacy drug Code of the PReferred Medication 2
        /// </summary>
        [Property("PREFERRED2")]
        public String PreferredBrandCode2 { get; set; }
        /// <summary>
        /// Pharmacy drug Code of the PReferred Medication 3
        /// </summary>
        [Property("PREFERRED3")]
        public String PreferredBrandCode3 { get; set; }
        /// <summary>
        /// With NRMC, RD variants can be added. If drug is flagged as RD variant then the drug will be listed in Drugs Not Dispensed POPUP
        /// </summary>
        [Property("RARELY_DISPENSED_VARIANT")]
        public Boolean RarelyDispensedVariant { get; set; }
        /// <summary>
        /// Drugs which are added through NRMC Script
        /// </summary>
        [Property("NRMC_Script")]
        public Boolean NRMC_Script { get; set; }
        /// <summary>
        /// Schedule of the Drug
        /// </summary>
        [Property]
        public String Schedule { get; set; }
        /// <summary>
        /// IsCytotoxic treats only the value 1 as true; any other number, including 2, reads as
        /// false.
        /// </summary>
        [Property]
        public short Cytotoxic { get; set; }
        /// <summary>
        /// IsMethotrexate also checks for exactly 1.
        /// </summary>
        [Property("METHOTREXATE")]
        public short Methotrexate { get; set; }
        [Property]
        public String TradeName { get; set; }
        [Property]
        public String Formulation { get; set; }
        [Property]
        public String Strength { get; set; }
        [Property]
        public String GenericCode { get; set; }

        /// <summary>
        /// Builds a name of the form "lower-case generic - UPPER-CASE brand" from the backing
        /// fields. For example, generic name "paracetamol" and name "BrandA" give "paracetamol -
        /// BRANDA". Both fields must be non-null, because Length and the case conversions are
        /// called on them directly.
        /// </summary>
        public string cuiDrugName
        {
            get
            {
                // With an empty generic name, only the upper-cased brand name is returned, so no
                // leading " - " appears.
                if (genname.Length == 0)
                    return Utils.ToZ(string.Format("{0}", name.ToUpper()));
                else
                    return Utils.ToZ(string.Format("{0} - {1}", genname.ToLower(), name.ToUpper()));
            }
        }
        /// <summary>
        /// Joins brand, generic name, strength and formulation with single spaces. A null part
        /// formats as empty, so name "BrandA", generic "paracetamol", strength "500mg" and a null
        /// formulation give "BrandA paracetamol 500mg " with a trailing space.
        /// </summary>
        public string LongName
        {
            get { return Utils.ToZ(string.Format("{0} {1} {2} {3}", name, genname, Strength, Formulation)); }
        }
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// True only for the exact strings "8", "8A" or "S8". The comparison is case-sensitive and
        /// does not trim, so "s8" or " 8" do not count.
        /// </summary>
        public bool IsSchedule8
        {
            get
            {
                return (Schedule != null) && ((Schedule == "8") || (Schedule == "8A") || (Schedule == "S8"));
            }
        }
        /// <summary>
        /// Widens the schedule 8 test: "4D" also counts, but only when pharmacyState is exactly
        /// "NSW" or "TAS". With the default empty state, a 4D drug returns false.
        /// </summary>
        public bool IsSchedule8OR4D(string pharmacyState = "")
        {
            return (Schedule != null)
                && ((Schedule == "8") || (Schedule == "8A") || (Schedule == "S8")
                || ((Schedule == "4D") && ((pharmacyState == "NSW") || (pharmacyState == "TAS"))));
        }
        /// <summary>
        /// Chooses the expiry window from IsSchedule8OR4D for the given state. For example,
        /// Schedule "4D" gives 6 months for "NSW" but 12 for "VIC" or when no state is passed; "S8"
        /// gives 6 for any state.
        /// </summary>
        public int MonthsToExpire(string pharmacyState = "")
        {
            if (this.IsSchedule8OR4D(pharmacyState))
            {
                return 6;
            }
            else
            {
                return 12;
            }
        }
        public bool IsCytotoxic
        {
            get
            {
                return Cytotoxic == 1;
            }
        }
        public bool IsMethotrexate
        {
            get
            {
                return Methotrexate == 1;
            }
        }
        /// <summary>
        /// This will captured the Google Drive's File ID, pertaining to a drugPhotoName
        /// </summary>
        [Property]
        public string DrugPhotoName
        {
            get { return drugPhotoName; }
            set { drugPhotoName = value; }
        }

        /// <summary>
        /// The key is assigned, not generated by NHibernate. SmartSave fills it from KeyKeeper
        /// while it is still 0, just before inserting.
        /// </summary>
        [PrimaryKey(PrimaryKeyType.Assigned, "drugId")]
        public int Id
        {
            set { id = value; }
            get { return id; }
        }
        /// <summary>
        /// FindByProductCode and FindByMIMSCodes query this product code.
        /// </summary>
        [Property]
        public int Productcode
        {
            set { productcode = value; }
            get { return productcode; }
        }
        /// <summary>
        /// FindByManCode matches this value together with a Type of exactly "Tablets".
        /// </summary>
        [Property]
        public int Mancode
        {
            set { mancode = value; }
            get { return mancode; }
        }

        /// <summary>
        /// The drug code is the lookup key used throughout the class: the code finders, the cache
        /// key in SmartSave and FindByCodeCaching, DrugAPN rows and the prescription join in
        /// GetDrugUsage. It is not the primary key, and FindOrAddNewDrug can save a second row with
        /// the same code.
        /// </summary>
        [Property()]
        public string Code
        {
            set { code = value; }
            get { return code; }
        }
        /// <summary>
        /// Stored in column dName with a length of 250. FindByTradeName matches this property, not
        /// TradeName.
        /// </summary>
        [Property("dName", Length = 250)]
        public string Name
        {
            set { name = value; }
            get { return name; }
        }
        [Property()]
        public string Supplier
        {
            set { supplier = value; }
            get { return supplier; }
        }
        [Property("dType")]
        public string Type
        {
            set { type = value; }
            get { return type; }
        }
        [Property()]
        public string Colour
        {
            set { colour = value; }
            get { return colour; }
        }
        [Property()]
        public string Shape
        {
            set { shape = value; }
            get { return shape; }
        }
        [Property()]
        public string Marking
        {
            set { marking = value; }
            get { return marking; }
        }
        [Property()]
        public string Description
        {
            set { description = value; }
            get { return description; }
        }

        /// <summary>
        /// A single barcode stored on the drug row. APNList falls back to it when the drug has no
        /// DrugAPN rows, and FindDrugs matches the search pattern against it.
        /// </summary>
        [Property(Length = 50)]
        public string APNCode { get; set; }

        /// <summary>
        /// Returns the drug's barcodes with a dash before, between and after them. For example,
        /// DrugAPN rows "111" and "222" give "-111-222-".
        /// </summary>
        public string APNList
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("-");
                // DrugAPN rows are loaded by Code only while the held list is empty. Once it is
                // filled, later reads reuse it and do not see rows added afterwards.
                if (this.apns.Count == 0)
                {
                    this.apns = DrugAPN.FindByDrugCode(code);
                }
                foreach (DrugAPN apn in this.apns)
                {
                    sb.Append(apn.APN);
                    sb.Append("-");
                }
                // The builder holds only the leading dash when no rows were found, so a length of
                // 1 means falling back to APNCode. For example, APNCode "333" gives "-333-", and a
                // null APNCode gives "--".
                if (sb.Length > 1)
                {
                    return sb.ToString().Trim();
                }
                else
                {
                    return string.Format("-{0}-", this.APNCode);
                }
            }
        }
        /// <summary>
        /// Condition warning.
        /// </summary>
        [Property(ColumnType = "StringClob", Length = 50000)]
        public string Warning
        {
            set { warning = value; }
            // Null reads as an empty string, so Warnings and other callers can call string methods
            // on the result without checking for null.
            get { if (warning == null) return ""; else return warning; }
        }

        /// <summary>
        /// Reports which of three fixed advisory phrases occur anywhere in Warning, ignoring case,
        /// joined with ";" in a fixed order. For example, a warning that contains the alcohol
        /// phrase and the alertness phrase yields those two phrases separated by a semicolon. A
        /// warning with none of them yields an empty string.
        /// </summary>
        public string Warnings
        {
            get
            {
                List<string> toRet = new List<string>();

                if (!string.IsNullOrWhiteSpace(this.Warning))
                {
                    // Both sides are upper-cased so the match ignores case. The text added is the
                    // fixed mixed-case phrase, not the wording found in the warning.
                    if (this.Warning.ToUpper().Contains("May cause drowsiness and increase effects of alcohol".ToUpper()) && !toRet.Contains("May cause drowsiness and increase effects of alcohol"))
                    {
                        toRet.Add("May cause drowsiness and increase effects of alcohol");
                    }

                    if (this.Warning.ToUpper().Contains("This preparation is to aid sleep. Drowsiness may continue".ToUpper()) && !toRet.Contains("This preparation is to aid sleep. Drowsiness may continue"))
                    {
                        toRet.Add("This preparation is to aid sleep. Drowsiness may continue");
                    }

                    if (this.Warning.ToUpper().Contains("May affect alertness and/or co-ordination".ToUpper()) && !toRet.Contains("May affect alertness and/or co-ordination"))
                    {
                        toRet.Add("May affect alertness and/or co-ordination");
                    }
                }

                return string.Join(";", toRet);
            }
        }
        [Property()]
        public string Genname
        {
            set { genname = value; }
            get
            {
                // Reads are cut to the first 512 characters while the setter keeps the full value.
                // The field must be non-null here because Length is read directly.
                if (genname.Length > 512) //maximum length
                    return genname.Substring(0, 512);
                else
                    return genname;
            }
        }
        /// <summary>
        /// Also known at MONOGRAPH
        /// </summary>
        [Property(ColumnType = "StringClob", Length = 50000)]
        public string Presentation
        {
            set { presentation = value; }
            // Null reads as an empty string. Html reads the field instead and appends nothing when
            // it is null.
            get { if (presentation == null) return ""; else return presentation; }
        }
        [Property(ColumnType = "StringClob", Length = 50000)]
        public string Direction
        {
            set { direction = value; }
            // Unlike Warning and Presentation, this getter can return null. Html checks for null
            // before adding the directions section.
            get { return direction; }
        }
        [Property(Length = 255)]
        public string Mims_filename
        {
            set { mims_filename = value; }
            get { return mims_filename; }
        }
        /// <summary>
        /// Stored as a binary blob with a maximum length of 5,000,000 bytes.
        /// </summary>
        [Property(ColumnType = "BinaryBlob", Length = 5000000)]
        public byte[] Image
        {
            set { image = value; }
            get { return image; }
        }
        /// <summary>
        /// Pill print image
        /// </summary>
        [Property(ColumnType = "BinaryBlob", Length = 5000000)]
        public byte[] PMPImg
        {
            set { pmpimage = value; }
            get { return pmpimage; }
        }

        /// <summary>
        /// Ready or Discontinued
        /// </summary>
        [Property()]
        public string Status
        {
            set { status = value; }
            // Null reads as an empty string. FindAllSolreniaDrugs selects rows whose stored Status
            // equals Consts.SOLRENIA_DATA.
            get { if (status == null) return ""; else return status; }
        }
        /// <summary>
        /// primary key of the Antico Format table
        /// </summary>
        [Property()]
        public int Formcode
        {
            set { formcode = value; }
            get { return formcode; }
        }
        /// <summary>
        /// primary key of the Antico Pack table
        /// </summary>
        [Property()]
        public int Packcode
        {
            set { packcode = value; }
            get { return packcode; }
        }
        /// <summary>
        /// primary key of the Antico Item table
        /// </summary>
        [Property()]
        public int Itemcode
        {
            set { itemcode = value; }
            get { return itemcode; }
        }
        [Property()]
        public int Acsort
        {
            set { acsort = value; }
            get { return acsort; }
        }
        /// <summary>
        /// 3 mnultiple photos are available
        /// </summary>
        [Property()]
        public int HasMultiPhotos
        {
            set { hasMultiPhotos = value; }
            get { return hasMultiPhotos; }
        }



        /// <summary>
        /// not used anymore at least since 2009-03-25
        /// </summary>
        [Property(Length = 512)]
        public string AltBrands
        {
            set { altbrands = value; }
            get { return altbrands; }
        }
        /// <summary>
        /// Has PMP Image
        /// </summary>
        [Property()]
        public short HasPMPImg
        {
            // A plain assignment with no check, so any short value is stored, not only 0 or 1.
            set
            {
                hasPMPImg = value;
            }
            get
            {
                return hasPMPImg;
            }
        }
        /// <summary>
        /// this drug is standard-listed. it should not be crushed. They should not be packed in Robot Packing
        /// </summary>
        [Property()]
        public short DoNotCrush
        {
            // Like HasPMPImg, any short value is accepted as given.
            set
            {
                doNotCrush = value;
            }
            get
            {
                return doNotCrush;
            }
        }

        /// <summary>
        /// FindByRalderexProdNo looks drugs up by this value.
        /// </summary>
        [Property("RALDEREX_PROD_NO")]
        public string RalderexProdNo { get; set; }

        /// <summary>
        /// Not for Script Report
        /// </summary>
        [Property("EXCLUDE_FROM_SCRIPT_REPORT")]
        public bool ExcludeFromScriptReport { get; set; }

        /// <summary>
        /// Customized Drug Name 
        /// </summary>
        [Property("PRINTING_DRUG_NAME")]
        public string PrintingDrugName { get; set; }

        /// <summary>
        /// Formats the backing fields as "name | generic", for example "BrandA | paracetamol".
        /// Because it reads the field, the 512-character cap in Genname does not apply.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} | {1}", name, genname);
        }

        /// <summary>
        /// A one-character column holding the generic substitution flag.
        /// </summary>
        [Property("GENSUBFLAG", Length = 1)]
        public string GenericSubstituteFlag { get; set; }

        /// <summary>
        /// NHibernate compares updVersion on each update and increments it after a successful
        /// write. An update whose version no longer matches the stored row fails instead of
        /// overwriting it.
        /// </summary>
        [Version("updVersion")]
        public long Version
        {
            set { version = value; }
            get { return version; }
        }

        [Property("USER_CHANGED")]
        public bool UserChanged { get; set; }

        [Property("ROUTE")]
        public string Route { get; set; }

        [Property("REMOVE_FROM_POLYPHARMACY_REPORT")]
        public bool RemoveFromPolyPharmacyReport { get; set; }

        [Property("ALERT")]
        public string Alert { get; set; }

        /// <summary>
        /// JsonIgnore keeps this alias out of Json.NET output, so only PharmacistToInsert carries
        /// the flag when serialised.
        /// </summary>
        [JsonIgnore]
        public bool IsPharmacistInsert
        {
            get { return this.PharmacistToInsert; }
        }

        /// <summary>
        /// Returns every drug with this code as an array, which may be empty. FindByCode2 returns a
        /// single drug or null instead.
        /// </summary>
        public static Drug[] FindByCode(String code)
        {
            return (Drug[])Drug.FindAllByProperty(typeof(Drug), "Code", code);
        }

        /// <summary>
        /// Returns null for a null, empty or whitespace code without querying. Otherwise it binds
        /// the code as a positional HQL parameter and returns the first match, or null when there
        /// is none.
        /// </summary>
        public static Drug FindByCode2(String code)
        {
            if (string.IsNullOrWhiteSpace(code))
                return null;
            SimpleQuery<Drug> q = new SimpleQuery<Drug>("from Drug p where p.Code = ?", code);
            var drugQueryResult = q.Execute();
            if (drugQueryResult.Length == 0)
                return null;
            else
                return drugQueryResult.FirstOrDefault();
        }

        /// <summary>
        /// Returns the first drug whose RalderexProdNo equals prodNo, or null. No ordering is
        /// given, so among duplicates the database decides which one comes first.
        /// </summary>
        public static Drug FindByRalderexProdNo(string prodNo)
        {
            return (Drug)FindFirst(typeof(Drug),
                Restrictions.Eq("RalderexProdNo", prodNo)
                );
        }

        /// <summary>
        /// Returns null without querying when austr is "0" or empty. Otherwise it returns the first
        /// drug whose Austr and Strength both equal the arguments exactly.
        /// </summary>
        public static Drug FindByAUSTRAndStrength(string austr, string strength)
        {
            logger.Debug("FindByAUSTRAndStrength, austr={0}, strength={1}", austr, strength);
            if (austr == "0" || austr == "")
            {
                return null;
            }
            return (Drug)FindFirst(typeof(Drug),
                Restrictions.Eq("Austr", austr),
                Restrictions.Eq("Strength", strength)
                );
        }

        /// <summary>
        /// Uses the same "0" or empty guard as FindByAUSTRAndStrength, but matches Austr alone and
        /// returns only the first drug.
        /// </summary>
        public static Drug FindByAUSTR(string austr)
        { 
            logger.Debug("FindByAUSTR, austr={0}", austr);
            if (austr == "0" || austr == "")
            {
                return null;
            }
            return (Drug)FindFirst(typeof(Drug),
                                Restrictions.Eq("Austr", austr)
                );
        }

        /// <summary>
        /// Returns null, not an empty array, for "0" or empty, so callers must check for null as
        /// well as for an empty result.
        /// </summary>
        public static Drug[] FindDrugsByAUSTR(string austr)
        {
            logger.Debug("FindByAUSTR, austr={0}", austr);
            if (austr == "0" || austr == "")
            {
                return null;
            }
            return (Drug[])Drug.FindAll(typeof(Drug),
                                Restrictions.Eq("Austr", austr)
                );
        }

        /// <summary>
        /// Resolves a barcode through DrugAPN to a drug code and loads that drug with FindByCode2.
        /// When no DrugAPN row matches, the barcode is tried as a GenericCode and the first such
        /// drug is returned.
        /// </summary>
        public static Drug FindByAPN(string apn)
        {
            DrugAPN drugApn = DrugAPN.FindByAPN(apn);
            if (drugApn == null)
            {
                //has to be a schedule 2,3 or 4
                return Drug.FindByGenericCode(apn).FirstOrDefault();
            }
            return Drug.FindByCode2(drugApn.Code);
        }

        /// <summary>
        /// Returns null rather than an empty array for "0" or an empty string. Otherwise it returns
        /// every drug whose GenericCode equals the argument.
        /// </summary>
        public static Drug[] FindByGenericCode(String genericCode)
        {
            logger.Debug("FindByGenericCode, code={0}", genericCode);
            if (genericCode == "0" || genericCode == "")
            {
                return null;
            }
            return (Drug[])Drug.FindAll(typeof(Drug),
                            Restrictions.Eq("GenericCode", genericCode)
                );
        }

        /// <summary>
        /// Returns all drugs sharing the product code, as full entities and in no fixed order.
        /// </summary>
        public static Drug[] FindByProductCode(int pcode)
        {
            return (Drug[])Drug.FindAll(typeof(Drug),
                            Restrictions.Eq("Productcode", pcode)
                );
        }

        /// <summary>
        /// AllEq adds one equality for each dictionary entry, joined with AND, so all four codes
        /// must match. The first such drug is returned, or null if there is none.
        /// </summary>
        public static Drug FindByMIMSCodes(int _prodcode, int _formcode, int _packcode, int _itemcode)
        {
            Dictionary<string, int> d = new Dictionary<string, int>();
            d.Add("Productcode", _prodcode);
            d.Add("Formcode", _formcode);
            d.Add("Packcode", _packcode);
            d.Add("Itemcode", _itemcode);
            return (Drug)FindFirst(typeof(Drug),
                             Restrictions.AllEq(d)
                             );
        }

        /// <summary>
        /// Both conditions must hold, and Type must equal "Tablets" exactly. Unlike the TAB%/CAP%
        /// searches below, this excludes capsules and other spellings.
        /// </summary>
        public static Drug[] FindByManCode(int pcode)
        {
            return (Drug[])Drug.FindAll(typeof(Drug),
                Restrictions.And(
                Restrictions.Eq("Mancode", pcode),
                Restrictions.Eq("Type", "Tablets"))
                );
        }

        /// <summary>
        /// Builds the where clause piece by piece, adding parameters in the same order as the ?
        /// placeholders. It then projects seven columns into DrugData instead of loading entities.
        /// For example, dName "pan" and genName "para" give "upper(f.Name) like ? or
        /// upper(f.Genname) like ?" with "%PAN%" and "%PARA%".
        /// </summary>
        public static DrugData[] FindByNames(string dName, string genName)
        {
            string sql = "select f.Id, f.Code, f.Name, f.Genname, f.Supplier, f.Strength, f.Formulation from Drug f where ";
            List<object> args = new List<object>();
            // Name and generic name filters are joined with OR; with both empty, every drug
            // matches.
            if (!string.IsNullOrEmpty(dName))
            {
                sql += "upper(f.Name) like ?";
                // The name is upper-cased and wrapped in % on both sides, so "pan" matches any
                // name that contains PAN.
                args.Add(string.Format("%{0}%", dName.ToUpper()));
            }
            if (!string.IsNullOrEmpty(dName) && !string.IsNullOrEmpty(genName))
            {
                sql += " or ";
            }
            if (!string.IsNullOrEmpty(genName))
            {
                sql += "upper(f.Genname) like ?";
                args.Add(string.Format("%{0}%", genName.ToUpper()));
            }
            if (string.IsNullOrEmpty(dName) && string.IsNullOrEmpty(genName))
            {
                // The query text already ends with "where", so a condition is needed even when no
                // filter is given.
                sql += "1 = 1";
            }
            // Each result row is an object array in select order: id, code, name, generic name,
            // supplier, strength, formulation.
            object[][] d = new SimpleQuery<object[]>(typeof(Drug), sql, args.ToArray()).Execute();

            List<DrugData> toRet = new List<DrugData>();

            foreach (object[] d2 in d)
            {
                DrugData dd = new DrugData();
                // Id, Code, Name and Genname are converted without null checks, so those columns
                // must hold values. The last three columns map null to an empty string.
                dd.Id = (int)d2[0];
                dd.Code = d2[1].ToString();
                dd.Name = d2[2].ToString();
                dd.Genname = d2[3].ToString();
                dd.Supplier = (d2[4] == null) ? "" : d2[4].ToString();
                dd.Strength = (d2[5] == null) ? "" : d2[5].ToString();
                dd.Formulation = (d2[6] == null) ? "" : d2[6].ToString();
                toRet.Add(dd);
            }
            return toRet.ToArray();
        }

        public static Drug FindById(int id)
        {
            return (Drug)ActiveRecordBase.FindByPrimaryKey(typeof(Drug), id);
        }

        /// <summary>
        /// Upper-cases the name but does not add %, so the caller's pattern decides the match.
        /// "PARA%" matches by prefix, while "para" needs an exact name, generic name or code,
        /// ignoring case. Tablets are types starting with TAB or CAP in any case.
        /// </summary>
        public static DrugData[] FindByNameFromTablets(string name)
        {
            IList d1 = new SimpleQuery<object[]>(typeof(Drug), @"select f.Id,f.Code,f.Name,f.Genname,f.Supplier, f.Strength, f.Formulation, f.PackSize, f.ShelfLife from Drug f 
                    where (upper(f.Type) like 'TAB%' or upper(f.Type) like 'CAP%') and 
                    (upper(f.Name) like ? or upper(f.Genname) like ?  or upper(f.Code) like ?) order by f.Name", name.ToUpper(), name.ToUpper(), name.ToUpper()).Execute();

            List<DrugData> toRet = new List<DrugData>();

            foreach (object[] d2 in d1)
            {
                DrugData dd = new DrugData();
                dd.Id = (int)d2[0];
                dd.Code = d2[1].ToString();
                dd.Name = d2[2].ToString();
                dd.Genname = d2[3].ToString();
                dd.Supplier = (d2[4] == null) ? "" : d2[4].ToString();
                dd.Strength = (d2[5] == null) ? "" : d2[5].ToString();
                dd.Formulation = (d2[6] == null) ? "" : d2[6].ToString();
                // PackSize and ShelfLife are unboxed as int, and a null gives 0.
                dd.PackSize = (d2[7] == null) ? 0 : (int)d2[7];
                dd.ShelfLife = d2[8] == null ? 0 : (int)d2[8];
                toRet.Add(dd);
            }
            return toRet.ToArray();
        }

        /// <summary>
        /// Runs the same search as FindByNameFromTablets, with an extra condition that
        /// AuthorisedMedicine is 1.
        /// </summary>
        public static DrugData[] FindByNameFromTabletsAndAuthorised(string name)
        {
            IList d1 = new SimpleQuery<object[]>(typeof(Drug), @"select f.Id,f.Code,f.Name,f.Genname,f.Supplier, f.Strength, f.Formulation, f.PackSize, f.ShelfLife from Drug f 
                    where (upper(f.Type) like 'TAB%' or upper(f.Type) like 'CAP%') and (AuthorisedMedicine = 1) 
                    and (upper(f.Name) like ? or upper(f.Genname) like ?  or upper(f.Code) like ?) order by f.Name", name.ToUpper(), name.ToUpper(), name.ToUpper()).Execute();

            List<DrugData> toRet = new List<DrugData>();

            foreach (object[] d2 in d1)
            {
                DrugData dd = new DrugData();
                dd.Id = (int)d2[0];
                dd.Code = d2[1].ToString();
                dd.Name = d2[2].ToString();
                dd.Genname = d2[3].ToString();
                dd.Supplier = (d2[4] == null) ? "" : d2[4].ToString();
                dd.Strength = (d2[5] == null) ? "" : d2[5].ToString();
                dd.Formulation = (d2[6] == null) ? "" : d2[6].ToString();
                dd.PackSize = (d2[7] == null) ? 0 : (int)d2[7];
                dd.ShelfLife = d2[8] == null ? 0 : (int)d2[8];
                toRet.Add(dd);
            }
            return toRet.ToArray();
        }

        /// <summary>
        /// Runs the same pattern search over all drug types, keeping only authorised medicines.
        /// </summary>
        public static DrugData[] FindByNameFromAuthorised(string name)
        {
            IList d1 = new SimpleQuery<object[]>(typeof(Drug), @"select f.Id,f.Code,f.Name,f.Genname,f.Supplier, f.Strength, f.Formulation, f.PackSize, f.ShelfLife from Drug f 
                    where (AuthorisedMedicine = 1) and (upper(f.Name) like ? or upper(f.Genname) like ? or upper(f.Code) like ?) order by f.Name", name.ToUpper(), name.ToUpper(), name.ToUpper()).Execute();

            List<DrugData> toRet = new List<DrugData>();

            foreach (object[] d2 in d1)
            {
                DrugData dd = new DrugData();
                dd.Id = (int)d2[0];
                dd.Code = d2[1].ToString();
                dd.Name = d2[2].ToString();
                dd.Genname = d2[3].ToString();
                dd.Supplier = (d2[4] == null) ? "" : d2[4].ToString();
                dd.Strength = (d2[5] == null) ? "" : d2[5].ToString();
                dd.Formulation = (d2[6] == null) ? "" : d2[6].ToString();
                dd.PackSize = (d2[7] == null) ? 0 : (int)d2[7];
                dd.ShelfLife = d2[8] == null ? 0 : (int)d2[8];
                toRet.Add(dd);
            }
            return toRet.ToArray();
        }

        /// <summary>
        /// Applies the caller's pattern to name, generic name and code, with no type or
        /// authorisation filter, sorted by name.
        /// </summary>
        public static DrugData[] FindByName(string name)
        {
            IList d1 = new SimpleQuery<object[]>(typeof(Drug), @"select f.Id,f.Code,f.Name,f.Genname,f.Supplier, 
    f.Strength, f.Formulation, f.PackSize, f.ShelfLife from Drug f 
    where (upper(f.Name) like ? or upper(f.Genname) like ? or upper(f.Code) like ?) order by f.Name", name.ToUpper(), name.ToUpper(), name.ToUpper()).Execute();

            List<DrugData> toRet = new List<DrugData>();

            foreach (object[] d2 in d1)
            {
                DrugData dd = new DrugData();
                dd.Id = (int)d2[0];
                dd.Code = d2[1].ToString();
                dd.Name = d2[2].ToString();
                dd.Genname = d2[3].ToString();
                dd.Supplier = (d2[4] == null) ? "" : d2[4].ToString();
                dd.Strength = (d2[5] == null) ? "" : d2[5].ToString();
                dd.Formulation = (d2[6] == null) ? "" : d2[6].ToString();
                dd.PackSize = (d2[7] == null) ? 0 : (int)d2[7];
                dd.ShelfLife = d2[8] == null ? 0 : (int)d2[8];
                toRet.Add(dd);
            }
            return toRet.ToArray();
        }

        /// <summary>
        /// Builds the HQL from the flags. The name pattern comes first, or an always-true clause
        /// when there is no name, and each flag that is set appends an "and" condition. For
        /// example, name "PARA%" with authorised and tabletOnly set matches name, generic name,
        /// code or APNCode, and also requires AuthorisedMedicine = 1 and a TAB or CAP type. Rows
        /// are projected into DrugData and sorted by name in memory.
        /// </summary>
        public static DrugData[] FindDrugs(string name, bool authorised, bool tabletOnly, bool filterByPhyInsert, bool hideRarelyDispensedVariant, bool hideUnauthorizedDrugs = false)
        {
            string sql = @"select f.Id,f.Code,f.Name,f.Genname,f.Supplier, 
                f.Strength, f.Formulation, f.PackSize, f.ShelfLife, f.PharmacistToInsert, f.AuthorisedMedicine, f.GenericCode, f.AuthorisedByAlpaca, f.RarelyDispensedVariant from Drug f where";
            object[] args = new object[0];
            // A lone "%" is handled like an empty name: the always-true clause is used and args
            // stays empty, so placeholders and parameters stay in step.
            if (string.IsNullOrEmpty(name) || name.Equals("%"))
            {
                sql = string.Format("{0}  1 = 1 ", sql);
            }
            else
            {
                sql = string.Format(@"{0} (upper(f.Name) like ? or upper(f.Genname) like ? 
                    or upper(f.Code) like ? or upper(f.APNCode) like ?)", sql);
                // Four copies of the pattern are passed, one for each ? in the clause, in the same
                // order.
                args = new object[] { name.ToUpper(), name.ToUpper(), name.ToUpper(), name.ToUpper() };
            }
            if (authorised)
            {
                sql = string.Format("{0} and (AuthorisedMedicine = 1) ", sql);
            }
            if (hideUnauthorizedDrugs)
            {
                // The clauses are joined with AND, so with authorised also set this adds nothing.
                // With this flag alone, drugs with AuthorisedByAlpaca set also pass.
                sql = string.Format("{0} and ((AuthorisedMedicine = 1) or  AuthorisedByAlpaca = 1)", sql);
            }
            if (tabletOnly)
            {
                sql = string.Format("{0} and (upper(f.Type) like 'TAB%' or upper(f.Type) like 'CAP%') ", sql);
            }
            if (filterByPhyInsert)
            {
                sql = string.Format("{0} and PharmacistToInsert = 1 ", sql);
            }

            if (hideRarelyDispensedVariant)
            {
                // A null flag counts as not rarely dispensed, so drugs that were never flagged
                // stay visible.
                sql = string.Format("{0} and (RarelyDispensedVariant != 1 or RarelyDispensedVariant is null)", sql);
            }

            object[][] d = new SimpleQuery<object[]>(typeof(Drug), sql, args).Execute();

            List<DrugData> toRet = new List<DrugData>();

            foreach (object[] d2 in d)
            {
                DrugData dd = new DrugData();
                dd.Id = (int)d2[0];
                dd.Code = d2[1].ToString();
                dd.Name = d2[2].ToString();
                dd.Genname = d2[3].ToString();
                dd.Supplier = (d2[4] == null) ? "" : d2[4].ToString();
                dd.Strength = (d2[5] == null) ? "" : d2[5].ToString();
                dd.Formulation = (d2[6] == null) ? "" : d2[6].ToString();
                dd.PackSize = (d2[7] == null) ? 0 : (int)d2[7];
                dd.ShelfLife = (d2[8] == null) ? 0 : (int)d2[8];
                // Each boolean column goes through Utils.ToBool after a null check, and a null
                // maps to false.
                dd.IsPharmacistToInsert = (d2[9] != null) && (Utils.ToBool(d2[9]));
                dd.AuthorisedMedicine = (d2[10] != null) && (Utils.ToBool(d2[10]));
                dd.GenericCode = d2[11] == null ? "" : d2[11].ToString();
                dd.AuthorisedByAlpaca = (d2[12] != null) && (Utils.ToBool(d2[12]));
                dd.RarelyDispensedVariant = (d2[13] != null) && (Utils.ToBool(d2[13]));
                toRet.Add(dd);
            }
            // The query has no order by clause, so sorting happens here. OrderBy is stable and
            // compares names with the default string comparer.
            return toRet.OrderBy(x => x.Name).ToArray();
        }

        /// <summary>
        /// Unlike the other name searches, this method wraps the name as %NAME% itself, so "para"
        /// matches any name, generic name or code containing PARA. Flags and generic code are
        /// projected alongside the basic columns.
        /// </summary>
        public static DrugData[] FindByNameSolreniaDrugsOnly(string name)
        {
            string pattern = string.Format("%{0}%", name.ToUpper());
            IList d1 = new SimpleQuery<object[]>(typeof(Drug), @"select f.Id,f.Code,f.Name,f.Genname,f.Supplier, f.AuthorisedMedicine, f.PackSize, f.PharmacistToInsert, f.GenericCode, f.AuthorisedByAlpaca, f.RarelyDispensedVariant from Drug f 
                where (upper(f.Name) like ? or upper(f.Genname) like ? or upper(f.Code) like ? ) 
                order by f.Name", pattern, pattern, pattern).Execute();

            List<DrugData> toRet = new List<DrugData>();

            foreach (object[] d2 in d1)
            {
                DrugData dd = new DrugData();
                dd.Id = (int)d2[0];
                dd.Code = d2[1].ToString();
                dd.Name = d2[2].ToString();
                dd.Genname = d2[3].ToString();
                dd.Supplier = (d2[4] == null) ? "" : d2[4].ToString();
                // AuthorisedMedicine and AuthorisedByAlpaca are cast straight to bool, so those
                // columns must come back as booleans. The other flags go through Utils.ToBool.
                dd.AuthorisedMedicine = (d2[5] != null) && ((bool)d2[5]);
                dd.PackSize = d2[6] == null ? 0 : Utils.ToI(d2[6]);
                dd.IsPharmacistToInsert = (d2[7] != null) && (Utils.ToBool(d2[7]));
                dd.GenericCode = d2[8] == null ? string.Empty : d2[8].ToString();
                dd.AuthorisedByAlpaca = (d2[9] != null) && ((bool)d2[9]);
                dd.RarelyDispensedVariant = (d2[10] != null) && (Utils.ToBool(d2[10]));
                toRet.Add(dd);
            }
            return toRet.ToArray();
        }

        /// <summary>
        /// Returns distinct generic names that match the caller's pattern, ordered alphabetically.
        /// The pattern is upper-cased but not wrapped in %.
        /// </summary>
        public static string[] FindByGenericName(string name)
        {
            IList d1 = new SimpleQuery<object>(typeof(Drug), @"select distinct f.Genname from Drug f 
                where upper(f.Genname) like ? order by f.Genname", name.ToUpper()).Execute();

            List<string> toRet = new List<string>();

            foreach (object d2 in d1)
            {
                toRet.Add(d2.ToString());
            }
            return toRet.ToArray();
        }

        /// <summary>
        /// AllEq with one entry is a single exact match on Name, not on the TradeName property. The
        /// first hit is returned, or null.
        /// </summary>
        public static Drug FindByTradeName(string name)
        {
            Dictionary<string, string> d = new Dictionary<string, string>();
            d.Add("Name", name);
            return (Drug)FindFirst(typeof(Drug), Restrictions.AllEq(d));
        }

        //****  CUSTOM SHORTCUT FINDERS
        public static Drug[] FindByStatus(string status)
        {
            // An exact match on the stored Status, so an empty string does not find rows whose
            // status is null, even though the getter reads those as empty.
            return (Drug[])Drug.FindAll(typeof(Drug),
                            Restrictions.Eq("Status", status));
        }

        /// <summary>
        /// Loads every drug with all its mapped columns. FindAllDrugData projects only the listed
        /// columns instead.
        /// </summary>
        public static Drug[] FindAll()
        {
            return (Drug[])Drug.FindAll(typeof(Drug));
        }

        /// <summary>
        /// Projects ten columns, ordered by name. Description goes through Convert.ToString, which
        /// turns a null into an empty string.
        /// </summary>
        public static DrugData[] FindAllDrugData()
        {
            IList d1 = new SimpleQuery<object[]>(typeof(Drug), @"select f.Id,f.Code,f.Name,f.Genname,f.Supplier, f.PackSize, f.ShelfLife, f.AuthorisedMedicine, f.PharmacistToInsert, f.Description  from Drug f order by f.Name").Execute();

            List<DrugData> toRet = new List<DrugData>();

            foreach (object[] d2 in d1)
            {
                DrugData dd = new DrugData();
                dd.Id = (int)d2[0];
                dd.Code = d2[1].ToString();
                dd.Name = d2[2].ToString();
                dd.Genname = d2[3].ToString();
                dd.Supplier = (d2[4] == null) ? "" : d2[4].ToString();
                dd.PackSize = d2[5] == null ? 0 : (int)d2[5];
                dd.ShelfLife = d2[6] == null ? 0 : (int)d2[6];
                dd.AuthorisedMedicine = (d2[7] != null) && ((bool)d2[7]);
                dd.IsPharmacistToInsert = (d2[8] != null) && ((bool)d2[8]);
                dd.Description = Convert.ToString(d2[9]);
                toRet.Add(dd);
            }
            return toRet.ToArray();
        }

        public static DrugData[] FindAllTablets()
        {
            // The two type tests are the only conditions and are joined with OR, so all TAB or CAP
            // types are returned, ordered by name.
            IList d1 = new SimpleQuery<object[]>(typeof(Drug), @"select f.Id,f.Code,f.Name,f.Genname,f.Supplier, f.PackSize, f.ShelfLife, f.AuthorisedMedicine , f.PharmacistToInsert
                    from Drug f where upper(f.Type) like 'TAB%' or upper(f.Type) like 'CAP%' order by f.Name").Execute();

            List<DrugData> toRet = new List<DrugData>();

            foreach (object[] d2 in d1)
            {
                DrugData dd = new DrugData();
                dd.Id = (int)d2[0];
                dd.Code = d2[1].ToString();
                dd.Name = d2[2].ToString();
                dd.Genname = d2[3].ToString();
                dd.Supplier = (d2[4] == null) ? "" : d2[4].ToString();
                dd.PackSize = d2[5] == null ? 0 : (int)d2[5];
                dd.ShelfLife = d2[6] == null ? 0 : (int)d2[6];
                dd.AuthorisedMedicine = (d2[7] != null) && ((bool)d2[7]);
                dd.IsPharmacistToInsert = (d2[8] != null) && ((bool)d2[8]);
                toRet.Add(dd);
            }
            return toRet.ToArray();
        }

        public static DrugData[] FindAllTabletsAndAuthorised()
        {
            // The parentheses keep both type tests ORed before the authorisation condition is
            // ANDed.
            IList d1 = new SimpleQuery<object[]>(typeof(Drug), @"select f.Id,f.Code,f.Name,f.Genname,f.Supplier, f.PackSize, f.ShelfLife, f.AuthorisedMedicine , f.PharmacistToInsert
                    from Drug f where (upper(f.Type) like 'TAB%' or upper(f.Type) like 'CAP%') 
                    and (AuthorisedMedicine = 1) order by f.Name").Execute();

            List<DrugData> toRet = new List<DrugData>();

            foreach (object[] d2 in d1)
            {
                DrugData dd = new DrugData();
                dd.Id = (int)d2[0];
                dd.Code = d2[1].ToString();
                dd.Name = d2[2].ToString();
                dd.Genname = d2[3].ToString();
                dd.Supplier = (d2[4] == null) ? "" : d2[4].ToString();
                dd.PackSize = d2[5] == null ? 0 : (int)d2[5];
                dd.ShelfLife = d2[6] == null ? 0 : (int)d2[6];
                dd.AuthorisedMedicine = (d2[7] != null) && ((bool)d2[7]);
                dd.IsPharmacistToInsert = (d2[8] != null) && ((bool)d2[8]);
                toRet.Add(dd);
            }
            return toRet.ToArray();
        }

        public static DrugData[] FindAllAuthorisedMedicines()
        {
            // Projects authorised medicines of every type, ordered by name.
            IList d1 = new SimpleQuery<object[]>(typeof(Drug), @"select f.Id,f.Code,f.Name,f.Genname,f.Supplier, f.PackSize, f.ShelfLife, f.AuthorisedMedicine, f.PharmacistToInsert
                    from Drug f where AuthorisedMedicine = 1 order by f.Name").Execute();

            List<DrugData> toRet = new List<DrugData>();

            foreach (object[] d2 in d1)
            {
                DrugData dd = new DrugData();
                dd.Id = (int)d2[0];
                dd.Code = d2[1].ToString();
                dd.Name = d2[2].ToString();
                dd.Genname = d2[3].ToString();
                dd.Supplier = (d2[4] == null) ? "" : d2[4].ToString();
                dd.PackSize = d2[5] == null ? 0 : (int)d2[5];
                dd.ShelfLife = d2[6] == null ? 0 : (int)d2[6];
                dd.AuthorisedMedicine = (d2[7] != null) && ((bool)d2[7]);
                dd.IsPharmacistToInsert = (d2[8] != null) && ((bool)d2[8]);
                toRet.Add(dd);
            }
            return toRet.ToArray();
        }

        /// <summary>
        /// returns the number of drugs added in Today for authorised medicines
        /// </summary>
        public static int GetTodayAuthorisedMedicinesCount()
        {
            int records = 0;

            Type t = typeof(Drug);
            // Today's local date is written into the query text as yyyy-MM-dd. Any drug authorised
            // at or after local midnight counts, including timestamps later than now.
            string query = @"select f.Id,f.Code,f.Name,f.Genname,f.Supplier, f.PackSize, f.ShelfLife, f.AuthorisedMedicine, f.PharmacistToInsert
                    from Drug f where f.AuthorisedMedicine = 1 and f.AuthorisedDateTime >= '{0}'";
            DateTime now = DateTime.Now;
            SimpleQuery<object[]> q = new SimpleQuery<object[]>(t, string.Format(query, now.ToString("yyyy-MM-dd")));
            object[][] result = q.Execute();

            // The count is the number of rows fetched; every selected column is loaded and then
            // ignored.
            foreach (object[] d2 in result)
            {
                records += 1;
            }
            return records;
        }

        /// <summary>
        /// Get the First Authorised Medicine ordered by descending
        /// </summary>
        public static Drug FindFirstAuthorisedMedicine()
        {
            // No ordering is passed to FindFirst, so the result is whichever authorised drug the
            // database returns first.
            return (Drug)FindFirst(typeof(Drug), Restrictions.Eq("AuthorisedMedicine", true));
        }

        /// <summary>
        /// Sorted descending to find the latest authorised medicine. The First record will be retrieved
        /// </summary>
        public static Drug FindLatestAuthorisedMedicine()
        {
            // Sorts by AuthorisedDateTime descending and takes the first row, which is the most
            // recently authorised drug.
            return (Drug)FindFirst(typeof(Drug), new Order[] { Order.Desc("AuthorisedDateTime") }, Restrictions.Eq("AuthorisedMedicine", true));
        }

        public static Drug FindAuthorisedMedicine(string code)
        {
            // Returns an authorised drug with exactly this code, or null when the code exists only
            // as a non-authorised drug.
            return (Drug)FindFirst(typeof(Drug), Restrictions.Eq("AuthorisedMedicine", true), Restrictions.Eq("Code", code));
        }

        public static Drug[] FindAuthorisedMedicinesByGenericCode(string gencode)
        {
            // The three restrictions are ANDed on a detached criteria, which FindAll runs in its
            // own session.
            DetachedCriteria find = DetachedCriteria.For<Drug>()
                .Add(Restrictions.Eq("AuthorisedMedicine", true))
                .Add(Restrictions.Eq("GenericCode", gencode))
                .Add(Restrictions.IsNotNull("GenericCode"));
            return (Drug[])Drug.FindAll(typeof(Drug), find);
        }

        public static Drug[] FindMedicinesByGenericCode(string gencode)
        {
            // Returns every drug with this generic code, whatever its authorisation state, as full
            // entities.
            DetachedCriteria find = DetachedCriteria.For<Drug>()
                .Add(Restrictions.Eq("GenericCode", gencode))
                .Add(Restrictions.IsNotNull("GenericCode"));
            return (Drug[])Drug.FindAll(typeof(Drug), find);
        }

        public static Drug[] FindDrugsNotInScriptReport()
        {
            // Returns the drugs flagged to be left out of the script report.
            return (Drug[])Drug.FindAll(typeof(Drug), Restrictions.Eq("ExcludeFromScriptReport", true));
        }

        public static DrugData[] FindAllSolreniaDrugs()
        {
            // The status value from Consts.SOLRENIA_DATA is formatted into the HQL text, not bound
            // as a parameter.
            IList d1 = new SimpleQuery<object[]>(typeof(Drug), string.Format(@"select f.Id,f.Code,f.Name,f.Genname,f.Austr, f.DrugPhotoName from Drug f where f.Status = '{0}' order by f.Name ", Consts.SOLRENIA_DATA)).Execute();
            List<DrugData> toRet = new List<DrugData>();

            foreach (object[] d2 in d1)
            {
                DrugData dd = new DrugData();
                dd.Id = (int)d2[0];
                dd.Code = d2[1].ToString();
                dd.Name = d2[2].ToString();
                dd.Genname = d2[3].ToString();
                // A row is kept only when Austr is not null and DrugPhotoName is not null and
                // longer than three characters. For example, photo name "abc" is dropped and
                // "abcd" is kept.
                if (d2[4] != null)
                {
                    dd.Austr = d2[4].ToString();
                    if (d2[5] != null)
                    {
                        dd.DrugPhotoName = d2[5].ToString();
                        if (dd.DrugPhotoName.Length > 3)
                        {
                            toRet.Add(dd);
                        }
                    }
                }
            }
            return toRet.ToArray();
        }

        public static DrugData[] FindAllDrugs()
        {
            IList d1 = new SimpleQuery<object[]>(typeof(Drug), string.Format(@"select f.Id,f.Code,f.Name,f.Genname,f.Austr, f.DrugPhotoName from Drug f   order by f.Name ")).Execute();

            List<DrugData> toRet = new List<DrugData>();

            foreach (object[] d2 in d1)
            {
                DrugData dd = new DrugData();
                dd.Id = (int)d2[0];
                dd.Code = d2[1].ToString();
                dd.Name = d2[2].ToString();
                dd.Genname = d2[3].ToString();
                // Rows with a null Austr are dropped after loading, so the result holds fewer than
                // all drugs when some have no register number.
                if (d2[4] != null)
                {
                    dd.Austr = d2[4].ToString();
                    toRet.Add(dd);
                }
            }
            return toRet.ToArray();
        }

        /// <summary>
        /// Make Warning and Directions available as a string.
        /// </summary>
        public string Html
        {
            get
            {
                // Presentation always comes first, with its heading, even when it is empty.
                // Directions and warnings are added only when they are non-empty.
                StringBuilder html = new StringBuilder();
                html.Append("<font size=+2><b>Presentation / Indications</b></font><br>\n");
                html.Append(this.presentation);
                if ((this.direction != null) && (direction.Length > 0))
                {
                    html.Append("<p><font size=+2><b>Direction / Indications</b></font><br>\n");
                    html.Append(this.direction);
                }
                if ((this.warning != null) && (this.warning.Length > 0))
                {
                    html.Append("<p><font size=+2 color=red><b>Warning / Adverse Reactions</b></font><br>\n");
                    html.Append(this.warning);
                }
                // The replacements run over the whole text, so <HD4> and <T4> markers in any
                // section become bold font tags.
                html.Replace("<HD4>", "<font size=+1><b>");
                html.Replace("<T4>", "</b></font>");
                string str = html.ToString();
                // Everything from the first "See Product Identification Guid" onward is cut,
                // including any later sections. For example, that phrase in the presentation also
                // removes the directions and warnings after it.
                int ndx = str.IndexOf("See Product Identification Guid");
                if (ndx >= 0)
                    str = str.Substring(0, ndx);
                return str;
            }
        }

        /// <summary>
        /// An id of 0 marks a drug that has not been saved: it takes the next key for
        /// Consts.KEY_DRUG and is inserted. Any other id is updated. Both paths flush immediately,
        /// and then the drug's cache entry is replaced and the id returned.
        /// </summary>
        public int SmartSave()
        {
            if (this.id == 0)
            {
                // The id must be set before CreateAndFlush because the primary key is assigned,
                // not generated.
                id = KeyKeeper.GetNextID(Consts.KEY_DRUG);
                CreateAndFlush();
            }
            else
            {
                UpdateAndFlush();
            }

            // This runs only after the flush succeeds. If the insert or update throws, the cache
            // keeps its previous entry for this code.
            CacheManager.UpdateCache<Drug>(new DrugCacheItem(this.Code), this);

            return id;
        }

        /// <summary>
        /// check to see if the id to be saved to drug table already exists
        /// </summary>
        /// <param name="id">check value for duplicate id</param>
        public static bool IsExistingID(int id)
        {
            // The integer id is formatted into the HQL. The method returns true as soon as at
            // least one row has that id.
            string sql = string.Format("select p.Id from Drug p where p.Id = {0}", id);

            SimpleQuery<object> q = new SimpleQuery<object>(typeof(Drug), sql);
            object[] exist = q.Execute();

            return exist.Length != 0;
        }

        /// <summary>
        /// concatenated Name and code from the Drug tbl
        /// </summary>
        public string TradeNameDrugCode
        {
            get
            {
                // Gives, for example, "BrandA [A1]" for name "BrandA" and code "A1".
                return string.Format("{0} [{1}]", name, code);
            }
        }

        /// <summary>
        /// Tries barcodes first. A comma-separated list is checked entry by entry, skipping entries
        /// of three characters or fewer, and stops at the first entry that resolves through DrugAPN
        /// to a cached drug. A single barcode is looked up whole. Only when no barcode matches is
        /// dcode mapped through LotsDrugMapping for the dispensing system. Returns null when
        /// nothing matches; it never creates a drug.
        /// </summary>
        public static Drug FindDrugByOtherMeans(String dcode, string barcode, DispensingSystem DispensingSystem )
        {
            logger.Debug("FindDrugByOtherMeans, dcode={0}", dcode);

            Drug matchedDrug = null;

            // barcode must be non-null, because IndexOf is called on it directly.
            if (barcode.IndexOf(",") >= 0)
            {
                string[] barCodes = barcode.Split(',');
                foreach (string bar in barCodes)
                {
                    // Length is tested before trimming. For example, " 12" passes the check
                    // although only "12" is looked up.
                    if (bar.Length > 3)
                    {
                        DrugAPN drugApn = DrugAPN.FindByAPN(bar.Trim());
                        if (drugApn != null)
                        {
                            matchedDrug = Drug.FindByCodeCaching(drugApn.Code);
                        }
                        if (matchedDrug != null)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                DrugAPN drugApn = DrugAPN.FindByAPN(barcode);
                if (drugApn != null)
                {
                    matchedDrug = Drug.FindByCodeCaching(drugApn.Code);
                }
            }

            if (matchedDrug == null)
            {
                // Reached only when no barcode produced a drug. A null or empty mapping leaves the
                // result null.
                string dc = LotsDrugMapping.FindByForeignDrugCode(dcode, DispensingSystem);
                if (!string.IsNullOrEmpty(dc))
                {
                    matchedDrug = Drug.FindByCodeCaching(dc);
                }
            }

            return matchedDrug;
        }

        /// <summary>
        /// Tries matches in order: the whole BARCODE value through DrugAPN, then each
        /// comma-separated barcode longer than three characters, then the AUSTR number, then the
        /// foreign drug code mapping, and finally a new drug built from the row. When a drug is
        /// found and the row has SSIGS directions, those overwrite the drug's Direction and the
        /// drug is saved.
        /// </summary>
        public static Drug FindDrugByOtherMeans(System.Data.DataRow row, DispensingSystem DispensingSystem)
        {
            string dcode = Utils.ToZ(row, "SDRUGCODE");
            string austr = Utils.ToZ(row, "AUSTR");
            string barcode = Utils.ToZ(row, "BARCODE");
            string directions = Utils.ToZ(row, "SSIGS");
            logger.Debug("FindDrugByOtherMeans, dcode={0}", dcode);
            logger.Debug("DispensingSystem, DispensingSystem={0}", DispensingSystem.ToString());
            logger.Debug("barcode, barcode={0}", barcode);

            Drug matchedDrug = null;
            // The full string is tried first. A single barcode matches here, and a list such as
            // "a,b" falls through to the split loop below.
            DrugAPN drugApn = DrugAPN.FindByAPN(barcode);
            if (drugApn != null)
            {
                logger.Debug("drugApnCode, drugApnCode={0}", drugApn.Code);
                logger.Debug("drugApn, drugApn={0}", drugApn.APN);
                // This first match queries the database through FindByCode2, while the
                // split-barcode and mapping steps in the other overloads go through the cache.
                matchedDrug = Drug.FindByCode2(drugApn.Code);
            }

            if (matchedDrug == null)
            {
                if (barcode.IndexOf(",") >= 0)
                {
                    string[] barCodes = barcode.Split(',');
                    foreach (string bar in barCodes)
                    {
                        logger.Debug("bar, bar={0}", bar);
                        if (bar.Length > 3)
                        {
                            drugApn = DrugAPN.FindByAPN(bar.Trim());
                            logger.Debug("drugApn, drugApn={0}", drugApn);
                            if (drugApn != null)
                            {

                                matchedDrug = Drug.FindByCodeCaching(drugApn.Code);
                            }
                            if (matchedDrug != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }


            if (matchedDrug == null)  
            {
                // For RALDEREX and QUICKPHARM imports the register-number lookup is skipped and
                // matching goes straight to the foreign code mapping.
                if (DispensingSystem == Common.DispensingSystem.Ralderex || DispensingSystem == Common.DispensingSystem.QUICKPHARM)
                {
                    // do nothing
                } 
                else
                {
                    // For the Ralderex and QUICKPHARM dispensing systems, matchedDrug stays null
                    // here, so control moves on to the foreign code mapping.
                    matchedDrug = FindByAUSTR(austr);
                }
                if (matchedDrug == null)
                {
                    string drugCode = String.Empty;
                    // For NOROD_FULLMANUAL the mapping is skipped, so drugCode stays empty and the
                    // method goes straight to creating a drug from the row.
                    if (DispensingSystem != Common.DispensingSystem.NOROD_FULLMANUAL)
                    {
                        drugCode = LotsDrugMapping.FindByForeignDrugCode(dcode, DispensingSystem);
                    }

                    logger.Debug("drugCode, drugCode={0}", drugCode);

                    if (!string.IsNullOrEmpty(drugCode))
                    {
                        matchedDrug = Drug.FindByCode2(drugCode);
                    }

                    if (matchedDrug == null)
                    {
                        // Returns an existing drug with the row's SDRUGCODE if there is one,
                        // otherwise creates one. It returns null for a blank code or after a
                        // failure.
                        matchedDrug = addNewDrugFromDispensingSystem(row);
                    }

                    logger.Debug("drug, drug={0}", matchedDrug);
                }
            }

            // Directions from the row replace the stored Direction whenever a drug is found.
            // SmartSave then also refreshes the cache with the changed drug.
            if (!string.IsNullOrEmpty(directions) && matchedDrug != null)
            {
                matchedDrug.Direction = directions;
                matchedDrug.SmartSave();
            }

            return matchedDrug;
        }

        /// <summary>
        /// Tries matches in a different order: AUSTR alone, then barcodes, then AUSTR with
        /// strength, then the foreign code mapping, then creation from the row. Unlike the row
        /// overload above, it has no dispensing-system exceptions, does not skip short barcode
        /// entries, and never writes directions back to the drug.
        /// </summary>
        public static Drug __FindDrugByOtherMeans(System.Data.DataRow row, DispensingSystem DispensingSystem)
        {
            string dcode = Utils.ToZ(row, "SDRUGCODE");
            string austr = Utils.ToZ(row, "AUSTR");
            string barcode = Utils.ToZ(row, "BARCODE");
            string strengthCode = Utils.ToZ(row, "STRENGTH");
            double drugPackSize = Utils.ToI(row, "PACKSIZE");
            logger.Debug("FindDrugByOtherMeans, dcode={0}", dcode);

            Drug theDrug = FindByAUSTR(austr);

            if (theDrug == null)
            {
                // Split entries are trimmed before lookup, and the first one that resolves to a
                // cached drug ends the loop.
                if (barcode.IndexOf(",") >= 0)
                {
                    string[] APN_Codes = barcode.Split(',');
                    foreach (string APN_Code in APN_Codes)
                    {
                        DrugAPN tmpApn = DrugAPN.FindByAPN(APN_Code.Trim());
                        if (tmpApn != null)
                        {
                            theDrug = Drug.FindByCodeCaching(tmpApn.Code);
                        }
                        if (theDrug != null)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    DrugAPN tmpApn = DrugAPN.FindByAPN(barcode);
                    if (tmpApn != null)
                    {
                        theDrug = Drug.FindByCodeCaching(tmpApn.Code);
                    }
                }
                if (theDrug == null)
                {
                    theDrug = FindByAUSTRAndStrength(austr, strengthCode);
                    if (theDrug == null)
                    {
                        string theForeignCode = LotsDrugMapping.FindByForeignDrugCode(dcode, DispensingSystem);
                        if (!string.IsNullOrEmpty(theForeignCode))
                        {
                            theDrug = Drug.FindByCodeCaching(theForeignCode);
                        }
                        if (theDrug == null)
                        {
                            theDrug = addNewDrugFromDispensingSystem(row);
                        }
                    }
                }
            }
            return theDrug;
        }

        /// <summary>
        /// Returns null for a blank SDRUGCODE. If a drug with that code already exists, it is
        /// returned unchanged and no barcodes are added. Otherwise a drug is built from the row's
        /// columns and saved, and each comma-separated BARCODE entry not yet linked to the code
        /// gets a DrugAPN row.
        /// </summary>
        public static Drug addNewDrugFromDispensingSystem(System.Data.DataRow row)
        {
            Drug r = null;
            try
            {
                string dcode = Utils.ToZ(row, "SDRUGCODE");
                if (string.IsNullOrWhiteSpace(dcode))
                {
                    return null;
                }
                // Existing drugs are reused, so calling this twice with the same code creates only
                // one drug.
                r = Drug.FindByCode2(dcode);
                if (r == null)
                {
                    r = new Drug();
                    r.Code = dcode;
                    r.Name = Utils.ToZ(row, "SDRUGDESC");
                    r.Genname = Utils.ToZ(row, "SALTDESC");
                    r.Austr = Utils.ToZ(row, "AUSTR");
                    r.Strength = Utils.ToZ(row, "STRENGTH");
                    r.PackSize = Utils.ToI(row, "PACKSIZE");
                    r.Formulation = Utils.ToZ(row, "FORM");
                    r.Schedule = Utils.ToZ(row, "SCHEDULE");
                    r.Direction = Utils.ToZ(row, "DIRECTION");
                    r.NRMC_Script = Utils.ToBool(row, "SISMEDCHART");
                    // The drug is saved before its barcodes. An exception while linking barcodes
                    // leaves the drug stored but makes the method return null.
                    r.SmartSave();

                    string barcode = "BARCODE";
                    // BARCODE is optional. A row without that column skips barcode linking,
                    // because indexing a missing column would throw.
                    if (row.Table.Columns.Contains(barcode)) {
                        string bar = Utils.ToZ(row[barcode]);
                        if (!string.IsNullOrWhiteSpace(bar))
                        {
                            var barcodes = bar.Split(',');
                            foreach (var barCode in barcodes)
                            {
                                // Entries are not trimmed, so " 930" with a leading space is
                                // stored as a different APN from "930".
                                if (string.IsNullOrWhiteSpace(barCode)) continue;

                                var DrugApn = DrugAPN.FindByCodeAndAPN(r.Code, barCode);

                                // An existing code and barcode pair is skipped, so a repeated
                                // barcode in the list adds only one DrugAPN row.
                                if (DrugApn != null) continue;

                                DrugApn = new DrugAPN() { Code = r.Code, APN = barCode };

                                DrugApn.SmartSave();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in lookup, save or barcode linking is logged, and the caller sees
                // only a null result.
                r = null;
                logger.Error(ex);
            }
            return r;
        }


        /// <summary>
        /// Keeps the cached drug for the code only when both its name and generic name equal the
        /// arguments exactly. Otherwise it creates and saves a new drug from the arguments.
        /// Description joins shape, colour and marking with spaces and trims the ends. For example,
        /// shape "round", colour "white" and marking "A1" give "round white A1", while only colour
        /// "white" gives "white".
        /// </summary>
        public static Drug FindOrAddNewDrug(String code, String name, String genname, String strength = "", String colour = "", String shape = "", String marking = "", String warning = "")
        {
            // try to load the drug based on code first
            Drug drug = FindByCodeCaching(code);
            if (drug != null)
            {
                if (drug.Name != name || drug.Genname != genname)
                {
                    // invalid drug
                    drug = null;
                }
            }

            // A name mismatch also ends up here, so a second drug with the same code is saved.
            // Code alone then no longer identifies one row.
            if (drug == null)
            {
                drug = new Drug
                {
                    Code = code,
                    Name = name,
                    Genname = genname,
                    Strength = strength,
                    Colour = colour,
                    Shape = shape,
                    Marking = marking,
                    Description = string.Format("{0} {1} {2}", shape, colour, marking).Trim(),
                    Warning = warning
                };
                drug.SmartSave();
            }
            return drug;
        }

        /// <summary>
        /// A null or empty list returns an empty list without touching the session. Otherwise the
        /// LINQ provider turns Contains into an IN test on Code against the current NHibernate
        /// session.
        /// </summary>
        public static List<Drug> FindDrugByListCodes(List<string> dCodes)
        {
            if (dCodes == null || dCodes.Count == 0)
                return new List<Drug>();

            ISession sess = Utils.GetCurrentSession();
            return sess.Query<Drug>()
                        .Where(x => (dCodes.Contains(x.Code)))
                        .ToList();
        }

        /// <summary>
        /// Reads through CacheManager, keyed by DrugCacheItem with the code. SmartSave replaces the
        /// entry under the same key after each save.
        /// </summary>
        public static Drug FindByCodeCaching(String code)
        {
            return CacheManager
                .GetItem<Drug>(new DrugCacheItem(code));
        }

        /// <summary>
        /// Counts prescriptions per generic name, strength and brand for the given patients,
        /// skipping prescriptions in state "D". isUnpackedPRN selects pack types U, W and X;
        /// otherwise only P is counted.
        /// </summary>
        public static List<DrugUsageData> GetDrugUsage(int[] patientIds, bool isUnpackedPRN = false)
        {
            
            List<string> packType = new List<string>();
            if (isUnpackedPRN)
            {
                packType.Add("U");
                packType.Add("W");
                packType.Add("X");
            }
            else
            {
                packType.Add("P");
            }
            // This is native SQL on table and column names such as DRUG, DNAME and CODE, so it
            // does not use the entity mapping or property names.
            string sql = @"select GENNAME as GenericName, STRENGTH as Strength, DNAME as Brand, COUNT(DRUGCODE) as Usage
from DRUG d
join PRESCRIPTION pre on pre.DRUGCODE = d.CODE
join FOIL f on f.FOILID = pre.FOILID
where f.PATID in (:patIds)
and pre.PSTATE <> 'D'
and pre.PACKTYPE in (:packType)
group by GENNAME, STRENGTH, DNAME
order by GENNAME, DNAME";
            IList<object> drugs =
                (IList<object>)ActiveRecordMediator<Drug>.Execute(
                    delegate(ISession session, object instance)
                    {
                        IQuery query = session.CreateSQLQuery(sql);
                        // SetParameterList expands each list into the matching IN clause, with one
                        // bound value per element.
                        return query.SetParameterList("patIds", patientIds)
                            .SetParameterList("packType", packType)
                            .List<object>();
                    },
                    null
                    );

            List<DrugUsageData> toRet = new List<DrugUsageData>();

            // A multi-column SQL query returns each row as an object array in select order:
            // generic name, strength, brand, count.
            foreach (object[] drug in drugs)
            {
                DrugUsageData drugUsage = new DrugUsageData();
                drugUsage.GenericName = Utils.ToZ(drug[0]);
                drugUsage.Strength = Utils.ToZ(drug[1]);
                drugUsage.Brand = Utils.ToZ(drug[2]);
                drugUsage.Usage = Utils.toD(drug[3]);
                toRet.Add(drugUsage);
            }

            return toRet;
        }

        public static List<string> GetAlertsByFoil(int foilId)
        {
            // Joins through prescriptions, so an alert is listed once per prescription of that
            // drug on the foil, and duplicates are kept. IsNull and the empty-string test drop
            // blank alerts.
            string sql =
@"select d.ALERT
from DRUG d
join PRESCRIPTION pre on pre.DRUGCODE = d.CODE
join FOIL f on f.FOILID = pre.FOILID
where f.FOILID = :foilId AND IsNull(d.ALERT, '') <> ''
order by d.ALERT";
            IList<string> data =
                (IList<string>)ActiveRecordMediator<Drug>.Execute(
                    delegate(ISession session, object instance)
                    {
                        IQuery query = session.CreateSQLQuery(sql);
                        // The foil id is bound as a named int parameter rather than written into
                        // the SQL text.
                        return query.SetParameter<int>("foilId", foilId)
                            .List<string>();
                    },
                    null
                    );

            List<string> toRet = new List<string>();

            // The results are copied into a new List<string> so callers get a list they can
            // change, in the same sorted order.
            foreach (string alert in data)
            {
                toRet.Add(alert);
            }

            return toRet;
        }

        /// <summary>
        /// Builds one command text with an UPDATE per item and runs it with a single
        /// ExecuteNonQuery on the caller's connection, which must already be open. Any exception is
        /// logged and not rethrown, so the caller gets no error back.
        /// </summary>
        public static void UpdateDescription(DbConnection conn, List<DrugData> data)
        {
            try
            {
                DbCommand cmd = conn.CreateCommand();

                string sql = "";
                foreach (DrugData d in data)
                {
                    // Single quotes are doubled to fit the SQL string literal; for example,
                    // "O'Brien" becomes "O''Brien". Description must be non-null, while a null
                    // Code is treated as empty.
                    string desc = d.Description.Replace("'", "''");
                    string dcode = (d.Code ?? "").Replace("'", "''");
                    // Statements are separated only by a space, so the database must accept
                    // several UPDATE statements in one command.
                    sql += string.Format("UPDATE DRUG  SET DESCRIPTION = '{0}' WHERE CODE = '{1}' ", desc, dcode);
                }

                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
                cmd.Dispose();
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

    }
}
