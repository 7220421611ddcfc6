using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Schema;
using System.IO;
using System.Xml;
using log4net;
using SdC_ConservazioneSDK.Xml.Versamento;

namespace SdC_ConservazioneSDK.Xml
{
    /// <summary>
    /// Classe che implementa la definizione del Pacchetto di Versamento.
    /// E' possibile caricarla e salvarla da e su XML.
    /// IL documento XML deve essere coerente allo schema definito in 'PdV.xsd'.
    /// </summary>
    public class IndicePacchettoVersamento
    {
        /// <summary>
        /// Both lists are null until Load with an XDocument runs, and they are recreated on each
        /// load.
        /// </summary>
        List<String> warningsLoad;
        List<String> errorsLoad;

        // Descrizione del Pacchetto di versamento.
        public SdC_ConservazioneSDK.Xml.Versamento.SelfDescriptionPdV SelfDescription { get; set; }

        //Descrizione del VdA
        public SdC_ConservazioneSDK.Xml.Versamento.SourceVdAPdV SourceVdA { get; set; }

        // Documenti da versare
        public List<SdC_ConservazioneSDK.Xml.Versamento.FilePdV> Files { get; set; }

        public System.Version VersionePdV { get; set; }

        public List<String> WarningsLoad
        {
            get
            {
                return this.warningsLoad;
            }
        }

        public List<String> ErrorsLoad
        {
            get
            {
                return this.errorsLoad;
            }
        }

        public IndicePacchettoVersamento()
        {
            // The default applies only to packages built in code. Load overwrites it from the
            // file's version attribute.
            VersionePdV = new Version(1, 0, 2);
        }

        #region Load

        public void Load(String pathFile)
        {
            // The result is discarded, but with no schema the load always reports true or throws.
            Load(pathFile, null);
        }

        /// <summary>
        /// Carica da XML il contenuto del file indice del Pacchetto di Versamento.
        /// Se la validazione è attiva viene verificato che il file sia valido rispetto allo Schema passato.
        /// </summary>
        /// <param name="pathFile"></param>
        /// <param name="validationSchema"></param>
        /// <returns></returns>
        public Boolean Load(String pathFile, XmlSchemaSet validationSchema)
        {
            XDocument xmlDoc = XDocument.Load(pathFile);
            return Load(xmlDoc, validationSchema);
        }

        public void Load(XDocument doc)
        {
            Load(doc, null);
        }

