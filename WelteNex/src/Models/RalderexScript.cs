/*
 * Holds one dispensing record for a patient, with flags for the deferred, owing and cancelled
 * states. An optional RalderexDrug supplies the name, AUSTR and barcode through read-only
 * pass-through properties. Status condenses the three flags into a single letter, and ToString
 * formats the fields as text.
 */
using System;

namespace WelteNex.Models
{
    public class RalderexScript : IDisposable
    {
        public Int32 ScriptCode { get; set; }

        /// <summary>
        /// This value is unique, a new number is generated for every new dispensing activity.
        /// </summary>
        public Int64 ScriptNumber { get; set; }//mRxNo

        /// <summary>
        /// This value is originally the ScriptNumber.
        /// </summary>
        public string OriginalScriptNumber { get; set; }

        public string DrugCode { get; set; }//mDrugCode, mDrugCode2 & Z<mRegAr>

        public string GenericCode { get; set; }//mGenCode

        public DateTime? DateDispensed { get; set; }

        public DateTime? DateScripted { get; set; }

        /// <summary>
        /// Quantity
        /// </summary>
        public Double Qty { get; set; }//mQtyDis

        public int NumOfRepeats { get; set; }//mNoRep

        public int DispenseNo { get; set; }//mDisNo

        public bool IsDeferred { get; set; } //false

        public bool IsOwing { get; set; } //false

        public bool IsCancelled { get; set; } //false

        public int PatientId { get; set; } //PatientId IS the unique id for the patient

        public string FacilityCode { get; set; }//mPHCode

        public string Direction1 { get; set; } //mDirn

        public string Direction2 { get; set; } //mDirn2

        public string Direction3 { get; set; }

        public string Type { get; set; }

        public bool IsMedChart { get; set; }

        /// <summary>
        /// OriginalScriptNumber prints under the label PreviousScriptNumber. The drug name and
        /// alternative name print empty when Drug is null. Each line break writes a literal
        /// backslash-n followed by CR LF.
        /// </summary>
        public override string ToString()
        {
            return
                String.Format(
                    "ScriptNumber={0}, PreviousScriptNumber={1}, DrugCode={2}, GenericCode={3}, DateDispensed={4},\\n\r\nQty={5}, NumOfRepeats={6}, DispenseNo={7}, IsDeferred={8}, IsOwing={9}, IsCancelled={10},\\n\r\nPatientId={11}, FacilityCode={12}, Direction1={13}, Direction2={14}, Direction3={15},\\n\r\nType={16}, Drug={17}, AltName={18}, DateScripted={19}",
                    ScriptNumber, OriginalScriptNumber, DrugCode, GenericCode, DateDispensed,
                    Qty, NumOfRepeats, DispenseNo, IsDeferred, IsOwing, IsCancelled,
                    PatientId, FacilityCode, Direction1, Direction2, Direction3,
                    Type, Drug == null ? "" : Drug.DrugName, Drug == null ? "" : Drug.AltName, DateScripted);
        }

        /// <summary>
        /// Drug is left null, so DrugName, AUSTR and Barcode return empty until it is assigned.
        /// </summary>
        public RalderexScript()
        {
            IsMedChart = false;
            IsDeferred = false;
            IsOwing = false;
            IsCancelled = false;
            Type = "";
        }

        public RalderexDrug Drug { get; set; }

        /// <summary>
        /// A null Drug, or a null or empty value on it, comes back as an empty string, so this
        /// property and the next two never return null.
        /// </summary>
        public string DrugName
        {
            get
            {
                return Drug == null ? "" : (string.IsNullOrEmpty(Drug.DrugName) ? "" : Drug.DrugName);
            }
        }
        public string AUSTR
        {
            get
            {
                return Drug == null ? "" : (string.IsNullOrEmpty(Drug.AUSTR) ? "" : Drug.AUSTR);
            }
        }
        public string Barcode
        {
            get
            {
                return Drug == null ? "" : string.IsNullOrEmpty(Drug.Barcode) ? "" : Drug.Barcode;
            }
        }

        public string Status
        {
            get
            {
                // The flags are checked in the order cancelled, deferred, owing. A script that is
                // both cancelled and deferred reports "X", and one with no flag set reports "A".
                return IsCancelled ? "X" : IsDeferred ? "D" : IsOwing ? "O" : "A";
            }
        }
        #region IDisposable Members

        public void Dispose()
        {
            
        }

        #endregion
    }
}
