/*
 * Models a dispensed script, but only properties carrying Property or PrimaryKey attributes map to
 * columns. The rest are plain fields that ActiveRecord neither loads nor saves, so they stay at
 * their defaults on fetched rows unless code sets them. SolreniaNXTScriptByScriptNumber runs an
 * HQL projection and copies twelve selected columns into new instances by position.
 * SolreniaNXTScriptByPatientScriptNumber uses criteria and returns fully mapped rows.
 */
using Castle.ActiveRecord;
using Castle.ActiveRecord.Queries;
using NHibernate.Criterion;
using NorviDor.Tools;
using System;
using System.Collections.Generic;

namespace NorviDor.DatabaseModels
{
    [ActiveRecord(Table = "FREDNXT_SCRIPT")]
    public class SolreniaNXTScript : ActiveRecordBase
    {
        #region [ Properties ]

        /// <summary>
        /// Solrenia_Cust_Nbr
        /// </summary>
        [Property]
        public string StoreNumber { get; set; }
        /// <summary>
        /// No mapping attribute from here until the key, so these values exist only in memory.
        /// </summary>
        public string IsHospitalOrFacilityPatient { get; set; }
        public string ApprovalNumber { get; set; }

        /// <summary>
        /// Assigned key: Id must be set before insert, since nothing generates it.
        /// </summary>
        [PrimaryKey(PrimaryKeyType.Assigned)]
        public Int64 Id { get; set; }
        /// <summary>
        /// Unmapped and separate from Id, so loading a row leaves it 0.
        /// </summary>
        public Int64 ScriptId { get; set; }

        /// <summary>
        /// SCRNBR ScriptNumber
        /// </summary>
        [Property("ScriptNumber")]
        public int ScriptNumber { get; set; }
        public DateTime ModifiedDateTime { get; set; }
        public string OperatorId { get; set; }
        public string OperatorName { get; set; }

        /// <summary>
        /// PATIENT ID
        /// fld_rpt_nbr
        /// </summary>
        [Property("PatientId")]
        public Int64 PatientId { get; set; }
        public string PatientCategory { get; set; }
        public string MedicareNumber { get; set; }
        public string IsMedicareNumberValid { get; set; }
        public string RepatNumber { get; set; }
        public string ConcessionNumber { get; set; }
        public string PatientTitle { get; set; }
        public string PatientName { get; set; }
        public string PatientStreetAddress { get; set; }
        public string PatientSuburb { get; set; }
        public string PatientPostalState { get; set; }
        public string PatientPostcode { get; set; }
        /// <summary>
        /// Date of birth is kept as text and is never parsed in this class.
        /// </summary>
        [Property]
        public string PatientDateOfBirth { get; set; }
        [Property]
        public string PatientGender { get; set; }


        /// <summary>
        /// DOCTOR IDENTITY
        /// fld_scrptr_nbr
        /// </summary>
        public Int64 PrescriberId { get; set; }

        /// <summary>
        /// Fld_Scrptr_Name
        /// </summary>
        [Property]
        public string PrescriberName { get; set; }

        /// <summary>
        /// Fld_Scrptr_Nbr_Txt
        /// </summary>
        public string PrescriberNumber { get; set; }
        public string PrescriberStreetAddress { get; set; }
        public string PrescriberSuburb { get; set; }
        public string PrescriberPostalState { get; set; }
        public string PrescriberPostcode { get; set; }
        public string PrescriberPhone { get; set; }
        public string PrescriberType { get; set; }


        /// <summary>
        /// PRODUCT
        /// Fld_Solrenia_Code
        /// </summary>
        public string ItemId { get; set; }

        /// <summary>
        /// Fld_Drug_Sch_Cde
        /// </summary>
        public string DrugSchedule { get; set; }
        /// <summary>
        /// Unmapped, like DrugCode below; of the product fields only Description is a mapped
        /// column.
        /// </summary>
        public double PackSize { get; set; }
        public string IsS8Report { get; set; }

        /// <summary>
        /// PRODCODE
        /// Fld_Prod_Cde
        /// </summary>
        public string DrugCode { get; set; }
        public string ManufacturerCode { get; set; }

        /// <summary>
        /// Fld_Prod_Desc
        /// </summary>
        [Property]
        public string Description { get; set; }
        public string AlternateDescription { get; set; }
        public string GenericIngredient { get; set; }
        public string Barcode { get; set; }
        public string PBSCode { get; set; }
        public string NhsDispensedCode { get; set; }

        /// <summary>
        /// Fld_Scrpt_Class 
        /// </summary>
        public string ScriptClass { get; set; }
        public string ScriptStatus { get; set; }
        /// <summary>
        /// DirectionsFull is mapped and is the last value of the projection.
        /// </summary>
        [Property]
        public string DirectionsFull { get; set; }

        /// <summary>
        /// Units
        /// Fld_Scrpt_Units
        /// </summary>
        public double Quantity { get; set; }
        public double MaxDispenseQuantity { get; set; }


        /// <summary>
        /// Fld_Scrpt_Rpts
        /// </summary>
        [Property]
        public int Repeats { get; set; }

        /// <summary>
        /// Fld_Scrpt_Curr_Rpt_Nbr
        /// </summary>
        [Property]
        public int RepeatNumber { get; set; }

        /// <summary>
        /// Fld_Scrpt_Rpts_Left
        /// </summary>
        public int RepeatsLeft { get; set; }
        public string FastRepeatCode { get; set; }

