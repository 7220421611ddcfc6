#pragma warning disable 1591

namespace SmartAgentCommon.LORLAVIOServiceReference {
    
    /// <remarks/>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="EsitoSingoloPagamento", Namespace="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria")]
    public enum EsitoSingoloPagamento : int {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PagamentoEseguito = 0,
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        PagamentoRevocato = 1,
        
        /// <remarks/>
        [global::System.Runtime.Serialization.EnumMemberAttribute()]
        PagamentoInAassenzaRPT = 2,
    }
}

#pragma warning restore 1591
