/*
 * Describes one storage area as a data contract. It holds the area's type and description, a
 * string-to-string configuration map, and creation and modification audit data.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace SdC_ConservazioneSDK.SdC
{
    /// <summary>
    /// Classe che rappresenta un'area di storage
    /// </summary>
    [DataContract]
    public class StorageSdC
    {

        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Tipo { get; set; }

        [DataMember]
        public string Descrizione { get; set; }
        #region Configurazione
        /// <summary>
        /// All settings are strings. The map is null until assigned, and its keys are not checked
        /// here.
        /// </summary>
        [DataMember]
        public Dictionary<string, string> Config { get; set; }
        #endregion

        [DataMember]
        public string IdUtenteCreazione { get; set; }

        [DataMember]
        public string UtenteCreazione { get; set; }

        /// <summary>
        /// Non-nullable dates, so an unset creation or modification date is DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime DataCreazione { get; set; }

        [DataMember]
        public string IdUtenteModifica { get; set; }

        [DataMember]
        public string UtenteModifica { get; set; }

        [DataMember]
        public DateTime DataModifica { get; set; }
    }
}
