namespace SmartAgentCommon.ZTElencoAnticipi {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="urn:zt:hftr_qstanticipi_uff_ws", ConfigurationName="ZTElencoAnticipi.hftr_qstanticipi_uff_wsWS")]
    public interface hftr_qstanticipi_uff_wsWS {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:zt:hftr_qstanticipi_uff_ws/hftr_qstanticipi_uff_ws_Query", ReplyAction="*")]
        SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_QueryResponse hftr_qstanticipi_uff_ws_Query(SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_Query request);
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:zt:hftr_qstanticipi_uff_ws/hftr_qstanticipi_uff_ws_TabularQuery", ReplyAction="*")]
        SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_TabularQueryResponse hftr_qstanticipi_uff_ws_TabularQuery(SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_TabularQuery request);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class hftr_qstanticipi_uff_ws_Query {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="hftr_qstanticipi_uff_ws_Query", Namespace="urn:zt:hftr_qstanticipi_uff_ws", Order=0)]
        public SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_QueryBody Body;
        
        public hftr_qstanticipi_uff_ws_Query() {
        }
        
        public hftr_qstanticipi_uff_ws_Query(SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_QueryBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="urn:zt:hftr_qstanticipi_uff_ws")]
    public partial class hftr_qstanticipi_uff_ws_QueryBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string m_UserName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string m_Password;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string m_Company;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class hftr_qstanticipi_uff_ws_QueryResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="hftr_qstanticipi_uff_ws_QueryResponse", Namespace="urn:zt:hftr_qstanticipi_uff_ws", Order=0)]
        public SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_QueryResponseBody Body;
        
        public hftr_qstanticipi_uff_ws_QueryResponse() {
        }
        
        public hftr_qstanticipi_uff_ws_QueryResponse(SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_QueryResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="urn:zt:hftr_qstanticipi_uff_ws")]
    public partial class hftr_qstanticipi_uff_ws_QueryResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string @return;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class hftr_qstanticipi_uff_ws_TabularQuery {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="hftr_qstanticipi_uff_ws_TabularQuery", Namespace="urn:zt:hftr_qstanticipi_uff_ws", Order=0)]
        public SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_TabularQueryBody Body;
        
        public hftr_qstanticipi_uff_ws_TabularQuery() {
        }
        
        public hftr_qstanticipi_uff_ws_TabularQuery(SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_TabularQueryBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="urn:zt:hftr_qstanticipi_uff_ws")]
    public partial class hftr_qstanticipi_uff_ws_TabularQueryBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string m_UserName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string m_Password;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string m_Company;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class hftr_qstanticipi_uff_ws_TabularQueryResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="hftr_qstanticipi_uff_ws_TabularQueryResponse", Namespace="urn:zt:hftr_qstanticipi_uff_ws", Order=0)]
        public SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_TabularQueryResponseBody Body;
        
        public hftr_qstanticipi_uff_ws_TabularQueryResponse() {
        }
        
        public hftr_qstanticipi_uff_ws_TabularQueryResponse(SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_TabularQueryResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="urn:zt:hftr_qstanticipi_uff_ws")]
    public partial class hftr_qstanticipi_uff_ws_TabularQueryResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_TabularQueryResponseTable Records;
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.CollectionDataContractAttribute(Name="hftr_qstanticipi_uff_ws_TabularQueryResponseTable", Namespace="urn:zt:hftr_qstanticipi_uff_ws", ItemName="Record")]
    public class hftr_qstanticipi_uff_ws_TabularQueryResponseTable : System.Collections.Generic.List<SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_TabularQueryResponseRecord> {
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="urn:zt:hftr_qstanticipi_uff_ws")]
    public partial class hftr_qstanticipi_uff_ws_TabularQueryResponseRecord {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string IDCOMPANY;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string IDEMPLOY;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string ANNO;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string NRTRASFERTA;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string CPROWNUM;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string DS_AZIENDA;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string NOME_DIP;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public string COD_FISCALE;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
        public string DATAPARTENZA;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=9)]
        public string ORAPARTENZA;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=10)]
        public string CITTAPARTENZA;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=11)]
        public string CITTAARRIVO;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=12)]
        public string DATARITORNO;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=13)]
        public string ORARITORNO;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=14)]
        public string MOTIVAZIONE;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=15)]
        public string MODALITA;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=16)]
        public string DS_MODALITA;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=17)]
        public string IMPORTO;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=18)]
        public string DIVISA;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=19)]
        public string CONTROVALORE;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=20)]
        public string IBAN;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=21)]
        public string CODUGEANT;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=22)]
        public string CODIMPEGNO;
    }
}
