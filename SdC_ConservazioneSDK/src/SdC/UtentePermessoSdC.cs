/*
 * Identifies a setup and company pair as a data contract and formats it as text.
 */
using System;
using System.Runtime.Serialization;

namespace SdC_ConservazioneSDK.SdC
{
    /// <summary>
    /// Classe che rappresenta un insieme di permessi su un setup-soggetto
    /// </summary>
    [DataContract]
    public class UtentePermessoSdC
    {
        #region Costruttori
        /// <summary>
        /// The only constructor needs both values. A DataContractSerializer creates instances
        /// without running any constructor.
        /// </summary>
        public UtentePermessoSdC(string idSetup, int idAzienda)
        {
            IdSetup = idSetup;
            IdAzienda = idAzienda;
        }
        #endregion

        #region Properties
        [DataMember]
        public string IdSetup { get; set; }

        [DataMember]
        public int IdAzienda { get; set; }
        #endregion

        public override string ToString()
        {
            // Example: ("A", 5) gives "(Id setup: A. Id azienda: 5)"; a null IdSetup prints as
            // empty.
            return String.Format("(Id setup: {0}. Id azienda: {1})", IdSetup, IdAzienda);
        }
    }
}
