namespace SmartAgentCommon.NextFinance {
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="urn:nextfinance", ConfigurationName="NextFinance.NextFinanceSoap")]
    public interface NextFinanceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:nextfinance/RiceviGiornaleDiCassa", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SmartAgentCommon.NextFinance.RiceviGiornaleDiCassaResponse1 RiceviGiornaleDiCassa(SmartAgentCommon.NextFinance.RiceviGiornaleDiCassaRequest1 request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:nextfinance/RiceviEsitiGiornaleDiCassa", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SmartAgentCommon.NextFinance.RiceviEsitiGiornaleDiCassaResponse1 RiceviEsitiGiornaleDiCassa(SmartAgentCommon.NextFinance.RiceviEsitiGiornaleDiCassaRequest1 request);
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:nextfinance")]
    public partial class IntestazioneFO {
        public string TokenAuth { get; set; }
        public string IdentificativoConnettore { get; set; }
        public string CodiceFiscaleEnte { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:nextfinance")]
    public partial class RiceviGiornaleDiCassaRequest {
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.DateTime? DataProvvisorioDal { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public System.DateTime? DataProvvisorioAl { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:nextfinance")]
    public partial class RiceviGiornaleDiCassaResponse {
        public string Esito { get; set; }
        public string Descrizione { get; set; }
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] Documento { get; set; }
        public int ID_LottoInvio { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:nextfinance")]
    public partial class RiceviEsitiGiornaleDiCassaRequest {
        public SmartAgentCommon.NextFinance.Esito Esito { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:nextfinance")]
    public partial class Esito {
        public int ID_LottoInvio { get; set; }
        public SmartAgentCommon.NextFinance.Documento[] Documenti { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:nextfinance")]
    public partial class Documento {
        public SmartAgentCommon.NextFinance.GiornaleDiCassa_TipiDocumenti TipoDocumento { get; set; }
        public SmartAgentCommon.NextFinance.GiornaleDiCassa_TipiOperazioni TipoOperazione { get; set; }
        public int Numero { get; set; }
        public System.DateTime DataAccredito { get; set; }
        public SmartAgentCommon.NextFinance.TipoEsito Tipo { get; set; }
        public string Descrizione { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:nextfinance")]
    public partial class RiceviEsitiGiornaleDiCassaResponse {
        public string Esito { get; set; }
        public string Descrizione { get; set; }
        public SmartAgentCommon.NextFinance.Esito EsitoOutput { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:nextfinance")]
    public enum GiornaleDiCassa_TipiDocumenti {
        Anticipazione, DeficitDiCassa, FondoDiCassa, Giroconto, Mandato, Reversale, SospesoEntrata, SospesoUscita,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:nextfinance")]
    public enum GiornaleDiCassa_TipiOperazioni {
        Eseguito, Stornato, Regolarizzato, Ripristinato,
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:nextfinance")]
    public enum TipoEsito {
        POSITIVO, NEGATIVO,
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="RiceviGiornaleDiCassa", WrapperNamespace="urn:nextfinance", IsWrapped=true)]
    public partial class RiceviGiornaleDiCassaRequest1 {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:nextfinance")]
        public SmartAgentCommon.NextFinance.IntestazioneFO IntestazioneFO;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:nextfinance", Order=0)]
        public SmartAgentCommon.NextFinance.RiceviGiornaleDiCassaRequest request;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="RiceviGiornaleDiCassaResponse", WrapperNamespace="urn:nextfinance", IsWrapped=true)]
    public partial class RiceviGiornaleDiCassaResponse1 {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:nextfinance", Order=0)]
        public SmartAgentCommon.NextFinance.RiceviGiornaleDiCassaResponse RiceviGiornaleDiCassaResult;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="RiceviEsitiGiornaleDiCassa", WrapperNamespace="urn:nextfinance", IsWrapped=true)]
    public partial class RiceviEsitiGiornaleDiCassaRequest1 {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="urn:nextfinance")]
        public SmartAgentCommon.NextFinance.IntestazioneFO IntestazioneFO;
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:nextfinance", Order=0)]
        public SmartAgentCommon.NextFinance.RiceviEsitiGiornaleDiCassaRequest request;
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="RiceviEsitiGiornaleDiCassaResponse", WrapperNamespace="urn:nextfinance", IsWrapped=true)]
    public partial class RiceviEsitiGiornaleDiCassaResponse1 {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="urn:nextfinance", Order=0)]
        public SmartAgentCommon.NextFinance.RiceviEsitiGiornaleDiCassaResponse RiceviEsitiGiornaleDiCassaResult;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class NextFinanceSoapClient : System.ServiceModel.ClientBase<SmartAgentCommon.NextFinance.NextFinanceSoap>, SmartAgentCommon.NextFinance.NextFinanceSoap {
        
        public NextFinanceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        SmartAgentCommon.NextFinance.RiceviGiornaleDiCassaResponse1 SmartAgentCommon.NextFinance.NextFinanceSoap.RiceviGiornaleDiCassa(SmartAgentCommon.NextFinance.RiceviGiornaleDiCassaRequest1 request) {
            return base.Channel.RiceviGiornaleDiCassa(request);
        }
        
        public SmartAgentCommon.NextFinance.RiceviGiornaleDiCassaResponse RiceviGiornaleDiCassa(SmartAgentCommon.NextFinance.IntestazioneFO IntestazioneFO, SmartAgentCommon.NextFinance.RiceviGiornaleDiCassaRequest request) {
            SmartAgentCommon.NextFinance.RiceviGiornaleDiCassaRequest1 inValue = new SmartAgentCommon.NextFinance.RiceviGiornaleDiCassaRequest1();
            inValue.IntestazioneFO = IntestazioneFO;
            inValue.request = request;
            return ((SmartAgentCommon.NextFinance.NextFinanceSoap)(this)).RiceviGiornaleDiCassa(inValue).RiceviGiornaleDiCassaResult;
        }
        
        SmartAgentCommon.NextFinance.RiceviEsitiGiornaleDiCassaResponse1 SmartAgentCommon.NextFinance.NextFinanceSoap.RiceviEsitiGiornaleDiCassa(SmartAgentCommon.NextFinance.RiceviEsitiGiornaleDiCassaRequest1 request) {
            return base.Channel.RiceviEsitiGiornaleDiCassa(request);
        }
        
        public SmartAgentCommon.NextFinance.RiceviEsitiGiornaleDiCassaResponse RiceviEsitiGiornaleDiCassa(SmartAgentCommon.NextFinance.IntestazioneFO IntestazioneFO, SmartAgentCommon.NextFinance.RiceviEsitiGiornaleDiCassaRequest request) {
            SmartAgentCommon.NextFinance.RiceviEsitiGiornaleDiCassaRequest1 inValue = new SmartAgentCommon.NextFinance.RiceviEsitiGiornaleDiCassaRequest1();
            inValue.IntestazioneFO = IntestazioneFO;
            inValue.request = request;
            return ((SmartAgentCommon.NextFinance.NextFinanceSoap)(this)).RiceviEsitiGiornaleDiCassa(inValue).RiceviEsitiGiornaleDiCassaResult;
        }
    }
}
