/*
 * Holds one conservation job definition as a data contract. It covers the owning setup and
 * company, the typology ids and subjects the job applies to, and a filter expression. It also
 * keeps state fields for archival package generation plus creation and modification audit data. It
 * has no logic; all members serialize, and both lists stay null until assigned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SdC_ConservazioneSDK.SdC
{
    /// <summary>
    /// Classe che rappresenta una definizione di lavoro di conservazione
    /// </summary>
    [DataContract]
    public class LavoroSdC
    {

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string IdSetup { get; set; }

        [DataMember]
        public int IdAzienda { get; set; }

        [DataMember]
        public string RagioneSociale { get; set; }

        /// <summary>
        /// Null until assigned, so readers must check before enumerating.
        /// </summary>
        [DataMember]
        public List<long> IdTipologie { get; set; }

        [DataMember]
        public string Descrizione { get; set; }

        /// <summary>
        /// Kept as an opaque string; its syntax is not checked here.
        /// </summary>
        [DataMember]
        public string FilterQuery { get; set; }

        [DataMember]
        public bool ImprontaPre { get; set; }

        [DataMember]
        public List<SoggettoLavoroSdC> Soggetti { get; set; }

        #region Proprietà per la generazione del pacchetto di archiviazione
        /// <summary>
        /// The interval and status are free-form strings; this type enforces no format on them.
        /// </summary>
        [DataMember]
        public string PdAIntervalloGeneraz { get; set; }
        [DataMember]
        public string PdAStatoOperazione { get; set; }
        /// <summary>
        /// Start and end are nullable, so an unset time is null rather than DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime? PdADataInizioGeneraz { get; set; }
        [DataMember]
        public DateTime? PdADataFineGeneraz { get; set; }
        [DataMember]
        public string PdAErroreGeneraz { get; set; }
        /// <summary>
        /// Plain int, so an unset limit reads as 0.
        /// </summary>
        [DataMember]
        public int PdANumMaxPacchetti { get; set; }
        #endregion

        #region Nuove Proprietà
        [DataMember]
        public string UtenteCreazione { get; set; }

        [DataMember]
        public string IdUtenteCreazione { get; set; }

        /// <summary>
        /// Non-nullable: an object that never sets it, or the modification date, carries
        /// DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime DataCreazione { get; set; }

        [DataMember]
        public string UtenteModifica { get; set; }

        [DataMember]
        public string IdUtenteModifica { get; set; }

        [DataMember]
        public DateTime DataModifica { get; set; }
        #endregion
    }
}
