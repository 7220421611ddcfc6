/*
 * Keeps user options as typed properties and converts them to and from a string-keyed dictionary.
 * The public constants serve as the keys on both sides. Load applies a dictionary over the current
 * values, Save writes every option back, and GetDescription renders a one-line text. The signature
 * type passes through UtilClient in both directions, so a Save then Load round trip holds only as
 * far as those two conversions agree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

namespace SdC_ConservazioneSDK.SdC
{
    /// <summary>
    /// Classe con elenco di opzioni personalizzabili durante l'uso di SdC
    /// </summary>
    [DataContract]
    public class OpzioniSdC
    {
        /// <summary>
        /// Costante identificativa di un'opzione
        /// </summary>
        public const string Opzione_PdV_VerificaFirmaFiles = "PdV_VerificaFirmaFiles";
        /// <summary>
        /// Each constant is both the dictionary key used by Load and Save and the label in
        /// GetDescription; renaming one changes stored and displayed keys alike.
        /// </summary>
        public const string Opzione_Firma_OggettiProduttore = "Firma_OggettiProduttore";
        public const string Opzione_Firma_IdSoggettoFirmatario = "Firma_IdSoggettoFirmatario";
        public const string Opzione_Firma_TipoFirma = "Firma_TipoFirma";

        #region Costruttori
        public OpzioniSdC()
        {
            // File signature checking starts on. The other flag starts false, and the id and
            // signature type start null.
            PdV_VerificaFirmaFiles = true;
        }
        #endregion

        #region Properties
        [DataMember]
        public bool PdV_VerificaFirmaFiles { get; set; }

        [DataMember]
        public bool Firma_OggettiProduttore { get; set; }

        /// <summary>
        /// Nel caso di firma automatica il soggetto che firma
        /// </summary>
        [DataMember]
        public string Firma_IdSoggettoFirmatario { get; set; }
        
        [DataMember]
        public CostantiSdC.TipoFirmaFile? Firma_TipoFirma { get; set; }
        #endregion

        /// <summary>
        /// Caricamento delle opzioni da un dizionario
        /// </summary>
        /// <param name="properties"></param>
        public void Load(Dictionary<string,object> properties)
        {
            // A null dictionary throws ConservazioneException. An empty one leaves every option
            // unchanged except Firma_TipoFirma, which Load always resets.
            if (properties == null)
                throw new ConservazioneException("Nessuna proprietà specificata");
            // Missing keys keep the current value, so Load merges onto defaults. Convert.ToBoolean
            // takes bools, numbers and "True"/"False" text. Other text throws FormatException, and
            // a null value gives false.
            if (properties.ContainsKey(Opzione_PdV_VerificaFirmaFiles))
                PdV_VerificaFirmaFiles = Convert.ToBoolean(properties[Opzione_PdV_VerificaFirmaFiles]);
            if (properties.ContainsKey(Opzione_Firma_OggettiProduttore))
                Firma_OggettiProduttore = Convert.ToBoolean(properties[Opzione_Firma_OggettiProduttore]);
            // Convert.ToString turns a null value into an empty string, not null.
            if (properties.ContainsKey(Opzione_Firma_IdSoggettoFirmatario))
                Firma_IdSoggettoFirmatario = Convert.ToString(properties[Opzione_Firma_IdSoggettoFirmatario]);
            // Reset before the check, unlike the other options, so a missing, null or empty value
            // clears the signature type instead of keeping the previous one.
            Firma_TipoFirma = null;
            // Example: a value of "" leaves Firma_TipoFirma null, while any non-empty text goes to
            // UtilClient.StringToTipoFirmaFile.
            if (properties.ContainsKey(Opzione_Firma_TipoFirma) && !String.IsNullOrEmpty(Convert.ToString(properties[Opzione_Firma_TipoFirma])))
                Firma_TipoFirma = UtilClient.StringToTipoFirmaFile(Convert.ToString(properties[Opzione_Firma_TipoFirma]));
        }

        /// <summary>
        /// Salvataggio delle opzioni in un dizionario di proprietà
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, object> Save()
        {
            // Always writes all four keys, even for a null id or an unset type, so a later Load
            // overwrites every option. A null Firma_IdSoggettoFirmatario comes back from Load as
            // an empty string.
            return new Dictionary<string, object>()
            {
                {Opzione_PdV_VerificaFirmaFiles, PdV_VerificaFirmaFiles},
                { Opzione_Firma_OggettiProduttore, Firma_OggettiProduttore},
                {Opzione_Firma_IdSoggettoFirmatario, Firma_IdSoggettoFirmatario},
                {Opzione_Firma_TipoFirma, UtilClient.TipoFirmaFileToString(Firma_TipoFirma)}
            };
        }

        /// <summary>
        /// Restituisce la rappresentazione come stringa delle opzioni
        /// </summary>
        /// <returns></returns>
        public string GetDescription()
        {
            // Example: defaults produce "PdV_VerificaFirmaFiles: True. Firma_OggettiProduttore:
            // False."; the id and signature type are appended only when they are non-empty or set.
            StringBuilder strDescr = new StringBuilder();
            strDescr.Append(String.Format("{0}: {1}.", Opzione_PdV_VerificaFirmaFiles, PdV_VerificaFirmaFiles.ToString()));
            strDescr.Append(String.Format(" {0}: {1}.", Opzione_Firma_OggettiProduttore, Firma_OggettiProduttore.ToString()));
            if (!String.IsNullOrEmpty(Firma_IdSoggettoFirmatario))
                strDescr.Append(String.Format(" {0}: {1}.", Opzione_Firma_IdSoggettoFirmatario, Firma_IdSoggettoFirmatario));
            if (Firma_TipoFirma.HasValue)
                strDescr.Append(String.Format(" {0}: {1}.", Opzione_Firma_TipoFirma, UtilClient.TipoFirmaFileToString(Firma_TipoFirma)));
            return strDescr.ToString();
        }
    }
}
