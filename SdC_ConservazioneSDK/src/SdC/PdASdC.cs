/*
 * Describes one stored archival package as a data contract. It records the owning setup and
 * company with their tax identifiers, a storage flag and hash, the source PdV id, the involved
 * subjects and the creator.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SdC_ConservazioneSDK.SdC
{
    /// <summary>
    /// Classe che rappresenta un pacchetto di archiviazione conservato
    /// </summary>
    [DataContract]
    public class PdASdC
    {

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string IdSetup { get; set; }

        [DataMember]
        public int IdAzienda { get; set; }

        [DataMember]
        public string RagioneSociale { get; set; }

        [DataMember]
        public string CodFiscale { get; set; }

        [DataMember]
        public string PartitaIVA { get; set; }

        [DataMember]
        public bool IsStorage { get; set; }

        [DataMember]
        public string TipoHash { get; set; }

        [DataMember]
        public string Hash { get; set; }

        /// <summary>
        /// Identificativo del pacchetto di versamento originale
        /// </summary>
        [DataMember]
        public string IdPdV { get; set; }

        /// <summary>
        /// Null until assigned.
        /// </summary>
        [DataMember]
        public List<SoggettoLavoroSdC> Soggetti { get; set; }


        [DataMember]
        public string IdUtenteCreazione { get; set; }

        [DataMember]
        public string UtenteCreazione { get; set; }

        /// <summary>
        /// Lacks DataMember, so DataContractSerializer skips it and DataMarcatura; after a round
        /// trip both hold DateTime.MinValue.
        /// </summary>
        public DateTime DataCreazione { get; set; }

        public DateTime DataMarcatura { get; set; }
    }
}
