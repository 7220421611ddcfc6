using System;
using System.Runtime.Serialization;

namespace SdC_ConservazioneSDK.SdC
{
    /// <summary>
    /// Classe utilizzata per la generazione del report dei PdV
    /// </summary>
    [DataContract]
    public class ReportPdVSdC
    {
        /// <summary>
        /// Identifies the setup. Together with IdAzienda, it scopes each report row.
        /// </summary>
        [DataMember]
        public string IdSetup { get; set; }

        [DataMember]
        public int IdAzienda { get; set; }

        [DataMember]
        public DateTime Data { get; set; }

        /// <summary>
        /// Numeric type id. Tipologia holds the matching description for display.
        /// </summary>
        [DataMember]
        public long IdTipologia { get; set; }

        /// <summary>
        /// Null when the row is not split by document reference year.
        /// </summary>
        [DataMember]
        public int? AnnoRiferimentoDoc { get; set; }

        [DataMember]
        public string Tipologia { get; set; }

        [DataMember]
        public long NumPdV { get; set; }

        [DataMember]
        public long NumDoc { get; set; }

        [DataMember]
        public long NumPagine { get; set; }

        /// <summary>
        /// Total size in kilobytes. Decimal keeps fractional KB from being truncated.
        /// </summary>
        [DataMember]
        public decimal DimensioneKB { get; set; }
    }

    /// <summary>
    /// Classe utilizzata per la generazione del report dei PdA
    /// </summary>
    [DataContract]
    public class ReportPdASdC : ReportPdVSdC
    {
        /// <summary>
        /// Adds the archival package count to the same grouping used by the PdV report.
        /// </summary>
        [DataMember]
        public long NumPdA { get; set; }
    }
}
