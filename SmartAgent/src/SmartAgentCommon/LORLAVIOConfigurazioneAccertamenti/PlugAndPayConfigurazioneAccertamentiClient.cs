using System.CodeDom.Compiler;
using System.Diagnostics;
using System.ServiceModel;

namespace SmartAgentCommon.LORLAVIOConfigurazioneAccertamenti
{
    [DebuggerStepThrough]
    [GeneratedCode("System.ServiceModel", "4.0.0.0")]
    public class PlugAndPayConfigurazioneAccertamentiClient : ClientBase<SmartAgentCommon.LORLAVIOConfigurazioneAccertamenti.IPlugAndPayConfigurazioneAccertamenti>, SmartAgentCommon.LORLAVIOConfigurazioneAccertamenti.IPlugAndPayConfigurazioneAccertamenti
    {

        public PlugAndPayConfigurazioneAccertamentiClient()
        {
        }

        public PlugAndPayConfigurazioneAccertamentiClient(string endpointConfigurationName) :
            base(endpointConfigurationName)
        {
        }

        public PlugAndPayConfigurazioneAccertamentiClient(string endpointConfigurationName, string remoteAddress) :
            base(endpointConfigurationName, remoteAddress)
        {
        }

        public PlugAndPayConfigurazioneAccertamentiClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
            base(endpointConfigurationName, remoteAddress)
        {
        }

        public PlugAndPayConfigurazioneAccertamentiClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
            base(binding, remoteAddress)
        {
        }

        public RispostaRicercaConfigurazioniAccertamenti ConfigurazioniAccertamentiEnteServizio(RichiestaRicercaConfigurazioniAccertamenti request)
        {
            return base.Channel.ConfigurazioniAccertamentiEnteServizio(request);
        }

        public RispostaCreaConfigurazioniAccertamenti CreaConfigurazioniAccertamenti(RichiestaCreaConfigurazioniAccertamenti request)
        {
            return base.Channel.CreaConfigurazioniAccertamenti(request);
        }

        public RispostaModificaConfigurazioniAccertamenti ModificaConfigurazioniAccertamenti(RichiestaModificaConfigurazioniAccertamenti request)
        {
            return base.Channel.ModificaConfigurazioniAccertamenti(request);
        }

        public RispostaAssociaAccertamentoServizio AssociaAccertamentoServizio(RichiestaAssociaAccertamentoServizio request)
        {
            return base.Channel.AssociaAccertamentoServizio(request);
        }

        public RispostaAssociazioniAccertamentiServizio AssociazioniAccertamentiServizio(RichiestaAssociazioniAccertamentiServizio request)
        {
            return base.Channel.AssociazioniAccertamentiServizio(request);
        }

        public RispostaAttivaAssociazioneAccertamentoServizio AttivaAssociazioneAccertamentoServizio(RichiestaAttivaAssociazioneAccertamentoServizio request)
        {
            return base.Channel.AttivaAssociazioneAccertamentoServizio(request);
        }

        public RispostaDisattivaAssociazioneAccertamentoServizio DisattivaAssociazioneAccertamentoServizio(RichiestaDisattivaAssociazioneAccertamentoServizio request)
        {
            return base.Channel.DisattivaAssociazioneAccertamentoServizio(request);
        }

        public RispostaAttivaAccertamentoDiDefault AttivaAccertamentoDiDefault(RichiestaAttivaAccertamentoDiDefault request)
        {
            return base.Channel.AttivaAccertamentoDiDefault(request);
        }

        public RispostaAbilitaAccertamento AbilitaAccertamento(RichiestaAbilitaAccertamento request)
        {
            return base.Channel.AbilitaAccertamento(request);
        }

        public RispostaDisabilitaAccertamento DisabilitaAccertamento(RichiestaDisabilitaAccertamento request)
        {
            return base.Channel.DisabilitaAccertamento(request);
        }

        public RispostaRicercaServiziDiIncassoPlugAndPay ElencoServiziPerEnte(RichiestaRicercaServiziDiIncassoPlugAndPay request)
        {
            return base.Channel.ElencoServiziPerEnte(request);
        }
    }
}
