/*
 * Pairs an original document id with an optional typology id as a serializable data contract.
 */
using System.Runtime.Serialization;

namespace SdC_ConservazioneSDK.SdC
{
    /// <summary>
    /// Classe per l'accoppiamento documento-tipologia
    /// </summary>
    [DataContract]
    public class DocTipologiaSdC
    {
        #region Constructors
        /// <summary>
        /// Leaves both properties null.
        /// </summary>
        public DocTipologiaSdC() { }
        /// <summary>
        /// idTip may be null, matching the nullable IdTipologia; neither argument is validated.
        /// </summary>
        public DocTipologiaSdC(long? idTip, string idDocOrig)
        {
            IdTipologia = idTip;
            IdDocOriginale = idDocOrig;
        }
        #endregion

        #region Properties
        [DataMember]
        public long? IdTipologia { get; set; }

        [DataMember]
        public string IdDocOriginale { get; set; }
        #endregion
    }
}
