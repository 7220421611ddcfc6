/*
 * Describes one deposit package as a data contract. It records the owning setup and company with
 * tax identifiers, a single typology and reference year, the document count and status, and two
 * independent storage/hash sets. It also holds links to the related RdV and PdA, plus creation and
 * cancellation audit data. It has no logic, and all members serialize.
 */
using System;
using System.Runtime.Serialization;

namespace SdC_ConservazioneSDK.SdC
{
    /// <summary>
    /// Classe che rappresenta un pachhetto di versamento
    /// </summary>
    [DataContract]
    public class PdVSdC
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
        public long IdTipologia { get; set; }

        [DataMember]
        public string Tipologia { get; set; }

        /// <summary>
        /// Plain int, so an unset count reads as 0.
        /// </summary>
        [DataMember]
        public int NumeroDoc { get; set; }

        [DataMember]
        public string StatoOperazione { get; set; }

        /// <summary>
        /// Nullable, so an unset year is null rather than 0.
        /// </summary>
        [DataMember]
        public int? AnnoRiferimentoDoc { get; set; }

        [DataMember]
        public bool IsStorage { get; set; }

        [DataMember]
        public string TipoHash { get; set; }

        [DataMember]
        public string Hash { get; set; }

        /// <summary>
        /// IsStoragePrePdV, TipoHashPrePdV and HashPrePdV form a second storage/hash set, separate
        /// from IsStorage, TipoHash and Hash.
        /// </summary>
        [DataMember]
        public bool IsStoragePrePdV { get; set; }

        [DataMember]
        public string TipoHashPrePdV { get; set; }

        [DataMember]
        public string HashPrePdV { get; set; }

        [DataMember]
        public string IdRdV { get; set; }

        [DataMember]
        public string IdPdA { get; set; }

        #region Proprietà per la cancellazione
        /// <summary>
        /// A plain flag; nothing in this type ties it to DataAnnullato or the cancelling user
        /// fields being set.
        /// </summary>
        [DataMember]
        public bool Annullato { get; set; }


        [DataMember]
        public string IdUtenteCreazione { get; set; }

        [DataMember]
        public string UtenteCreazione { get; set; }

        [DataMember]
        public DateTime DataCreazione { get; set; }

        [DataMember]
        public string IdUtenteAnnulla { get; set; }

        [DataMember]
        public string UtenteAnnulla { get; set; }

        /// <summary>
        /// Nullable, unlike DataCreazione, so an uncancelled package can carry null here.
        /// </summary>
        [DataMember]
        public DateTime? DataAnnullato { get; set; }
        #endregion
    }
}
