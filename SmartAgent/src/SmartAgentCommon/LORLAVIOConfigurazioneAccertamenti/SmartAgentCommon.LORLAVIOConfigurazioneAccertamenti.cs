namespace SmartAgentCommon.LORLAVIOConfigurazioneAccertamenti
{
    /// <summary>
    /// Request per la creazione delle configurazioni di accertamento
    /// </summary>
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RichiestaCreaConfigurazioniAccertamenti", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class RichiestaCreaConfigurazioniAccertamenti : ConfigurazioneAccertamentiAuthenticatedRequestBase
    {
        
        private ConfigurazioneDiAccertamentoDaCreare[] ConfigurazioniDiAccertamentiField;

        /// <summary>
        /// ConfigurazioniDiAccertamenti da creare
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public ConfigurazioneDiAccertamentoDaCreare[] ConfigurazioniDiAccertamenti
        {
            get
            {
                return this.ConfigurazioniDiAccertamentiField;
            }
            set
            {
                if ((object.ReferenceEquals(this.ConfigurazioniDiAccertamentiField, value) != true))
                {
                    this.ConfigurazioniDiAccertamentiField = value;
                    this.RaisePropertyChanged("ConfigurazioniDiAccertamenti");
                }
            }
        }
    }

    /// <summary>
    /// Request per la modifica delle configurazioni di accertamento
    /// </summary>
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RichiestaModificaConfigurazioniAccertamenti", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class RichiestaModificaConfigurazioniAccertamenti : ConfigurazioneAccertamentiAuthenticatedRequestBase
    {
        
        private ConfigurazioneDiAccertamento[] ConfigurazioniDiAccertamentiField;

        /// <summary>
        /// ConfigurazioniDiAccertamenti da modificare
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public ConfigurazioneDiAccertamento[] ConfigurazioniDiAccertamenti
        {
            get
            {
                return this.ConfigurazioniDiAccertamentiField;
            }
            set
            {
                if ((object.ReferenceEquals(this.ConfigurazioniDiAccertamentiField, value) != true))
                {
                    this.ConfigurazioniDiAccertamentiField = value;
                    this.RaisePropertyChanged("ConfigurazioniDiAccertamenti");
                }
            }
        }
    }

    /// <summary>
    /// Request per l'associazione degli accertamenti con i codici di servizio
    /// </summary>
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RichiestaAssociaAccertamentoServizio", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class RichiestaAssociaAccertamentoServizio : ConfigurazioneAccertamentiAuthenticatedRequestBase
    {
        private AccertamentiServiziPerCodice[] AccertamentiServiziField;

        /// <summary>
        /// Lista di accertamenti con servizi associati
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public AccertamentiServiziPerCodice[] AccertamentiServizi
        {
            get
            {
                return this.AccertamentiServiziField;
            }
            set
            {
                if ((object.ReferenceEquals(this.AccertamentiServiziField, value) != true))
                {
                    this.AccertamentiServiziField = value;
                    this.RaisePropertyChanged("AccertamentiServizi");
                }
            }
        }
    }

    /// <summary>
    /// Request per la gestione delle associazioni con singolo codice - servizio
    /// </summary>
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ConfigurazioneAccertamentiServiziRequestBase", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(RichiestaAttivaAssociazioneAccertamentoServizio))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(RichiestaDisattivaAssociazioneAccertamentoServizio))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(RichiestaAttivaAccertamentoDiDefault))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(RichiestaAssociazioniAccertamentiServizio))]
    public class ConfigurazioneAccertamentiServiziRequestBase : ConfigurazioneAccertamentiAuthenticatedRequestBase
    {
        
        private string CodiceAccertamentoField;
        
        private string CodiceServizioField;

        /// <summary>
        /// Codice dell'accertamento
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string CodiceAccertamento
        {
            get
            {
                return this.CodiceAccertamentoField;
            }
            set
            {
                if ((object.ReferenceEquals(this.CodiceAccertamentoField, value) != true))
                {
                    this.CodiceAccertamentoField = value;
                    this.RaisePropertyChanged("CodiceAccertamento");
                }
            }
        }
        
        /// <summary>
        /// Codice del servizio
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string CodiceServizio
        {
            get
            {
                return this.CodiceServizioField;
            }
            set
            {
                if ((object.ReferenceEquals(this.CodiceServizioField, value) != true))
                {
                    this.CodiceServizioField = value;
                    this.RaisePropertyChanged("CodiceServizio");
                }
            }
        }
    }
    
    /// <summary>
    /// Request per l'abilitazione dell'accertamento
    /// </summary>
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RichiestaAbilitaAccertamento", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class RichiestaAbilitaAccertamento : ConfigurazioneAccertamentiAuthenticatedRequestBase
    {
        
        private string CodiceAccertamentoField;
        
        /// <summary>
        /// Codice dell'accertamento da abilitare
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string CodiceAccertamento
        {
            get
            {
                return this.CodiceAccertamentoField;
            }
            set
            {
                if ((object.ReferenceEquals(this.CodiceAccertamentoField, value) != true))
                {
                    this.CodiceAccertamentoField = value;
                    this.RaisePropertyChanged("CodiceAccertamento");
                }
            }
        }
    }
    
    /// <summary>
    /// Request di disabilitazione dell'accertamento
    /// </summary>
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RichiestaDisabilitaAccertamento", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class RichiestaDisabilitaAccertamento : ConfigurazioneAccertamentiAuthenticatedRequestBase
    {
        
        private string CodiceAccertamentoField;
        
        /// <summary>
        /// Codice dell'accertamento da disabilitare
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public string CodiceAccertamento
        {
            get
            {
                return this.CodiceAccertamentoField;
            }
            set
            {
                if ((object.ReferenceEquals(this.CodiceAccertamentoField, value) != true))
                {
                    this.CodiceAccertamentoField = value;
                    this.RaisePropertyChanged("CodiceAccertamento");
                }
            }
        }
    }
    
    /// <summary>
    /// Request per la ricerca di più configurazioni di accertamenti
    /// </summary>
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RichiestaRicercaConfigurazioniAccertamenti", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class RichiestaRicercaConfigurazioniAccertamenti : ConfigurazioneAccertamentiAuthenticatedRequestBase
    {
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CodiceServizioField;

        /// <summary>
        /// Codice del servizio in caso di ricerca con filtro sul servizio
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CodiceServizio
        {
            get
            {
                return this.CodiceServizioField;
            }
            set
            {
                if ((object.ReferenceEquals(this.CodiceServizioField, value) != true))
                {
                    this.CodiceServizioField = value;
                    this.RaisePropertyChanged("CodiceServizio");
                }
            }
        }
    }
}
