namespace SmartAgentCommon.ricevutePdf {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://ricevutapdf.p730.sanita.sogei.it/", ConfigurationName="ricevutePdf.RicevutaPdf730")]
    public interface RicevutaPdf730 {
        
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="DatiOutputRichiesta")]
        [return: System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        SmartAgentCommon.ricevutePdf.datiOutput RicevutaPdf([System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)] SmartAgentCommon.ricevutePdf.datiInput DatiInputRichiesta);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class RicevutaPdf730Client : System.ServiceModel.ClientBase<SmartAgentCommon.ricevutePdf.RicevutaPdf730>, SmartAgentCommon.ricevutePdf.RicevutaPdf730 {
        
        public RicevutaPdf730Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public SmartAgentCommon.ricevutePdf.datiOutput RicevutaPdf(SmartAgentCommon.ricevutePdf.datiInput DatiInputRichiesta) {
            return base.Channel.RicevutaPdf(DatiInputRichiesta);
        }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ricevutapdf.p730.sanita.sogei.it/")]
    public partial class datiInput {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string pinCode { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string protocollo { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ricevutapdf.p730.sanita.sogei.it/")]
    public partial class datiOutput {
        
        [System.Xml.Serialization.XmlElementAttribute("esitoChiamata", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string esitoChiamata { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("esitiPositivi", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SmartAgentCommon.ricevutePdf.esitiPositivi esitiPositivi { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("esitiNegativi", Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SmartAgentCommon.ricevutePdf.dettaglioEsitoNegativo[] esitiNegativi { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ricevutapdf.p730.sanita.sogei.it/")]
    public partial class esitiPositivi {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public SmartAgentCommon.ricevutePdf.dettagliEsito dettagliEsito { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ricevutapdf.p730.sanita.sogei.it/")]
    public partial class dettagliEsito {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified, DataType="base64Binary")]
        public byte[] pdf { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ricevutapdf.p730.sanita.sogei.it/")]
    public partial class dettaglioEsitoNegativo {
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string codice { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string descrizione { get; set; }
    }
}
