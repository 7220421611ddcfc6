using System.Runtime.Serialization;

namespace SdC_ConservazioneSDK.SdC
{
    /// <summary>
    /// A user of the preservation system, as the repository service exchanges it.
    /// </summary>
    [DataContract]
    public class UtenteSdC
    {
    }
}