        /// <summary>
        /// Erx_Scrpt_Id
        /// </summary>
        [Property]
        public string ErxScriptId { get; set; }
        public string IsReg24Dispensing { get; set; }
        public string IsImmediateSupply { get; set; }
        public string AuthorityNumber { get; set; }
        /// <summary>
        /// IsOwing and IsDeferred are bool while the other Is flags here are strings; none of them
        /// is mapped.
        /// </summary>
        public bool IsOwing { get; set; }
        public bool IsDeferred { get; set; }
        public string IsPreviouslyDeferred { get; set; }
        public string IsAuthorityScript { get; set; }
        public string IsPBS { get; set; }
        public string IsGenericSubstitutionUsed { get; set; }
        public string DispenseClaimCategory { get; set; }

        /// <summary>
        /// Prescribed date of the script 
        /// Fld_Rx_Dt
        /// </summary>
        [Property]
        public string PrescribedDate { get; set; }

        /// <summary>
        /// DispensedDate
        /// Fld_Rx_Dispensed_Dt
        /// </summary>
        [Property]
        public DateTime DispenseDate { get; set; }
        public string ScriptType { get; set; }
        public string ScriptTypeHotKey { get; set; }
        public string OriginalScriptNumber { get; set; }
        public string OriginalPharmacyNumber { get; set; }

        /// <summary>
        /// PatientContribution
        /// Fld_Scrpt_Neg_CTG
        /// </summary>
        public double PatientPrice { get; set; }

        /// <summary>
        /// GovtContribution
        /// Fld_Scrpt_Neg_AGE_Ben +
        /// Fld_Scrpt_Tpl_Pri_Ben
        /// </summary>
        public double GovernmentEstimatedRebate { get; set; }

        /// <summary>
        /// Fld_Scrpt_Punit_CTG
        /// </summary>
        public double CtgCoPaymentRelief { get; set; }
        public double EScriptIncentive { get; set; }

        /// <summary>
        /// Fld_Scrpt_Decl_CTG
        /// </summary>
        public double PremiumFreeIncentive { get; set; }

        /// <summary>
        /// PriceLeaseGovt
        /// Fld_Scrpt_Neg_AGE_LLS
        /// </summary>
        public double Cost { get; set; }
        public double CoPaymentDiscount { get; set; }
        public double PrfSafetyNetContribution { get; set; }
        public double PrivateTax { get; set; }
        public string Classification { get; set; }
        public string ERXScriptSCID { get; set; }
        public string ERXRepeatSCID { get; set; }

        #endregion


        /// <summary>
        /// Returns one new, partly filled instance per row with the given script number, or an
        /// empty array when none match. Only the twelve projected properties are set; Id, PatientId
        /// and the unmapped fields keep their defaults.
        /// </summary>
        public static SolreniaNXTScript[] SolreniaNXTScriptByScriptNumber(int ScriptNumber)
        {

            var list = (SolreniaNXTScript[])SolreniaNXTScript.FindAll(typeof(SolreniaNXTScript));


            // HQL against the mapped class, not a table; the int is appended as a numeric literal.
            // The order of this select list fixes the indexes read from each row below, so the two
            // must change together.
            string sqFindPatient = @"select  ErxScriptId , ScriptNumber, DispenseDate, 
                                   PrescriberName, PrescribedDate,PatientGender,
                                   PatientDateOfBirth, StoreNumber, RepeatNumber,
                                   Repeats, Description, DirectionsFull
                        from SolreniaNXTScript f 
                        where f.ScriptNumber = " + ScriptNumber;

            // Each result row comes back as an object array of the twelve selected values.
            SimpleQuery<object[]> patientQuery = new SimpleQuery<object[]>(typeof(SolreniaNXTScript), sqFindPatient);

            object[][] prsObj = patientQuery.Execute();
            List<SolreniaNXTScript> li_val = new List<SolreniaNXTScript>();

            foreach (object[] o in prsObj)
            {
                SolreniaNXTScript fScript = new SolreniaNXTScript();

                fScript.ErxScriptId = Convert.ToString(o[0]);
                // A direct unboxing cast, which works only while the column comes back as a boxed
                // int; the other values go through Convert or Utils helpers.
                fScript.ScriptNumber = (int)o[1];
                // The date value is turned into text and then parsed back by Utils.toDT.
                fScript.DispenseDate = Utils.toDT(Convert.ToString(o[2]));
                fScript.PrescriberName = Convert.ToString(o[3]);
                fScript.PrescribedDate = Convert.ToString(o[4]);
                fScript.PatientGender = Convert.ToString(o[5]);
                fScript.PatientDateOfBirth = Convert.ToString(o[6]);
                fScript.StoreNumber = Convert.ToString(o[7]);
                fScript.RepeatNumber = Utils.ToI(o[8]);
                fScript.Repeats = Utils.ToI(o[9]);
                fScript.Description = Convert.ToString(o[10]);
                fScript.DirectionsFull = Convert.ToString(o[11]);

                li_val.Add(fScript);
            }

            return li_val.ToArray();
        }

        /// <summary>
        /// Retrieves Script by scriptNumber and patientId
        /// </summary>
        /// <param name="scriptNumber">Script number of the script</param>
        /// <param name="patientId">Id of the patient</param>
        /// <returns>script</returns>
        public static SolreniaNXTScript[] SolreniaNXTScriptByPatientScriptNumber(int scriptNumber, int patientId)
        {
            // Both equalities must hold; patientId is widened to Int64 to match the property type.
            // All matching rows are returned as loaded records, or an empty array.
            return (SolreniaNXTScript[])FindAll(typeof(SolreniaNXTScript), Restrictions.And(Restrictions.Eq("PatientId", (Int64)patientId), Restrictions.Eq("ScriptNumber", scriptNumber)));

        }


    }


}
