/*
 * Describes one distribution package as a data contract. It records the owning setup and company,
 * a hash and storage flag, and the contained documents as document-typology pairs. It also records
 * the source PdV id, the creator and the signing subject.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SdC_ConservazioneSDK.SdC
{
    /// <summary>
    /// Classe che rappresenta un pacchetto di distribuzione
    /// </summary>
    [DataContract]
    public class PdDSdC
    {

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string IdSetup { get; set; }

        [DataMember]
        public int IdAzienda { get; set; }

        [DataMember]
        public string TipoHash { get; set; }

        [DataMember]
        public string Hash { get; set; }

        [DataMember]
        public bool IsStorage { get; set; }

        /// <summary>
        /// Each item pairs an original document id with its typology. The list is null until
        /// assigned.
        /// </summary>
        [DataMember]
        public List<DocTipologiaSdC> IdDocOriginale { get; set; }

        /// <summary>
        /// Identificativo del pacchetto di versamento originale
        /// </summary>
        [DataMember]
        public string IdPdV { get; set; }


        [DataMember]
        public string IdUtenteCreazione { get; set; }

        [DataMember]
        public string UtenteCreazione { get; set; }

        /// <summary>
        /// The signer's id and name are separate strings; nothing here keeps them consistent.
        /// </summary>
        [DataMember]
        public string IdSoggettoFirma { get; set; }

        [DataMember]
        public string SoggettoRdC { get; set; }

        [DataMember]
        public DateTime DataCreazione { get; set; }

    }
}
