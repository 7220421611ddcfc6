/*
 * Records one archive log entry as a data contract. It stores who acted and from which client
 * address, the operation and level, the message and notes, and the ids of linked packages and
 * documents. It holds no logic.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SdC_ConservazioneSDK.SdC
{
    /// <summary>
    /// Classe che rappresenta una voce del log dell'archivio
    /// </summary>
    [DataContract]
    public class LogSdC
    {
        

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string IdSetup { get; set; }

        /// <summary>
        /// Nullable, unlike IdAzienda in the other types here, so an entry need not belong to a
        /// company.
        /// </summary>
        [DataMember]
        public int? IdAzienda { get; set; }

        [DataMember]
        public string IdUtente { get; set; }

        [DataMember]
        public string Utente { get; set; }

        [DataMember]
        public string Operazione { get; set; }

        [DataMember]
        public string LevelLog { get; set; }

        [DataMember]
        public string Messaggio { get; set; }

        /// <summary>
        /// Non-nullable; an unset value is DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime DataLog { get; set; }

        [DataMember]
        public string IpAddressClient { get; set; }

        [DataMember]
        public string Note { get; set; }

        #region PdC collegato
        /// <summary>
        /// Despite its name, this is a list of document-typology pairs, so one entry can reference
        /// many documents. It is null until assigned.
        /// </summary>
        [DataMember]
        public List<DocTipologiaSdC> IdDocOriginale { get; set; }
        [DataMember]
        public string IdPdV { get; set; }
        [DataMember]
        public string IdPdA { get; set; }
        #region Proprietà aggiunta 26/08/2015
        [DataMember]
        public string IdPdD { get; set; }
        #endregion
        #region Proprietà aggiunta 15/07/2016
        [DataMember]
        public string IdRdV { get; set; }
        #endregion
        #endregion
    }
}
