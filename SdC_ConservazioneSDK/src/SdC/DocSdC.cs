/*
 * Carries one document's data across a data-contract boundary. It holds the ids that link it to
 * other records, the file location and size, its storage state, two hash pairs and a free-form
 * index map. It has no behaviour, and every property is a DataMember, so DataContractSerializer
 * writes and reads all of them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SdC_ConservazioneSDK.SdC
{
    /// <summary>
    /// Classe che rappresenta un documento
    /// </summary>
    [DataContract]
    public class DocSdC
    {

        [DataMember]
        public string Id { get; set; }
        #region PdC collegati
        /// <summary>
        /// IdPdV, IdRdV and IdPdA are plain strings holding ids of linked records; nothing in this
        /// type checks that they match existing ones.
        /// </summary>
        [DataMember]
        public string IdPdV { get; set; }
        [DataMember]
        public string IdRdV { get; set; }
        [DataMember]
        public string IdPdA { get; set; }
        #endregion

        [DataMember]
        public string IdDocOriginale { get; set; }

        [DataMember]
        public string IdSetup { get; set; }

        [DataMember]
        public int IdAzienda { get; set; }

        [DataMember]
        public long IdTipologia { get; set; }

        /// <summary>
        /// Nullable, so an unset year serializes as null rather than 0.
        /// </summary>
        [DataMember]
        public int? AnnoRiferimentoDoc { get; set; }

        [DataMember]
        public string PathFile { get; set; }

        [DataMember]
        public long FileLength { get; set; }

        /// <summary>
        /// Nullable page count, so null (unknown) and 0 stay distinct.
        /// </summary>
        [DataMember]
        public long? NumPagine { get; set; }

        [DataMember]
        public bool IsStorage { get; set; }

        [DataMember]
        public DateTime? DataSaveFile { get; set; }

        [DataMember]
        public DateTime? DataStorage { get; set; }

        [DataMember]
        public string TipoHash { get; set; }

        [DataMember]
        public string Hash { get; set; }

        /// <summary>
        /// A second type/value hash pair, independent of TipoHash and Hash; nothing keeps the two
        /// pairs in step.
        /// </summary>
        [DataMember]
        public string TipoHashPre { get; set; }

        [DataMember]
        public string HashPre { get; set; }

        #region Indici
        /// <summary>
        /// Null until assigned. Values are typed object, so each one travels with its runtime type,
        /// and a type the serializer does not know makes serialization fail.
        /// </summary>
        [DataMember]
        public Dictionary<string, object> Indici {get;set;}
        #endregion
    }
}
