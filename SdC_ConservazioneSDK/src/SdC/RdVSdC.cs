/*
 * Describes one deposit report as a data contract. It records the owning setup and company with
 * tax identifiers, the typologies covered, a hash and storage flag, and the related PdV and a PdV
 * count. It also holds an XSLT URL, the user and the signing subject.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SdC_ConservazioneSDK.SdC
{
    /// <summary>
    /// Classe che rappresenta un rapporto di versamento
    /// </summary>
    [DataContract]
    public class RdVSdC
    {

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string IdSetup { get; set; }

        [DataMember]
        public int IdAzienda { get; set; }

        /// <summary>
        /// A list, unlike the single IdTipologia on PdVSdC; null until assigned.
        /// </summary>
        [DataMember]
        public List<long> IdTipologia { get; set; }

        [DataMember]
        public string RagioneSociale { get; set; }

        [DataMember]
        public string CodFiscale { get; set; }

        [DataMember]
        public string PartitaIVA { get; set; }

        [DataMember]
        public string TipoHash { get; set; }

        [DataMember]
        public string Hash { get; set; }

        /// <summary>
        /// A single PdV id stored beside the NumPdV count; this type does not check that the two
        /// agree.
        /// </summary>
        [DataMember]
        public string IdPdV { get; set; }

        [DataMember]
        public bool IsStorage { get; set; }

        [DataMember]
        public long NumPdV { get; set; }

        /// <summary>
        /// Kept as a plain string and not parsed or validated here.
        /// </summary>
        [DataMember]
        public string UrlXSLT { get; set; }

        [DataMember]
        public string IdUtente { get; set; }

        [DataMember]
        public string Utente { get; set; }

        /// <summary>
        /// Id del soggetto che ha firmato
        /// </summary>
        [DataMember]
        public string IdSoggettoFirma { get; set; }

        /// <summary>
        /// Soggetto che ha firmato
        /// </summary>
        [DataMember]
        public string SoggettoFirma { get; set; }

        [DataMember]
        public DateTime DataCreazione { get; set; }
    }
}
