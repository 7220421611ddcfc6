using System;
using System.Runtime.Serialization;

namespace SdC_ConservazioneSDK.SdC
{
    /// <summary>
    /// Classe che rappresenta la voce che nel pdv riguarda la verifica di un controllo
    /// </summary>
    [DataContract]
    public class PdVCheckSdC
    {

        /// <summary>
        /// Name of the check performed on the package.
        /// </summary>
        [DataMember]
        public string Check { get; set; }

        /// <summary>
        /// Outcome of the check, as text. Data records when it ran.
        /// </summary>
        [DataMember]
        public string Esito { get; set; }

        [DataMember]
        public DateTime Data { get; set; }
    }
}
