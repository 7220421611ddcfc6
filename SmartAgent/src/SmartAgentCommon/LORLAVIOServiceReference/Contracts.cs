#pragma warning disable 1591
namespace SmartAgentCommon.LORLAVIOServiceReference
{
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RichiestaEstraiDettaglioPosizionePerIuv", Namespace="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria")]
    public class RichiestaEstraiDettaglioPosizionePerIuv : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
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
        
        private string IdentificativoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Identificativo
        {
            get
            {
                return this.IdentificativoField;
            }
            set
            {
                if ((object.ReferenceEquals(this.IdentificativoField, value) != true))
                {
                    this.IdentificativoField = value;
                    this.RaisePropertyChanged("Identificativo");
                }
            }
        }
    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RispostaEstraiDettaglioPosizionePerIuv", Namespace="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria")]
    public class RispostaEstraiDettaglioPosizionePerIuv : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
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
        
        private Posizione PosizioneField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Posizione Posizione
        {
            get
            {
                return this.PosizioneField;
            }
            set
            {
                if ((object.ReferenceEquals(this.PosizioneField, value) != true))
                {
                    this.PosizioneField = value;
                    this.RaisePropertyChanged("Posizione");
                }
            }
        }
    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Posizione", Namespace="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria")]
    public class Posizione : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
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
        
        private Accertamento[] AccertamentiField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Accertamento[] Accertamenti
        {
            get
            {
                return this.AccertamentiField;
            }
            set
            {
                if ((object.ReferenceEquals(this.AccertamentiField, value) != true))
                {
                    this.AccertamentiField = value;
                    this.RaisePropertyChanged("Accertamenti");
                }
            }
        }
        
        private string CausaleField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Causale
        {
            get
            {
                return this.CausaleField;
            }
            set
            {
                if ((object.ReferenceEquals(this.CausaleField, value) != true))
                {
                    this.CausaleField = value;
                    this.RaisePropertyChanged("Causale");
                }
            }
        }
        
        private Debitore DebitoreField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Debitore Debitore
        {
            get
            {
                return this.DebitoreField;
            }
            set
            {
                if ((object.ReferenceEquals(this.DebitoreField, value) != true))
                {
                    this.DebitoreField = value;
                    this.RaisePropertyChanged("Debitore");
                }
            }
        }
        
        private string IdentificativoPosizioneField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IdentificativoPosizione
        {
            get
            {
                return this.IdentificativoPosizioneField;
            }
            set
            {
                if ((object.ReferenceEquals(this.IdentificativoPosizioneField, value) != true))
                {
                    this.IdentificativoPosizioneField = value;
                    this.RaisePropertyChanged("IdentificativoPosizione");
                }
            }
        }
        
        private long ImportoInCentesimiField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long ImportoInCentesimi
        {
            get
            {
                return this.ImportoInCentesimiField;
            }
            set
            {
                if ((this.ImportoInCentesimiField.Equals(value) != true))
                {
                    this.ImportoInCentesimiField = value;
                    this.RaisePropertyChanged("ImportoInCentesimi");
                }
            }
        }
    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Debitore", Namespace="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria")]
    public class Debitore : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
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
        
        private string CodiceFiscalePartitaIvaField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CodiceFiscalePartitaIva
        {
            get
            {
                return this.CodiceFiscalePartitaIvaField;
            }
            set
            {
                if ((object.ReferenceEquals(this.CodiceFiscalePartitaIvaField, value) != true))
                {
                    this.CodiceFiscalePartitaIvaField = value;
                    this.RaisePropertyChanged("CodiceFiscalePartitaIva");
                }
            }
        }
        
        private string IndirizzoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Indirizzo
        {
            get
            {
                return this.IndirizzoField;
            }
            set
            {
                if ((object.ReferenceEquals(this.IndirizzoField, value) != true))
                {
                    this.IndirizzoField = value;
                    this.RaisePropertyChanged("Indirizzo");
                }
            }
        }
        
