namespace SmartAgentCommon.dettaglioErrori {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://dettaglioerrori.p730.sanita.sogei.it/", ConfigurationName="dettaglioErrori.DettaglioErrori730")]
    public interface DettaglioErrori730 {
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="DatiOutputRichiesta")]
        [return: System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        SmartAgentCommon.dettaglioErrori.datiOutput DettaglioErrori([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] SmartAgentCommon.dettaglioErrori.datiInput DatiInputRichiesta);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class DettaglioErrori730Client : System.ServiceModel.ClientBase<SmartAgentCommon.dettaglioErrori.DettaglioErrori730>, SmartAgentCommon.dettaglioErrori.DettaglioErrori730 {
        
        public DettaglioErrori730Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public SmartAgentCommon.dettaglioErrori.datiOutput DettaglioErrori(SmartAgentCommon.dettaglioErrori.datiInput DatiInputRichiesta) {
            return base.Channel.DettaglioErrori(DatiInputRichiesta);
        }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://dettaglioerrori.p730.sanita.sogei.it/")]
    public partial class datiInput {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string pinCode { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string protocollo { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://dettaglioerrori.p730.sanita.sogei.it/")]
    public partial class datiOutput {
        
        [System.Xml.Serialization.XmlElementAttribute("esitoChiamata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string esitoChiamata { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("esitiPositivi", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SmartAgentCommon.dettaglioErrori.esitiPositivi esitiPositivi { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("esitiNegativi", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SmartAgentCommon.dettaglioErrori.dettaglioEsitoNegativo[] esitiNegativi { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://dettaglioerrori.p730.sanita.sogei.it/")]
    public partial class esitiPositivi {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SmartAgentCommon.dettaglioErrori.dettagliEsito dettagliEsito { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://dettaglioerrori.p730.sanita.sogei.it/")]
    public partial class dettagliEsito {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="base64Binary")]
        public byte[] csv { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://dettaglioerrori.p730.sanita.sogei.it/")]
    public partial class dettaglioEsitoNegativo {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string codice { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string descrizione { get; set; }
    }
}
