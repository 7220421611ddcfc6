/*
 * Builds a PdV on disk from a list of documents and returns the path of its zip. GeneraPdV fills
 * an IndicePacchettoVersamento with producer data and a source description that GetSourceVda
 * builds from the metadata definitions. It then makes a folder named after a fresh package id,
 * copies each document into its Files subfolder and records each file's indices, copied name and
 * SHA-256 hash. The index is saved as indexPdV.xml and the folder is zipped into packagePdV.zip,
 * written inside that same folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ionic;
using SmartAgentCommon;
using SdC_ConservazioneSDK.Xml;
using SdC_ConservazioneSDK;
using SdC_ConservazioneSDK.Xml.Versamento;

namespace SmartAgentCommon
{
    class GenerazionePdVQuatevio
    {
        private const int ID_TIP_FATTURE = 1;
        private const int ID_TIP_ESITI = 2;
        
        private const int ID_REG_PROT= 311;

        public string GeneraPdV(string pathFolder, string idSetup, int idAzienda, string nomeAzienda, string codFiscale, string partIVA, string appNameProducer, string versionAppProducer, int idTip, string label, string description, string ipAddress, List<DocumentoSdC> elencoDoc, List<MetadatoQuatevio> metadati)
        {
            IndicePacchettoVersamento indice = new IndicePacchettoVersamento();
            indice.SelfDescription = new SelfDescriptionPdV();
            indice.SelfDescription.IdSetup = idSetup;
            indice.SelfDescription.IdCompany = idAzienda;
            // Joins the tick count and a new GUID with an underscore, so ticks 100 and GUID g give
            // "100_g"; this id also names the package folder.
            indice.SelfDescription.Id = string.Format("{0}_{1}", DateTime.Now.Ticks, Guid.NewGuid().ToString());
            indice.SelfDescription.CreatingApplication = new CreatingApplicationPdV();
            indice.SelfDescription.CreatingApplication.Name = appNameProducer;
            indice.SelfDescription.CreatingApplication.Producer = nomeAzienda ;
            indice.SelfDescription.CreatingApplication.CodFiscale = codFiscale;
            indice.SelfDescription.CreatingApplication.PartitaIVA = partIVA;
            indice.SelfDescription.CreatingApplication.Version = versionAppProducer;
            indice.SelfDescription.CreatingApplication.IpProducer = ipAddress;
            
            indice.SourceVdA = GetSourceVda(idTip, metadati, label, description);
            indice.Files = new List<FilePdV>();

            string actualFolder = Path.Combine(pathFolder, indice.SelfDescription.Id);
            if (!Directory.Exists(actualFolder)) Directory.CreateDirectory(actualFolder);
            else UtilClient.DeleteFolder(actualFolder);

            string actualFolderFiles = Path.Combine(actualFolder, "Files");
            // Directory.CreateDirectory also creates any missing parent, so the package folder
            // exists after this line whichever branch ran above.
            if (!Directory.Exists(actualFolderFiles)) Directory.CreateDirectory(actualFolderFiles);

            foreach (DocumentoSdC docSdC in elencoDoc)
            {
                // Copies are flattened by file name; a name already taken by another document is
                // prefixed with this document's IdDoc, so neither copy is overwritten.
                string pathFileDocCopy = Path.Combine(actualFolderFiles, Path.GetFileName(docSdC.PathFile));
                if (File.Exists(pathFileDocCopy)) pathFileDocCopy = Path.Combine(actualFolderFiles, docSdC.IdDoc + "_" + Path.GetFileName(docSdC.PathFile));
                File.Copy(docSdC.PathFile, pathFileDocCopy, true);

                FilePdV file = new FilePdV();
                file.IdDoc = docSdC.IdDoc;
                // Every file gets the same type idTip, which GetSourceVda also uses as the source
                // id.
                file.IdDocType = idTip;
                file.MimeType = docSdC.MimeType;
                file.ReferenceDocYear = docSdC.ReferenceDocYear;
                file.IndexList = new List<IndexFilePdV>();
                // Each document's IndexList must be non-null, or this loop throws
                // NullReferenceException.
                foreach (IndiceSdC indexSdC in docSdC.IndexList) {
                    IndexFilePdV indexFile = new IndexFilePdV();
                    indexFile.IndexName = indexSdC.IndexName;
                    indexFile.IndexNumber = indexSdC.IndexNumber;
                    indexFile.IndexValue = indexSdC.IndexValue;
                    file.IndexList.Add(indexFile);
                }
                // Only the copied file's name is stored, including any IdDoc prefix added above.
                file.PathFile = Path.GetFileName(pathFileDocCopy);
                file.HashType = "SHA-256";
                // The hash is computed over the original file, which File.Copy has just duplicated
                // into Files.
                file.HashValue = UtilClient.ComputeHash(docSdC.PathFile, file.HashType);

                indice.Files.Add(file);
            }

            string pathIndice = Path.Combine(actualFolder, "indexPdV.xml");
            try
            {
                indice.Save(pathIndice);
            }
            catch (Exception)
            {
                // Any save error is replaced by this generic exception without the original one
                // attached.
                throw new Exception("Errore nella creazione dell'indice");
            }

            string pathPdV = Path.Combine(actualFolder, "packagePdV.zip");
            // Each extension is listed in all-lower and all-upper case only, so a mixed-case one
            // such as ".Pdf" is not in the list handed to CreateZipFolder.
            List<string> listaFormatiCompress = new List<string>();
            listaFormatiCompress.Add(".p7m");
            listaFormatiCompress.Add(".P7M");
            listaFormatiCompress.Add(".xml");
            listaFormatiCompress.Add(".XML");
            listaFormatiCompress.Add(".pdf");
            listaFormatiCompress.Add(".PDF");
            listaFormatiCompress.Add(".txt");
            listaFormatiCompress.Add(".TXT");
            listaFormatiCompress.Add(".tiff");
            listaFormatiCompress.Add(".TIFF");
            listaFormatiCompress.Add(".jpg");
            listaFormatiCompress.Add(".JPG");
            listaFormatiCompress.Add(".eml");
            listaFormatiCompress.Add(".EML");
            listaFormatiCompress.Add(".docx");
            listaFormatiCompress.Add(".DOCX");
            listaFormatiCompress.Add(".xlsx");
            listaFormatiCompress.Add(".XLSX");
            listaFormatiCompress.Add(".pptx");
            listaFormatiCompress.Add(".PPTX");
            listaFormatiCompress.Add(".ods");
            listaFormatiCompress.Add(".ODS");
            listaFormatiCompress.Add(".odp");
            listaFormatiCompress.Add(".ODP");
            listaFormatiCompress.Add(".odg");
            listaFormatiCompress.Add(".ODG");
            listaFormatiCompress.Add(".odb");
            listaFormatiCompress.Add(".ODB");

            UtilClient.CreateZipFolder(actualFolder, pathPdV, Ionic.Zlib.CompressionLevel.BestCompression, string.Empty, listaFormatiCompress);

            return pathPdV;
        }

        /// <summary>
        /// Turns the metadata list into index definitions under the source id, label and
        /// description; null entries are skipped and take no position.
        /// </summary>
        private SourceVdAPdV GetSourceVda(int idTip, List<MetadatoQuatevio> metadati, string label,  string description){
            SourceVdAPdV sourceVda = new SourceVdAPdV();

            sourceVda.Id = idTip;
            sourceVda.Description = description;
            sourceVda.Label = label;
            
            sourceVda.MetaData = new List<IndexDefPdV>();
            int countPos = 1;

            foreach (MetadatoQuatevio metaDataSdC in metadati)
            {
                if (metaDataSdC != null)
                {
                    IndexDefPdV indiceSdC = new IndexDefPdV();


                    // An explicit Position above zero is kept; otherwise the entry gets its
                    // 1-based rank among non-null entries, and the counter advances either way, so
                    // [A pos 0, null, B pos 5, C pos 0] gives A 1, B 5, C 3.
                    if (metaDataSdC.Position > 0)
                    {
                        indiceSdC.IndexNumber = metaDataSdC.Position;
                    }
                    else
                    {
                        indiceSdC.IndexNumber = countPos;
                    }
                    indiceSdC.IndexName = metaDataSdC.Name;


                    indiceSdC.Required = metaDataSdC.Required;
                    indiceSdC.IndexType = metaDataSdC.IndexType;
                    sourceVda.MetaData.Add(indiceSdC);

                    countPos++;
                }
            }

            return sourceVda;
        }
    }
}
