namespace SmartAgentCommon.LORLAVIOConfigurazioneAccertamenti {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="EsitoAccertamento", Namespace="http://e-fil.eu/PnP/PlugAndPayFeed")]
    public enum EsitoAccertamento {
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        OK = 0,
        
        /// <remarks/>
        [System.Runtime.Serialization.EnumMemberAttribute()]
        KO = 1,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti", ConfigurationName="LORLAVIOConfigurazioneAccertamenti.IPlugAndPayConfigurazioneAccertamenti")]
    public interface IPlugAndPayConfigurazioneAccertamenti {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti/IPlugAndPayConfigurazioneAccertamen" +
            "ti/ConfigurazioniAccertamentiEnteServizio", ReplyAction="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti/IPlugAndPayConfigurazioneAcc" +
            "ertamenti/ConfigurazioniAccertamentiEnteServizioResponse")]
        RispostaRicercaConfigurazioniAccertamenti ConfigurazioniAccertamentiEnteServizio(RichiestaRicercaConfigurazioniAccertamenti request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti/IPlugAndPayConfigurazioneAccerta" +
            "menti/CreaConfigurazioniAccertamenti", ReplyAction="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti/IPlugAndPayConfigurazioneAccer" +
            "tamenti/CreaConfigurazioniAccertamentiResponse")]
        RispostaCreaConfigurazioniAccertamenti CreaConfigurazioniAccertamenti(RichiestaCreaConfigurazioniAccertamenti request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti/IPlugAndPayConfigurazioneAccerta" +
            "menti/ModificaConfigurazioniAccertamenti", ReplyAction="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti/IPlugAndPayConfigurazioneAc" +
            "certamenti/ModificaConfigurazioniAccertamentiResponse")]
        RispostaModificaConfigurazioniAccertamenti ModificaConfigurazioniAccertamenti(RichiestaModificaConfigurazioniAccertamenti request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti/IPlugAndPayConfigurazioneAccerta" +
            "menti/AssociaAccertamentoServizio", ReplyAction="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti/IPlugAndPayConfigurazioneAccertam" +
            "enti/AssociaAccertamentoServizioResponse")]
        RispostaAssociaAccertamentoServizio AssociaAccertamentoServizio(RichiestaAssociaAccertamentoServizio request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti/IPlugAndPayConfigurazioneAccerta" +
            "menti/AssociazioniAccertamentiServizio", ReplyAction="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti/IPlugAndPayConfigurazioneAcc" +
            "ertamenti/AssociazioniAccertamentiServizioResponse")]
        RispostaAssociazioniAccertamentiServizio AssociazioniAccertamentiServizio(RichiestaAssociazioniAccertamentiServizio request);

        [System.ServiceModel.OperationContractAttribute(Action="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti/IPlugAndPayConfigurazioneAccerta" +
            "menti/AttivaAssociazioneAccertamentoServizio", ReplyAction="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti/IPlugAndPayConfigurazio" +
            "neAccertamenti/AttivaAssociazioneAccertamentoServizioResponse")]
        RispostaAttivaAssociazioneAccertamentoServizio AttivaAssociazioneAccertamentoServizio(RichiestaAttivaAssociazioneAccertamentoServizio request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti/IPlugAndPayConfigurazioneAccerta" +
            "menti/DisattivaAssociazioneAccertamentoServizio", ReplyAction="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti/IPlugAndPayConfigura" +
            "zioneAccertamenti/DisattivaAssociazioneAccertamentoServizioResponse")]
        RispostaDisattivaAssociazioneAccertamentoServizio DisattivaAssociazioneAccertamentoServizio(RichiestaDisattivaAssociazioneAccertamentoServizio request);

        [System.ServiceModel.OperationContractAttribute(Action="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti/IPlugAndPayConfigurazioneAccerta" +
            "menti/AttivaAccertamentoDiDefault", ReplyAction="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti/IPlugAndPayConfigurazioneAccerta" +
            "menti/AttivaAccertamentoDiDefaultResponse")]
        RispostaAttivaAccertamentoDiDefault AttivaAccertamentoDiDefault(RichiestaAttivaAccertamentoDiDefault request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti/IPlugAndPayConfigurazioneAccerta" +
            "menti/AbilitaAccertamento", ReplyAction="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti/IPlugAndPayConfigurazioneAccertamenti/A" +
            "bilitaAccertamentoResponse")]
        RispostaAbilitaAccertamento AbilitaAccertamento(RichiestaAbilitaAccertamento request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti/IPlugAndPayConfigurazioneAccerta" +
            "menti/DisabilitaAccertamento", ReplyAction="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti/IPlugAndPayConfigurazioneAccertamenti" +
            "/DisabilitaAccertamentoResponse")]
        RispostaDisabilitaAccertamento DisabilitaAccertamento(RichiestaDisabilitaAccertamento request);

        [System.ServiceModel.OperationContractAttribute(Action="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti/IPlugAndPayConfigurazioneAccerta" +
            "menti/ElencoServiziPerEnte", ReplyAction="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti/IPlugAndPayConfigurazioneAccertamenti" +
            "/ElencoServiziPerEnteResponse")]
        RispostaRicercaServiziDiIncassoPlugAndPay ElencoServiziPerEnte(RichiestaRicercaServiziDiIncassoPlugAndPay request);

    }
}