        /// <summary>
        /// Returns false only when schema validation fails, and then this object is left as it was
        /// before. Structural problems found after validation throw instead.
        /// </summary>
        public Boolean Load(XDocument doc, XmlSchemaSet validationSchema)
        {
            warningsLoad = new List<String>();
            errorsLoad = new List<String>();
            Boolean resultValidation = false;

            if (validationSchema != null)
            {
                // The validator replaces both lists through its out parameters. The lists created
                // just above are used only when no schema is passed.
                resultValidation = UtilClient.ValidateXmlWithXsd(doc, validationSchema, out warningsLoad, out errorsLoad);
                if (!resultValidation)
                {
                    return false;
                }
            }

            // This guard is checked before reading, although a missing attribute later overwrites
            // the version anyway.
            if (VersionePdV == null)
            {
                throw new ConservazioneException("Versione del file indice di Versamento NON specificata");
            }

            XElement rootNode = doc.Element("PdV");
            XAttribute versionAttribute = rootNode.Attribute("version");
            if (versionAttribute == null || String.IsNullOrEmpty(versionAttribute.Value))
            {
                //In via provvisoria se non viene specificato nessun attributo di versione gli si assegna il valore più basso
                //per garantire la compatibilità all'indietro. Visto che l'SDK mi ritorna 1.0.2.15 se non esiste.
                VersionePdV = new Version(1, 0, 0, 0);
            }
            else
            {
                // new Version throws on text that is not two to four numeric components.
                VersionePdV = new Version(versionAttribute.Value);
            }
            
            // Descrizione del Pacchetto di versamento.
            SelfDescription = new SdC_ConservazioneSDK.Xml.Versamento.SelfDescriptionPdV(rootNode.Element("SelfDescription"), VersionePdV);

            //Descrizione del VdA
            XElement vdaNode = rootNode.Element("VdA");
            SourceVdA = new SdC_ConservazioneSDK.Xml.Versamento.SourceVdAPdV(vdaNode.Element("SourceVdA"), VersionePdV);

            // The list is created even when MoreInfo is absent, so callers always get a list,
            // possibly an empty one.
            SourceVdA.RdcMessageGroup = new List<RdCMessagePdV>();
            XElement sourceVdAMoreInfoNode = vdaNode.Element("MoreInfo");
            if (sourceVdAMoreInfoNode != null)
            {
                XElement rdCMessageGroupNode = sourceVdAMoreInfoNode.Element("RdCMessageGroup");
                if (rdCMessageGroupNode != null)
                {
                    IEnumerable<XElement> rdcNodes = rdCMessageGroupNode.Elements("RdCMessage");
                    foreach (XElement rdc in rdcNodes)
                    {
                        SourceVdA.RdcMessageGroup.Add(new SdC_ConservazioneSDK.Xml.Versamento.RdCMessagePdV(rdc, VersionePdV));
                    }
                }
            }


            // Documenti da versare
            Files = new List<SdC_ConservazioneSDK.Xml.Versamento.FilePdV>();
            // FileGroup is optional on load. Without it, Files stays empty but is not null.
            XElement filePackagesNode = rootNode.Element("FileGroup");
            if (filePackagesNode != null)
            {
                IEnumerable<XElement> fileNodes = filePackagesNode.Elements("File");
                foreach (XElement file in fileNodes)
                {
                    Files.Add(new SdC_ConservazioneSDK.Xml.Versamento.FilePdV(file, VersionePdV));
                }
            }

            return true;
        }


        #endregion

        #region Save

        public void Save(String pathFile)
        {
            XDocument xmlDoc = this.Save();
            xmlDoc.Save(pathFile);
        }

        /// <summary>
        /// Salva le informazioni in un oggetto XDocument.
        /// </summary>
        /// <returns></returns>
        public XDocument Save()
        {
            XDocument resultDoc = new XDocument();
            XElement docnode = new XElement("PdV");

            // A null VersionePdV throws here. The version string written is the one all elements
            // were saved with.
            XAttribute versionAttribute = new XAttribute("version", this.VersionePdV.ToString());
            docnode.Add(versionAttribute);
            resultDoc.Add(docnode);

            // Descrizione del Pacchetto di versamento.
            docnode.Add(SelfDescription.Save(VersionePdV));

            //Descrizione del VdA
            XElement vdaNode = new XElement("VdA");
            docnode.Add(vdaNode);
            vdaNode.Add(SourceVdA.Save(VersionePdV));

            // MoreInfo and RdCMessageGroup are always written, even when empty, so the output
            // shape stays fixed.
            XElement sourceVdAMoreInfoNode = new XElement("MoreInfo");
            vdaNode.Add(sourceVdAMoreInfoNode);

            XElement rdcMessageGroup = new XElement("RdCMessageGroup");
            sourceVdAMoreInfoNode.Add(rdcMessageGroup);
            if (SourceVdA.RdcMessageGroup != null)
            {
                foreach (RdCMessagePdV rdc in SourceVdA.RdcMessageGroup)
                {
                    rdcMessageGroup.Add(rdc.Save(VersionePdV));
                }
            }
            // Definizione dei documenti da versare
            XElement filesNode = new XElement("FileGroup");
            docnode.Add(filesNode);
            if (Files != null)
            {
                foreach (FilePdV file in Files)
                {
                    filesNode.Add(file.Save(VersionePdV));
                }
            }

            return resultDoc;
        }

        #endregion
    }
}
