namespace Dradatix.Core.Services {
    using System.Xml.Serialization;

    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.233")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data")]
    public partial class StandardBusinessDocumentMessageType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private StandardBusinessDocumentHeaderType standardBusinessDocumentHeaderField;
        
        private StandardBusinessDocumentBodyType standardBusinessDocumentBodyField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public StandardBusinessDocumentHeaderType StandardBusinessDocumentHeader {
            get {
                return this.standardBusinessDocumentHeaderField;
            }
            set {
                this.standardBusinessDocumentHeaderField = value;
                this.RaisePropertyChanged("StandardBusinessDocumentHeader");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public StandardBusinessDocumentBodyType StandardBusinessDocumentBody {
            get {
                return this.standardBusinessDocumentBodyField;
            }
            set {
                this.standardBusinessDocumentBodyField = value;
                this.RaisePropertyChanged("StandardBusinessDocumentBody");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.233")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data")]
    public partial class StandardBusinessDocumentHeaderType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string messageTypeTextField;
        
        private MessageTimestampType[] messageTimestampsField;
        
        private PartyType senderField;
        
        private PartyType receiverField;
        
        private LodgementReceiptType lodgementReceiptField;
        
        private SoftwareInformationType softwareInformationField;
        
        private BusinessDocumentType[] businessDocumentsField;
        
        private MessageEventType messageEventField;
        
        [System.Xml.Serialization.XmlElementAttribute("Message.Type.Text", Order=0)]
        public string MessageTypeText {
            get {
                return this.messageTypeTextField;
            }
            set {
                this.messageTypeTextField = value;
                this.RaisePropertyChanged("MessageTypeText");
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=1)]
        [System.Xml.Serialization.XmlArrayItemAttribute("MessageTimestamp", IsNullable=false)]
        public MessageTimestampType[] MessageTimestamps {
            get {
                return this.messageTimestampsField;
            }
            set {
                this.messageTimestampsField = value;
                this.RaisePropertyChanged("MessageTimestamps");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public PartyType Sender {
            get {
                return this.senderField;
            }
            set {
                this.senderField = value;
                this.RaisePropertyChanged("Sender");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public PartyType Receiver {
            get {
                return this.receiverField;
            }
            set {
                this.receiverField = value;
                this.RaisePropertyChanged("Receiver");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public LodgementReceiptType LodgementReceipt {
            get {
                return this.lodgementReceiptField;
            }
            set {
                this.lodgementReceiptField = value;
                this.RaisePropertyChanged("LodgementReceipt");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public SoftwareInformationType SoftwareInformation {
            get {
                return this.softwareInformationField;
            }
            set {
                this.softwareInformationField = value;
                this.RaisePropertyChanged("SoftwareInformation");
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=6)]
        [System.Xml.Serialization.XmlArrayItemAttribute("BusinessDocument", IsNullable=false)]
        public BusinessDocumentType[] BusinessDocuments {
            get {
                return this.businessDocumentsField;
            }
            set {
                this.businessDocumentsField = value;
                this.RaisePropertyChanged("BusinessDocuments");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public MessageEventType MessageEvent {
            get {
                return this.messageEventField;
            }
            set {
                this.messageEventField = value;
                this.RaisePropertyChanged("MessageEvent");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.233")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data")]
    public partial class MessageTimestampType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private System.DateTime messageTimestampGenerationDatetimeField;
        
        private MessageTimestampGenerationSourceCodeType messageTimestampGenerationSourceCodeField;
        
        [System.Xml.Serialization.XmlElementAttribute("Message.Timestamp.Generation.Datetime", Order=0)]
        public System.DateTime MessageTimestampGenerationDatetime {
            get {
                return this.messageTimestampGenerationDatetimeField;
            }
            set {
                this.messageTimestampGenerationDatetimeField = value;
                this.RaisePropertyChanged("MessageTimestampGenerationDatetime");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Message.Timestamp.GenerationSource.Code", Order=1)]
        public MessageTimestampGenerationSourceCodeType MessageTimestampGenerationSourceCode {
            get {
                return this.messageTimestampGenerationSourceCodeField;
            }
            set {
                this.messageTimestampGenerationSourceCodeField = value;
                this.RaisePropertyChanged("MessageTimestampGenerationSourceCode");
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
