namespace SmartAgentCommon.ZTElencoAnticipi {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class hftr_qstanticipi_uff_wsWSClient : System.ServiceModel.ClientBase<SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_wsWS>, SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_wsWS {
        
        public hftr_qstanticipi_uff_wsWSClient() {
        }
        
        public hftr_qstanticipi_uff_wsWSClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public hftr_qstanticipi_uff_wsWSClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public hftr_qstanticipi_uff_wsWSClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public hftr_qstanticipi_uff_wsWSClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_QueryResponse SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_wsWS.hftr_qstanticipi_uff_ws_Query(SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_Query request) {
            return base.Channel.hftr_qstanticipi_uff_ws_Query(request);
        }
        
        public string hftr_qstanticipi_uff_ws_Query(string m_UserName, string m_Password, string m_Company) {
            SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_Query inValue = new SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_Query();
            inValue.Body = new SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_QueryBody();
            inValue.Body.m_UserName = m_UserName;
            inValue.Body.m_Password = m_Password;
            inValue.Body.m_Company = m_Company;
            SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_QueryResponse retVal = ((SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_wsWS)(this)).hftr_qstanticipi_uff_ws_Query(inValue);
            return retVal.Body.@return;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_TabularQueryResponse SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_wsWS.hftr_qstanticipi_uff_ws_TabularQuery(SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_TabularQuery request) {
            return base.Channel.hftr_qstanticipi_uff_ws_TabularQuery(request);
        }
        
        public SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_TabularQueryResponseTable hftr_qstanticipi_uff_ws_TabularQuery(string m_UserName, string m_Password, string m_Company) {
            SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_TabularQuery inValue = new SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_TabularQuery();
            inValue.Body = new SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_TabularQueryBody();
            inValue.Body.m_UserName = m_UserName;
            inValue.Body.m_Password = m_Password;
            inValue.Body.m_Company = m_Company;
            SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_ws_TabularQueryResponse retVal = ((SmartAgentCommon.ZTElencoAnticipi.hftr_qstanticipi_uff_wsWS)(this)).hftr_qstanticipi_uff_ws_TabularQuery(inValue);
            return retVal.Body.Records;
        }
    }
}
