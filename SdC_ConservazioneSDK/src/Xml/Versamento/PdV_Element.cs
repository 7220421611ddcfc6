using System;
using System.Xml.Linq;

namespace SdC_ConservazioneSDK.Xml.Versamento
{
    /// <summary>
    /// An element of the submission package index, read from and written to its XML node for a version of the index.
    /// </summary>
    public abstract class PdV_Element
    {
        public abstract void Load(XElement node, Version version);

        public abstract XElement Save(Version version);
    }
}
