namespace SmartAgentCommon.LORLAVIOServiceReference
{
    /// <summary>
    /// Classe che rappresenta il client del servizio di plugin di pagamenti applicato alla gestione delle entrate finanziarie
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class PlugAndPayGestioneFinanziariaClient : System.ServiceModel.ClientBase<IPlugAndPayGestioneFinanziaria>, IPlugAndPayGestioneFinanziaria
    {
        /// <summary>
        /// Inizializza una nuova istanza del client
        /// </summary>
        public PlugAndPayGestioneFinanziariaClient()
        {}

        /// <summary>
        /// Inizializza una nuova istanza del client utilizzando la configurazione specificata
        /// </summary>
        /// <param name="endpointConfigurationName">Configurazione dell'end point</param>
        public PlugAndPayGestioneFinanziariaClient(string endpointConfigurationName) :
                base(endpointConfigurationName)
        {}

        /// <summary>
        /// Costruttore del servizio
        /// </summary>
        /// <param name="endpointConfigurationName">Configurazione dell'end point</param>
        /// <param name="remoteAddress">Indirizzo</param>
        public PlugAndPayGestioneFinanziariaClient(string endpointConfigurationName, string remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {}

        /// <summary>
        /// Costruttore del servizio
        /// </summary>
        /// <param name="endpointConfigurationName">Configurazione dell'end point</param>
        /// <param name="remoteAddress">Indirizzo</param>
        public PlugAndPayGestioneFinanziariaClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) :
                base(endpointConfigurationName, remoteAddress)
        {}

        /// <summary>
        /// Costruttore del servizio
        /// </summary>
        /// <param name="binding">Binding del servizio</param>
        /// <param name="remoteAddress">Indirizzo</param>
        public PlugAndPayGestioneFinanziariaClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {}

        /// <summary>
        /// Estraggo l'accertamento per IUV
        /// </summary>
        public RispostaEstraiAccertamentiPerIuv EstraiAccertamentiPerIuv(RichiestaEstraiAccertamentiPerIuv request)
        {
            return base.Channel.EstraiAccertamentiPerIuv(request);
        }

        /// <summary>
        /// Estraggo il dettaglio di una posizione per IUV
        /// </summary>
        public RispostaEstraiDettaglioPosizionePerIuv EstraiDettaglioPosizionePerIuv(RichiestaEstraiDettaglioPosizionePerIuv request)
        {
            return base.Channel.EstraiDettaglioPosizionePerIuv(request);
        }

        /// <summary>
        /// Estraggo l'accertamento per flusso di riversamento
        /// </summary>
        public RispostaEstraiAccertamentiPerPerFlussoRiversamento EstraiAccertamentiPerFlussoRiversamento(RichiestaEstraiAccertamentiPerFlussoRiversamento request)
        {
            return base.Channel.EstraiAccertamentiPerFlussoRiversamento(request);
        }

        /// <summary>
        /// Estraggo i pagamenti di un flusso di riversamento
        /// </summary>
        public RispostaEstraiPagamentiPerFlussoRiversamento EstraiPagamentiPerFlussoRiversamento(RichiestaEstraiPagamentiPerFlussoRiversamento request)
        {
            return base.Channel.EstraiPagamentiPerFlussoRiversamento(request);
        }

        /// <summary>
        /// Estraggo gli iuv di un flusso di riversamento
        /// </summary>
        public RispostaEstraiIUVPerFlussoRiversamento EstraiIUVPerFlussoRiversamento(RichiestaEstraiIUVPerFlussoRiversamento request)
        {
            return base.Channel.EstraiIUVPerFlussoRiversamento(request);
        }
    }
}
