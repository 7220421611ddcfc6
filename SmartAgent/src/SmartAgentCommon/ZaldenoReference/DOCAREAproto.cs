namespace SmartAgentCommon.ZaldenoReference {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Web.Services.WebServiceBindingAttribute(Name="DOCAREAprotoSoap", Namespace="http://tempuri.org/")]
    public partial class DOCAREAproto : Microsoft.Web.Services2.WebServicesClientProtocol {
        
        public DOCAREAproto(string url) {
            this.Url = url;
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetVociTitolario", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public VociTitolarioRet GetVociTitolario(int intTitolo, int intClasse, string strDST) {
            object[] results = this.Invoke("GetVociTitolario", new object[] {intTitolo, intClasse, strDST});
            return ((VociTitolarioRet)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Inserimento", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public InserimentoRet Inserimento(string strUserName, string strDST) {
            object[] results = this.Invoke("Inserimento", new object[] {strUserName, strDST});
            return ((InserimentoRet)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/Protocollazione", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ProtocollazioneRet Protocollazione(string strUserName, string strDST) {
            object[] results = this.Invoke("Protocollazione", new object[] {strUserName, strDST});
            return ((ProtocollazioneRet)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/LogOut", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void LogOut(string strDST) {
            this.Invoke("LogOut", new object[] {strDST});
        }
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class VociTitolarioRet {
        public int Count { get; set; }
        public VoceTitolario[] Voci { get; set; }
        public int lngErrNumber { get; set; }
        public string strErrString { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class VoceTitolario {
        public int Titolo { get; set; }
        public int Classe { get; set; }
        public int Sottoclasse { get; set; }
        public string Descrizione { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class InserimentoRet {
        public int lngDocID { get; set; }
        public int lngErrNumber { get; set; }
        public string strErrString { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class ProtocollazioneRet {
        public int lngNumPG { get; set; }
        public int lngAnnoPG { get; set; }
        public string strDataPG { get; set; }
        public int lngErrNumber { get; set; }
        public string strErrString { get; set; }
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class Documento {
    }
}
