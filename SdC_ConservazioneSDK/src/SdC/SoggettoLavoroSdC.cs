using System.Runtime.Serialization;

namespace SdC_ConservazioneSDK.SdC
{
    /// <summary>
    /// Classe che rappresenta un soggetto inserito in una definizione di lavoro di conservazione
    /// </summary>
    [DataContract]
    public class SoggettoLavoroSdC
    {

        /// <summary>
        /// Refers to a subject by id. The name and tax fields are copies for display.
        /// </summary>
        [DataMember]
        public string IdSoggetto { get; set; }

        /// <summary>
        /// Duty held by the subject within the job.
        /// </summary>
        [DataMember]
        public string Mansione { get; set; }

        /// <summary>
        /// Whether this subject's signature is required.
        /// </summary>
        [DataMember]
        public bool FirmaRichiesta { get; set; }

        [DataMember]
        public string Nome { get; set; }

        [DataMember]
        public string Cognome { get; set; }

        [DataMember]
        public string CodiceFiscale { get; set; }

        [DataMember]
        public string PartitaIVA { get; set; }

        /// <summary>
        /// Campo opzionale di testo per come il soggetto viene definito dalla norma
        /// </summary>
        [DataMember]
        public string Ruolo { get; set; }
    }
}
