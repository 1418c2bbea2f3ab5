namespace NewWelteNex.ScriptService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="Script", Namespace="http://schemas.datacontract.org/2004/07/BelsaZo.Midas.Services.EntityServices.Scrip" +
        "t")]
    public class Script : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalField()]
        private string AuthorityNumberField;
        
        [System.Runtime.Serialization.OptionalField()]
        private bool AuthorityRequiredField;
        
        [System.Runtime.Serialization.OptionalField()]
        private int CodeField;
        
        [System.Runtime.Serialization.OptionalField()]
        private int CustomerCodeField;
        
        [System.Runtime.Serialization.OptionalField()]
        private System.DateTime DispensedDateField;
        
        [System.Runtime.Serialization.OptionalField()]
        private int DispensedQuantityField;
        
        [System.Runtime.Serialization.OptionalField()]
        private System.DateTime ExpiryDateField;
        
        [System.Runtime.Serialization.OptionalField()]
        private bool ExternallyPackedField;
        
        [System.Runtime.Serialization.OptionalField()]
        private decimal GovernmentPaymentField;
        
        [System.Runtime.Serialization.OptionalField()]
        private bool IsDeferredField;
        
        [System.Runtime.Serialization.OptionalField()]
        private bool IsDeletedField;
        
        [System.Runtime.Serialization.OptionalField()]
        private bool IsGstIncludedField;
        
        [System.Runtime.Serialization.OptionalField()]
        private bool IsMedChartField;
        
        [System.Runtime.Serialization.OptionalField()]
        private bool IsOwingField;
        
        [System.Runtime.Serialization.OptionalField()]
        private System.Nullable<int> MnpnField;
        
        [System.Runtime.Serialization.OptionalField()]
        private int NumberOfRepeatsField;
        
        [System.Runtime.Serialization.OptionalField()]
        private string OriginalPharmacyApprovalNumberField;
        
        [System.Runtime.Serialization.OptionalField()]
        private string OriginalScriptNumberField;
        
        [System.Runtime.Serialization.OptionalField()]
        private decimal PatientPriceField;
        
        [System.Runtime.Serialization.OptionalField()]
        private string PbsCodeField;
        
        [System.Runtime.Serialization.OptionalField()]
        private int PharmacistCodeField;
        
        [System.Runtime.Serialization.OptionalField()]
        private string PharmacistInitialsField;
        
        [System.Runtime.Serialization.OptionalField()]
        private int PrescriberCodeField;
        
        [System.Runtime.Serialization.OptionalField()]
        private int PreviousRepeatScriptCodeField;
        
        [System.Runtime.Serialization.OptionalField()]
        private int ProductCodeField;
        
        [System.Runtime.Serialization.OptionalField()]
        private string RecallCodeField;
        
        [System.Runtime.Serialization.OptionalField()]
        private decimal SafetyNetAmountField;
        
        [System.Runtime.Serialization.OptionalField()]
        private NewWelteNex.ScriptService.SafetyNetNDayRule SafetyNetNDayRuleScriptField;
        
        [System.Runtime.Serialization.OptionalField()]
        private System.DateTime ScriptDateField;
        
        [System.Runtime.Serialization.OptionalField()]
        private string ScriptInstructionsField;
        
        [System.Runtime.Serialization.OptionalField()]
        private string ScriptNumberField;
        
        [System.Runtime.Serialization.OptionalField()]
        private NewWelteNex.ScriptService.ScriptType ScriptTypeField;
        
        [System.Runtime.Serialization.OptionalField()]
        private string SigField;
        
        [System.Runtime.Serialization.OptionalField()]
        private string StreamlinedAuthorityCodeField;
        
        [System.Runtime.Serialization.OptionalField()]
        private System.Nullable<long> TagField;
        
        [System.Runtime.Serialization.OptionalField()]
        private int TimesDispensedField;
        
        [System.Runtime.Serialization.OptionalField()]
        private decimal WholesaleCostField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AuthorityNumber {
            get {
                return this.AuthorityNumberField;
            }
            set {
                if ((object.ReferenceEquals(this.AuthorityNumberField, value) != true)) {
                    this.AuthorityNumberField = value;
                    this.RaisePropertyChanged("AuthorityNumber");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool AuthorityRequired {
            get {
                return this.AuthorityRequiredField;
            }
            set {
                if ((this.AuthorityRequiredField.Equals(value) != true)) {
                    this.AuthorityRequiredField = value;
                    this.RaisePropertyChanged("AuthorityRequired");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Code {
            get {
                return this.CodeField;
            }
            set {
                if ((this.CodeField.Equals(value) != true)) {
                    this.CodeField = value;
                    this.RaisePropertyChanged("Code");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int CustomerCode {
            get {
                return this.CustomerCodeField;
            }
            set {
                if ((this.CustomerCodeField.Equals(value) != true)) {
                    this.CustomerCodeField = value;
                    this.RaisePropertyChanged("CustomerCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime DispensedDate {
            get {
                return this.DispensedDateField;
            }
            set {
                if ((this.DispensedDateField.Equals(value) != true)) {
                    this.DispensedDateField = value;
                    this.RaisePropertyChanged("DispensedDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int DispensedQuantity {
            get {
                return this.DispensedQuantityField;
            }
            set {
                if ((this.DispensedQuantityField.Equals(value) != true)) {
                    this.DispensedQuantityField = value;
                    this.RaisePropertyChanged("DispensedQuantity");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime ExpiryDate {
            get {
                return this.ExpiryDateField;
            }
            set {
                if ((this.ExpiryDateField.Equals(value) != true)) {
                    this.ExpiryDateField = value;
                    this.RaisePropertyChanged("ExpiryDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ExternallyPacked {
            get {
                return this.ExternallyPackedField;
            }
            set {
                if ((this.ExternallyPackedField.Equals(value) != true)) {
                    this.ExternallyPackedField = value;
                    this.RaisePropertyChanged("ExternallyPacked");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal GovernmentPayment {
            get {
                return this.GovernmentPaymentField;
            }
            set {
                if ((this.GovernmentPaymentField.Equals(value) != true)) {
                    this.GovernmentPaymentField = value;
                    this.RaisePropertyChanged("GovernmentPayment");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsDeferred {
            get {
                return this.IsDeferredField;
            }
            set {
                if ((this.IsDeferredField.Equals(value) != true)) {
                    this.IsDeferredField = value;
                    this.RaisePropertyChanged("IsDeferred");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsDeleted {
            get {
                return this.IsDeletedField;
            }
            set {
                if ((this.IsDeletedField.Equals(value) != true)) {
                    this.IsDeletedField = value;
                    this.RaisePropertyChanged("IsDeleted");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsGstIncluded {
            get {
                return this.IsGstIncludedField;
            }
            set {
                if ((this.IsGstIncludedField.Equals(value) != true)) {
                    this.IsGstIncludedField = value;
                    this.RaisePropertyChanged("IsGstIncluded");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsMedChart {
            get {
                return this.IsMedChartField;
            }
            set {
                if ((this.IsMedChartField.Equals(value) != true)) {
                    this.IsMedChartField = value;
                    this.RaisePropertyChanged("IsMedChart");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsOwing {
            get {
                return this.IsOwingField;
            }
            set {
                if ((this.IsOwingField.Equals(value) != true)) {
                    this.IsOwingField = value;
                    this.RaisePropertyChanged("IsOwing");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> Mnpn {
            get {
                return this.MnpnField;
            }
            set {
                if ((this.MnpnField.Equals(value) != true)) {
                    this.MnpnField = value;
                    this.RaisePropertyChanged("Mnpn");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int NumberOfRepeats {
            get {
                return this.NumberOfRepeatsField;
            }
            set {
                if ((this.NumberOfRepeatsField.Equals(value) != true)) {
                    this.NumberOfRepeatsField = value;
                    this.RaisePropertyChanged("NumberOfRepeats");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string OriginalPharmacyApprovalNumber {
            get {
                return this.OriginalPharmacyApprovalNumberField;
            }
            set {
                if ((object.ReferenceEquals(this.OriginalPharmacyApprovalNumberField, value) != true)) {
                    this.OriginalPharmacyApprovalNumberField = value;
                    this.RaisePropertyChanged("OriginalPharmacyApprovalNumber");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string OriginalScriptNumber {
            get {
                return this.OriginalScriptNumberField;
            }
            set {
                if ((object.ReferenceEquals(this.OriginalScriptNumberField, value) != true)) {
                    this.OriginalScriptNumberField = value;
                    this.RaisePropertyChanged("OriginalScriptNumber");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal PatientPrice {
            get {
                return this.PatientPriceField;
            }
            set {
                if ((this.PatientPriceField.Equals(value) != true)) {
                    this.PatientPriceField = value;
                    this.RaisePropertyChanged("PatientPrice");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PbsCode {
            get {
                return this.PbsCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.PbsCodeField, value) != true)) {
                    this.PbsCodeField = value;
                    this.RaisePropertyChanged("PbsCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PharmacistCode {
            get {
                return this.PharmacistCodeField;
            }
            set {
                if ((this.PharmacistCodeField.Equals(value) != true)) {
                    this.PharmacistCodeField = value;
                    this.RaisePropertyChanged("PharmacistCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PharmacistInitials {
            get {
                return this.PharmacistInitialsField;
            }
            set {
                if ((object.ReferenceEquals(this.PharmacistInitialsField, value) != true)) {
                    this.PharmacistInitialsField = value;
                    this.RaisePropertyChanged("PharmacistInitials");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PrescriberCode {
            get {
                return this.PrescriberCodeField;
            }
            set {
                if ((this.PrescriberCodeField.Equals(value) != true)) {
                    this.PrescriberCodeField = value;
                    this.RaisePropertyChanged("PrescriberCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PreviousRepeatScriptCode {
            get {
                return this.PreviousRepeatScriptCodeField;
            }
            set {
                if ((this.PreviousRepeatScriptCodeField.Equals(value) != true)) {
                    this.PreviousRepeatScriptCodeField = value;
                    this.RaisePropertyChanged("PreviousRepeatScriptCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ProductCode {
            get {
                return this.ProductCodeField;
            }
            set {
                if ((this.ProductCodeField.Equals(value) != true)) {
                    this.ProductCodeField = value;
                    this.RaisePropertyChanged("ProductCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string RecallCode {
            get {
                return this.RecallCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.RecallCodeField, value) != true)) {
                    this.RecallCodeField = value;
                    this.RaisePropertyChanged("RecallCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal SafetyNetAmount {
            get {
                return this.SafetyNetAmountField;
            }
            set {
                if ((this.SafetyNetAmountField.Equals(value) != true)) {
                    this.SafetyNetAmountField = value;
                    this.RaisePropertyChanged("SafetyNetAmount");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public NewWelteNex.ScriptService.SafetyNetNDayRule SafetyNetNDayRuleScript {
            get {
                return this.SafetyNetNDayRuleScriptField;
            }
            set {
                if ((object.ReferenceEquals(this.SafetyNetNDayRuleScriptField, value) != true)) {
                    this.SafetyNetNDayRuleScriptField = value;
                    this.RaisePropertyChanged("SafetyNetNDayRuleScript");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime ScriptDate {
            get {
                return this.ScriptDateField;
            }
            set {
                if ((this.ScriptDateField.Equals(value) != true)) {
                    this.ScriptDateField = value;
                    this.RaisePropertyChanged("ScriptDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ScriptInstructions {
            get {
                return this.ScriptInstructionsField;
            }
            set {
                if ((object.ReferenceEquals(this.ScriptInstructionsField, value) != true)) {
                    this.ScriptInstructionsField = value;
                    this.RaisePropertyChanged("ScriptInstructions");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ScriptNumber {
            get {
                return this.ScriptNumberField;
            }
            set {
                if ((object.ReferenceEquals(this.ScriptNumberField, value) != true)) {
                    this.ScriptNumberField = value;
                    this.RaisePropertyChanged("ScriptNumber");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public NewWelteNex.ScriptService.ScriptType ScriptType {
            get {
                return this.ScriptTypeField;
            }
            set {
                if ((this.ScriptTypeField.Equals(value) != true)) {
                    this.ScriptTypeField = value;
                    this.RaisePropertyChanged("ScriptType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Sig {
            get {
                return this.SigField;
            }
            set {
                if ((object.ReferenceEquals(this.SigField, value) != true)) {
                    this.SigField = value;
                    this.RaisePropertyChanged("Sig");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string StreamlinedAuthorityCode {
            get {
                return this.StreamlinedAuthorityCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.StreamlinedAuthorityCodeField, value) != true)) {
                    this.StreamlinedAuthorityCodeField = value;
                    this.RaisePropertyChanged("StreamlinedAuthorityCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<long> Tag {
            get {
                return this.TagField;
            }
            set {
                if ((this.TagField.Equals(value) != true)) {
                    this.TagField = value;
                    this.RaisePropertyChanged("Tag");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TimesDispensed {
            get {
                return this.TimesDispensedField;
            }
            set {
                if ((this.TimesDispensedField.Equals(value) != true)) {
                    this.TimesDispensedField = value;
                    this.RaisePropertyChanged("TimesDispensed");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal WholesaleCost {
            get {
                return this.WholesaleCostField;
            }
            set {
                if ((this.WholesaleCostField.Equals(value) != true)) {
                    this.WholesaleCostField = value;
                    this.RaisePropertyChanged("WholesaleCost");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
