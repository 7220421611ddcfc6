#pragma warning disable 1591

namespace SmartAgentCommon.LORLAVIOServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria", ConfigurationName="LORLAVIOServiceReference.IPlugAndPayGestioneFinanziaria")]
    public interface IPlugAndPayGestioneFinanziaria {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria/IPlugAndPayGestioneFinanziaria/Estr" +
            "aiAccertamentiPerIuv", ReplyAction="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria/IPlugAndPayGestioneFinanziaria/Estr" +
            "aiAccertamentiPerIuvResponse")]
        RispostaEstraiAccertamentiPerIuv EstraiAccertamentiPerIuv(RichiestaEstraiAccertamentiPerIuv request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria/IPlugAndPayGestioneFinanziaria/Estr" +
            "aiDettaglioPosizionePerIuv", ReplyAction="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria/IPlugAndPayGestioneFinanziaria/Estr" +
            "aiDettaglioPosizionePerIuvResponse")]
        RispostaEstraiDettaglioPosizionePerIuv EstraiDettaglioPosizionePerIuv(RichiestaEstraiDettaglioPosizionePerIuv request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria/IPlugAndPayGestioneFinanziaria/Estr" +
            "aiAccertamentiPerFlussoRiversamento", ReplyAction="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria/IPlugAndPayGestioneFinanziaria/Estr" +
            "aiAccertamentiPerFlussoRiversamentoResponse")]
        RispostaEstraiAccertamentiPerPerFlussoRiversamento EstraiAccertamentiPerFlussoRiversamento(RichiestaEstraiAccertamentiPerFlussoRiversamento request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria/IPlugAndPayGestioneFinanziaria/Estr" +
            "aiPagamentiPerFlussoRiversamento", ReplyAction="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria/IPlugAndPayGestioneFinanziaria/Estr" +
            "aiPagamentiPerFlussoRiversamentoResponse")]
        RispostaEstraiPagamentiPerFlussoRiversamento EstraiPagamentiPerFlussoRiversamento(RichiestaEstraiPagamentiPerFlussoRiversamento request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria/IPlugAndPayGestioneFinanziaria/Estr" +
            "aiIUVPerFlussoRiversamento", ReplyAction="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria/IPlugAndPayGestioneFinanziaria/Estr" +
            "aiIUVPerFlussoRiversamentoResponse")]
        RispostaEstraiIUVPerFlussoRiversamento EstraiIUVPerFlussoRiversamento(RichiestaEstraiIUVPerFlussoRiversamento request);
    }
}

#pragma warning restore 1591
