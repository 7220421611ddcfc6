#pragma warning disable 1591
namespace SmartAgentCommon.LORLAVIOConfigurazioneAccertamenti
{
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ConfigurazioneAccertamentiAuthenticatedRequestBase", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class ConfigurazioneAccertamentiAuthenticatedRequestBase : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        private string CodiceEnteField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CodiceEnte
        {
            get
            {
                return this.CodiceEnteField;
            }
            set
            {
                if ((object.ReferenceEquals(this.CodiceEnteField, value) != true))
                {
                    this.CodiceEnteField = value;
                    this.RaisePropertyChanged("CodiceEnte");
                }
            }
        }
        
        private string IdApplicazioneField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IdApplicazione
        {
            get
            {
                return this.IdApplicazioneField;
            }
            set
            {
                if ((object.ReferenceEquals(this.IdApplicazioneField, value) != true))
                {
                    this.IdApplicazioneField = value;
                    this.RaisePropertyChanged("IdApplicazione");
                }
            }
        }
    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RichiestaAttivaAssociazioneAccertamentoServizio", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class RichiestaAttivaAssociazioneAccertamentoServizio : ConfigurazioneAccertamentiServiziRequestBase
    {    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RichiestaDisattivaAssociazioneAccertamentoServizio", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class RichiestaDisattivaAssociazioneAccertamentoServizio : ConfigurazioneAccertamentiServiziRequestBase
    {    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RichiestaAttivaAccertamentoDiDefault", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class RichiestaAttivaAccertamentoDiDefault : ConfigurazioneAccertamentiServiziRequestBase
    {    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RichiestaAssociazioniAccertamentiServizio", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class RichiestaAssociazioniAccertamentiServizio : ConfigurazioneAccertamentiServiziRequestBase
    {    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RichiestaRicercaServiziDiIncassoPlugAndPay", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class RichiestaRicercaServiziDiIncassoPlugAndPay : ConfigurazioneAccertamentiAuthenticatedRequestBase
    {    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AccertamentiServiziPerCodice", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class AccertamentiServiziPerCodice : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        private bool AttivoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Attivo
        {
            get
            {
                return this.AttivoField;
            }
            set
            {
                if ((this.AttivoField.Equals(value) != true))
                {
                    this.AttivoField = value;
                    this.RaisePropertyChanged("Attivo");
                }
            }
        }
        
        private string CodiceAccertamentoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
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
        
        private string CodiceServizioField;
        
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
        
        private bool DefaultField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Default
        {
            get
            {
                return this.DefaultField;
            }
            set
            {
                if ((this.DefaultField.Equals(value) != true))
                {
                    this.DefaultField = value;
                    this.RaisePropertyChanged("Default");
                }
            }
        }
    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ConfigurazioneDiAccertamentoDaCreare", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class ConfigurazioneDiAccertamentoDaCreare : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        private bool AbilitatoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Abilitato
        {
            get
            {
                return this.AbilitatoField;
            }
            set
            {
                if ((this.AbilitatoField.Equals(value) != true))
                {
                    this.AbilitatoField = value;
                    this.RaisePropertyChanged("Abilitato");
                }
            }
        }
        
        private string CodiceField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Codice
        {
            get
            {
                return this.CodiceField;
            }
            set
            {
                if ((object.ReferenceEquals(this.CodiceField, value) != true))
                {
                    this.CodiceField = value;
                    this.RaisePropertyChanged("Codice");
                }
            }
        }
        
        private string DescrizioneField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Descrizione
        {
            get
            {
                return this.DescrizioneField;
            }
            set
            {
                if ((object.ReferenceEquals(this.DescrizioneField, value) != true))
                {
                    this.DescrizioneField = value;
                    this.RaisePropertyChanged("Descrizione");
                }
            }
        }
        
        private string PeriodoDiRiferimentoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PeriodoDiRiferimento
        {
            get
            {
                return this.PeriodoDiRiferimentoField;
            }
            set
            {
                if ((object.ReferenceEquals(this.PeriodoDiRiferimentoField, value) != true))
                {
                    this.PeriodoDiRiferimentoField = value;
                    this.RaisePropertyChanged("PeriodoDiRiferimento");
                }
            }
        }
    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ConfigurazioneDiAccertamento", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class ConfigurazioneDiAccertamento : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        private bool AbilitatoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Abilitato
        {
            get
            {
                return this.AbilitatoField;
            }
            set
            {
                if ((this.AbilitatoField.Equals(value) != true))
                {
                    this.AbilitatoField = value;
                    this.RaisePropertyChanged("Abilitato");
                }
            }
        }
        
        private string CodiceField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Codice
        {
            get
            {
                return this.CodiceField;
            }
            set
            {
                if ((object.ReferenceEquals(this.CodiceField, value) != true))
                {
                    this.CodiceField = value;
                    this.RaisePropertyChanged("Codice");
                }
            }
        }
        
        private string DescrizioneField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Descrizione
        {
            get
            {
                return this.DescrizioneField;
            }
            set
            {
                if ((object.ReferenceEquals(this.DescrizioneField, value) != true))
                {
                    this.DescrizioneField = value;
                    this.RaisePropertyChanged("Descrizione");
                }
            }
        }
        
        private string PeriodoDiRiferimentoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PeriodoDiRiferimento
        {
            get
            {
                return this.PeriodoDiRiferimentoField;
            }
            set
            {
                if ((object.ReferenceEquals(this.PeriodoDiRiferimentoField, value) != true))
                {
                    this.PeriodoDiRiferimentoField = value;
                    this.RaisePropertyChanged("PeriodoDiRiferimento");
                }
            }
        }
    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ConfigurazioniAccertamentiServizio", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class ConfigurazioniAccertamentiServizio : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        private bool AbilitatoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Abilitato
        {
            get
            {
                return this.AbilitatoField;
            }
            set
            {
                if ((this.AbilitatoField.Equals(value) != true))
                {
                    this.AbilitatoField = value;
                    this.RaisePropertyChanged("Abilitato");
                }
            }
        }
        
        private bool AttivoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Attivo
        {
            get
            {
                return this.AttivoField;
            }
            set
            {
                if ((this.AttivoField.Equals(value) != true))
                {
                    this.AttivoField = value;
                    this.RaisePropertyChanged("Attivo");
                }
            }
        }
        
        private string CodiceField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Codice
        {
            get
            {
                return this.CodiceField;
            }
            set
            {
                if ((object.ReferenceEquals(this.CodiceField, value) != true))
                {
                    this.CodiceField = value;
                    this.RaisePropertyChanged("Codice");
                }
            }
        }
        
        private bool DefaultField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Default
        {
            get
            {
                return this.DefaultField;
            }
            set
            {
                if ((this.DefaultField.Equals(value) != true))
                {
                    this.DefaultField = value;
                    this.RaisePropertyChanged("Default");
                }
            }
        }
        
        private string DescrizioneField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Descrizione
        {
            get
            {
                return this.DescrizioneField;
            }
            set
            {
                if ((object.ReferenceEquals(this.DescrizioneField, value) != true))
                {
                    this.DescrizioneField = value;
                    this.RaisePropertyChanged("Descrizione");
                }
            }
        }
        
        private string PeriodoDiRiferimentoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PeriodoDiRiferimento
        {
            get
            {
                return this.PeriodoDiRiferimentoField;
            }
            set
            {
                if ((object.ReferenceEquals(this.PeriodoDiRiferimentoField, value) != true))
                {
                    this.PeriodoDiRiferimentoField = value;
                    this.RaisePropertyChanged("PeriodoDiRiferimento");
                }
            }
        }
    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServizioDiIncassoPlugAndPay", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class ServizioDiIncassoPlugAndPay : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        private string CodiceEnteField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CodiceEnte
        {
            get
            {
                return this.CodiceEnteField;
            }
            set
            {
                if ((object.ReferenceEquals(this.CodiceEnteField, value) != true))
                {
                    this.CodiceEnteField = value;
                    this.RaisePropertyChanged("CodiceEnte");
                }
            }
        }
        
        private string CodiceServizioField;
        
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
        
        private string DescrizioneServizioField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DescrizioneServizio
        {
            get
            {
                return this.DescrizioneServizioField;
            }
            set
            {
                if ((object.ReferenceEquals(this.DescrizioneServizioField, value) != true))
                {
                    this.DescrizioneServizioField = value;
                    this.RaisePropertyChanged("DescrizioneServizio");
                }
            }
        }
    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="EsitoConfigurazioneDiAccertamento", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class EsitoConfigurazioneDiAccertamento : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        private string CodiceAccertamentoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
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
        
        private string DescrizioneErroreField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DescrizioneErrore
        {
            get
            {
                return this.DescrizioneErroreField;
            }
            set
            {
                if ((object.ReferenceEquals(this.DescrizioneErroreField, value) != true))
                {
                    this.DescrizioneErroreField = value;
                    this.RaisePropertyChanged("DescrizioneErrore");
                }
            }
        }
        
        private EsitoAccertamento EsitoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EsitoAccertamento Esito
        {
            get
            {
                return this.EsitoField;
            }
            set
            {
                if ((this.EsitoField.Equals(value) != true))
                {
                    this.EsitoField = value;
                    this.RaisePropertyChanged("Esito");
                }
            }
        }
    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RispostaAbilitaAccertamento", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class RispostaAbilitaAccertamento : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        private EsitoAccertamento esitoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EsitoAccertamento esito
        {
            get
            {
                return this.esitoField;
            }
            set
            {
                if ((this.esitoField.Equals(value) != true))
                {
                    this.esitoField = value;
                    this.RaisePropertyChanged("esito");
                }
            }
        }
    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RispostaDisabilitaAccertamento", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class RispostaDisabilitaAccertamento : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        private EsitoAccertamento esitoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EsitoAccertamento esito
        {
            get
            {
                return this.esitoField;
            }
            set
            {
                if ((this.esitoField.Equals(value) != true))
                {
                    this.esitoField = value;
                    this.RaisePropertyChanged("esito");
                }
            }
        }
    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RispostaAttivaAccertamentoDiDefault", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class RispostaAttivaAccertamentoDiDefault : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        private EsitoAccertamento esitoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EsitoAccertamento esito
        {
            get
            {
                return this.esitoField;
            }
            set
            {
                if ((this.esitoField.Equals(value) != true))
                {
                    this.esitoField = value;
                    this.RaisePropertyChanged("esito");
                }
            }
        }
    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RispostaAttivaAssociazioneAccertamentoServizio", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class RispostaAttivaAssociazioneAccertamentoServizio : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        private EsitoAccertamento esitoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EsitoAccertamento esito
        {
            get
            {
                return this.esitoField;
            }
            set
            {
                if ((this.esitoField.Equals(value) != true))
                {
                    this.esitoField = value;
                    this.RaisePropertyChanged("esito");
                }
            }
        }
    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RispostaDisattivaAssociazioneAccertamentoServizio", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class RispostaDisattivaAssociazioneAccertamentoServizio : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        private EsitoAccertamento esitoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EsitoAccertamento esito
        {
            get
            {
                return this.esitoField;
            }
            set
            {
                if ((this.esitoField.Equals(value) != true))
                {
                    this.esitoField = value;
                    this.RaisePropertyChanged("esito");
                }
            }
        }
    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RispostaAssociaAccertamentoServizio", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class RispostaAssociaAccertamentoServizio : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        private EsitoAccertamento esitoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EsitoAccertamento esito
        {
            get
            {
                return this.esitoField;
            }
            set
            {
                if ((this.esitoField.Equals(value) != true))
                {
                    this.esitoField = value;
                    this.RaisePropertyChanged("esito");
                }
            }
        }
    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RispostaRicercaConfigurazioniAccertamenti", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class RispostaRicercaConfigurazioniAccertamenti : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        private ConfigurazioniAccertamentiServizio[] ConfigurazioniDiAccertamentiField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ConfigurazioniAccertamentiServizio[] ConfigurazioniDiAccertamenti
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
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RispostaCreaConfigurazioniAccertamenti", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class RispostaCreaConfigurazioniAccertamenti : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        private EsitoConfigurazioneDiAccertamento[] EsitiCreazioneConfigurazioniDiAccertamentiField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EsitoConfigurazioneDiAccertamento[] EsitiCreazioneConfigurazioniDiAccertamenti
        {
            get
            {
                return this.EsitiCreazioneConfigurazioniDiAccertamentiField;
            }
            set
            {
                if ((object.ReferenceEquals(this.EsitiCreazioneConfigurazioniDiAccertamentiField, value) != true))
                {
                    this.EsitiCreazioneConfigurazioniDiAccertamentiField = value;
                    this.RaisePropertyChanged("EsitiCreazioneConfigurazioniDiAccertamenti");
                }
            }
        }
    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RispostaModificaConfigurazioniAccertamenti", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class RispostaModificaConfigurazioniAccertamenti : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        private EsitoConfigurazioneDiAccertamento[] EsitiModificaConfigurazioniDiAccertamentiField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public EsitoConfigurazioneDiAccertamento[] EsitiModificaConfigurazioniDiAccertamenti
        {
            get
            {
                return this.EsitiModificaConfigurazioniDiAccertamentiField;
            }
            set
            {
                if ((object.ReferenceEquals(this.EsitiModificaConfigurazioniDiAccertamentiField, value) != true))
                {
                    this.EsitiModificaConfigurazioniDiAccertamentiField = value;
                    this.RaisePropertyChanged("EsitiModificaConfigurazioniDiAccertamenti");
                }
            }
        }
    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RispostaRicercaServiziDiIncassoPlugAndPay", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class RispostaRicercaServiziDiIncassoPlugAndPay : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        private ServizioDiIncassoPlugAndPay[] ServiziDiIncassoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ServizioDiIncassoPlugAndPay[] ServiziDiIncasso
        {
            get
            {
                return this.ServiziDiIncassoField;
            }
            set
            {
                if ((object.ReferenceEquals(this.ServiziDiIncassoField, value) != true))
                {
                    this.ServiziDiIncassoField = value;
                    this.RaisePropertyChanged("ServiziDiIncasso");
                }
            }
        }
    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RispostaAssociazioniAccertamentiServizio", Namespace="http://e-fil.eu/PnP/PlugAndPayConfigurazioneAccertamenti")]
    public class RispostaAssociazioniAccertamentiServizio : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
    {        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData
        {
            get
            {
                return this.extensionDataField;
            }
            set
            {
                this.extensionDataField = value;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
#pragma warning restore 1591
