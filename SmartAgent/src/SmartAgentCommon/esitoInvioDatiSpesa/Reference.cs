namespace SmartAgentCommon.esitoInvioDatiSpesa {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://esitoinvio.p730.sanita.sogei.it/", ConfigurationName="esitoInvioDatiSpesa.EsitoInvioDatiSpesa730")]
    public interface EsitoInvioDatiSpesa730 {
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="DatiOutputRichiesta")]
        [return: System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        SmartAgentCommon.esitoInvioDatiSpesa.datiOutput EsitoInvii([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] SmartAgentCommon.esitoInvioDatiSpesa.datiInput DatiInputRichiesta);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class EsitoInvioDatiSpesa730Client : System.ServiceModel.ClientBase<SmartAgentCommon.esitoInvioDatiSpesa.EsitoInvioDatiSpesa730>, SmartAgentCommon.esitoInvioDatiSpesa.EsitoInvioDatiSpesa730 {
        
        public EsitoInvioDatiSpesa730Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public SmartAgentCommon.esitoInvioDatiSpesa.datiOutput EsitoInvii(SmartAgentCommon.esitoInvioDatiSpesa.datiInput DatiInputRichiesta) {
            return base.Channel.EsitoInvii(DatiInputRichiesta);
        }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://esitoinvio.p730.sanita.sogei.it/")]
    public partial class datiInput {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string pinCode { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string protocollo { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string dataInizio { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string dataFine { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://esitoinvio.p730.sanita.sogei.it/")]
    public partial class datiOutput {
        
        [System.Xml.Serialization.XmlElementAttribute("esitoChiamata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string esitoChiamata { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("esitiPositivi", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SmartAgentCommon.esitoInvioDatiSpesa.dettaglioEsitoPositivo[] esitiPositivi { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("esitiNegativi", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SmartAgentCommon.esitoInvioDatiSpesa.dettaglioEsitoNegativo[] esitiNegativi { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://esitoinvio.p730.sanita.sogei.it/")]
    public partial class dettaglioEsitoPositivo {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string protocollo { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string dataInvio { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int stato { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string descrizione { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int nInviati { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int nAccolti { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int nWarnings { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public int nErrori { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://esitoinvio.p730.sanita.sogei.it/")]
    public partial class dettaglioEsitoNegativo {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string codice { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string descrizione { get; set; }
    }
}