        private string NominativoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Nominativo
        {
            get
            {
                return this.NominativoField;
            }
            set
            {
                if ((object.ReferenceEquals(this.NominativoField, value) != true))
                {
                    this.NominativoField = value;
                    this.RaisePropertyChanged("Nominativo");
                }
            }
        }
        
        private TipoPagatore TipoPagatoreField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public TipoPagatore TipoPagatore
        {
            get
            {
                return this.TipoPagatoreField;
            }
            set
            {
                if ((this.TipoPagatoreField.Equals(value) != true))
                {
                    this.TipoPagatoreField = value;
                    this.RaisePropertyChanged("TipoPagatore");
                }
            }
        }
    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="Accertamento", Namespace="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria")]
    public class Accertamento : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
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
        
        private long ImportoInCentesimiField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public long ImportoInCentesimi
        {
            get
            {
                return this.ImportoInCentesimiField;
            }
            set
            {
                if ((this.ImportoInCentesimiField.Equals(value) != true))
                {
                    this.ImportoInCentesimiField = value;
                    this.RaisePropertyChanged("ImportoInCentesimi");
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
    [System.Runtime.Serialization.DataContractAttribute(Name="RichiestaEstraiIUVPerFlussoRiversamento", Namespace="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria")]
    public class RichiestaEstraiIUVPerFlussoRiversamento : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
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
        
        private string IdentificativoFlussoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IdentificativoFlusso
        {
            get
            {
                return this.IdentificativoFlussoField;
            }
            set
            {
                if ((object.ReferenceEquals(this.IdentificativoFlussoField, value) != true))
                {
                    this.IdentificativoFlussoField = value;
                    this.RaisePropertyChanged("IdentificativoFlusso");
                }
            }
        }
    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RispostaEstraiIUVPerFlussoRiversamento", Namespace="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria")]
    public class RispostaEstraiIUVPerFlussoRiversamento : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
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
        
        private IUV[] ElencoIuvField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public IUV[] ElencoIuv
        {
            get
            {
                return this.ElencoIuvField;
            }
            set
            {
                if ((object.ReferenceEquals(this.ElencoIuvField, value) != true))
                {
                    this.ElencoIuvField = value;
                    this.RaisePropertyChanged("ElencoIuv");
                }
            }
        }
    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="IUV", Namespace="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria")]
    public class IUV : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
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
        
        private string IdentificativoField;
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Identificativo
        {
            get
            {
                return this.IdentificativoField;
            }
            set
            {
                if ((object.ReferenceEquals(this.IdentificativoField, value) != true))
                {
                    this.IdentificativoField = value;
                    this.RaisePropertyChanged("Identificativo");
                }
            }
        }
    }
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RichiestaEstraiAccertamentiPerIuv", Namespace="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria")]
    public class RichiestaEstraiAccertamentiPerIuv : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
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
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RispostaEstraiAccertamentiPerIuv", Namespace="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria")]
    public class RispostaEstraiAccertamentiPerIuv : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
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
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RichiestaEstraiAccertamentiPerFlussoRiversamento", Namespace="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria")]
    public class RichiestaEstraiAccertamentiPerFlussoRiversamento : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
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
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RispostaEstraiAccertamentiPerPerFlussoRiversamento", Namespace="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria")]
    public class RispostaEstraiAccertamentiPerPerFlussoRiversamento : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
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
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RichiestaEstraiPagamentiPerFlussoRiversamento", Namespace="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria")]
    public class RichiestaEstraiPagamentiPerFlussoRiversamento : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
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
    
    [System.Serializable]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RispostaEstraiPagamentiPerFlussoRiversamento", Namespace="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria")]
    public class RispostaEstraiPagamentiPerFlussoRiversamento : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="TipoPagatore", Namespace="http://e-fil.eu/PnP/PlugAndPayGestioneFinanziaria")]
    public enum TipoPagatore : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PersonaFisica = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PersonaGiuridica = 1,
    }
}
#pragma warning restore 1591
