namespace NewWelteNex.ScriptService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="SearchForScriptsByCustomerCodesRequest", Namespace="http://schemas.datacontract.org/2004/07/BelsaZo.Midas.Services.EntityServices.Script")]
    public class SearchForScriptsByCustomerCodesRequest : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private int[] CustomerCodesField;
        
        [System.Runtime.Serialization.OptionalField()]
        private System.Nullable<System.DateTime> FromDateTimeField;
        
        [System.Runtime.Serialization.OptionalField()]
        private bool RestrictToAvailableRepeatsField;
        
        [System.Runtime.Serialization.OptionalField()]
        private bool RestrictToScriptsOwingField;
        
        [System.Runtime.Serialization.OptionalField()]
        private System.Nullable<long> TagField;
        
        [System.Runtime.Serialization.OptionalField()]
        private System.Nullable<System.DateTime> ToDateTimeField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int[] CustomerCodes {
            get {
                return this.CustomerCodesField;
            }
            set {
                if ((object.ReferenceEquals(this.CustomerCodesField, value) != true)) {
                    this.CustomerCodesField = value;
                    this.RaisePropertyChanged("CustomerCodes");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> FromDateTime {
            get {
                return this.FromDateTimeField;
            }
            set {
                if ((this.FromDateTimeField.Equals(value) != true)) {
                    this.FromDateTimeField = value;
                    this.RaisePropertyChanged("FromDateTime");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool RestrictToAvailableRepeats {
            get {
                return this.RestrictToAvailableRepeatsField;
            }
            set {
                if ((this.RestrictToAvailableRepeatsField.Equals(value) != true)) {
                    this.RestrictToAvailableRepeatsField = value;
                    this.RaisePropertyChanged("RestrictToAvailableRepeats");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool RestrictToScriptsOwing {
            get {
                return this.RestrictToScriptsOwingField;
            }
            set {
                if ((this.RestrictToScriptsOwingField.Equals(value) != true)) {
                    this.RestrictToScriptsOwingField = value;
                    this.RaisePropertyChanged("RestrictToScriptsOwing");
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
        public System.Nullable<System.DateTime> ToDateTime {
            get {
                return this.ToDateTimeField;
            }
            set {
                if ((this.ToDateTimeField.Equals(value) != true)) {
                    this.ToDateTimeField = value;
                    this.RaisePropertyChanged("ToDateTime");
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
