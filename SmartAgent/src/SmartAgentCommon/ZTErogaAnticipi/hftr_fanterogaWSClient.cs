namespace SmartAgentCommon.ZTErogaAnticipi {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="urn:zt:hftr_fanteroga", ConfigurationName="ZTErogaAnticipi.hftr_fanterogaWS")]
    public interface hftr_fanterogaWS {
        
        [System.ServiceModel.OperationContractAttribute(Action="urn:zt:hftr_fanteroga/hftr_fanteroga_Run", ReplyAction="*")]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        string hftr_fanteroga_Run(string m_UserName, string m_Password, string m_Company, string pIDCOMPANY, string pIDEMPLOY, string pANNO, string pNRTRASFERTA, string pCPROWNUM, string pIMPORTO, string pIMPORTO2, string pDIVISA, string pDATAEROG, string pMODALITA, string pVISTATE, string pNOTE);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class hftr_fanterogaWSClient : System.ServiceModel.ClientBase<SmartAgentCommon.ZTErogaAnticipi.hftr_fanterogaWS>, SmartAgentCommon.ZTErogaAnticipi.hftr_fanterogaWS {
        
        public hftr_fanterogaWSClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public string hftr_fanteroga_Run(string m_UserName, string m_Password, string m_Company, string pIDCOMPANY, string pIDEMPLOY, string pANNO, string pNRTRASFERTA, string pCPROWNUM, string pIMPORTO, string pIMPORTO2, string pDIVISA, string pDATAEROG, string pMODALITA, string pVISTATE, string pNOTE) {
            return base.Channel.hftr_fanteroga_Run(m_UserName, m_Password, m_Company, pIDCOMPANY, pIDEMPLOY, pANNO, pNRTRASFERTA, pCPROWNUM, pIMPORTO, pIMPORTO2, pDIVISA, pDATAEROG, pMODALITA, pVISTATE, pNOTE);
        }
    }
}
