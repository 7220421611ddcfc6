#pragma warning disable 1591

namespace SmartAgentCommon.ZaldenoReference {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public enum enFiltroFasc {
        
        /// <remarks/>
        NonDefinito,
        
        /// <remarks/>
        SoloFascicolati,
        
        /// <remarks/>
        SoloNonFascicolati,
    }
}

#pragma warning restore 1591
