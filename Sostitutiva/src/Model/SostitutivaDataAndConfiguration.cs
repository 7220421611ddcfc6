using System;
using System.Linq;
using Ionic.Zip;
using System.IO;
using System.Xml.Serialization;
using SmartAgentCommon;

namespace Sostitutiva.Model
{
    /// <summary>
    /// Rappresenta l'insieme di documenti da archiviare e quelli archiviati con le informazioni particolare
    /// riguardanti alla sua famiglia, inoltre contiene qualsiasi informazioni inerente alla produzione del
    /// pacchetto da Archiviare.
    /// </summary>
    public class SostitutivaDataAndConfiguration : ICloneable
    {
        /// <summary>
        /// Nome del file Sostitutiva di riferimente.
        /// </summary>
        public String Filename
        {
            get;
            set;
        }

        /// <summary>
        /// Informazioni  riguardanti alla sua famiglia.
        /// </summary>
        public SostitutivaData Data
        {
            get;
            set;
        }

        /// <summary>
        /// Percorso di output del servizio di archiviazione.
        /// </summary>
        public string AbsoluteOutputFolder
        {
            get;
            set;
        }

        /// <summary>
        /// Informazioni di autenticazione FTP
        /// </summary>
        public FtpCredential   FTPCredential
        {
            get;
            set;
        }

        /// <summary>
        /// URL di accesso al servizio di TSA
        /// </summary>
        public String TsaUrl
        {
            get;
            set;
        }

        /// <summary>
        /// Nome utente di accesso al servizio di TSA
        /// </summary>
        public String TsaUser
        {
            get;
            set;
        }

        /// <summary>
        /// Password di accesso al servizio di TSA
        /// </summary>
        public String TsaPassword
        {
            get;
            set;
        }

        /// <summary>
        /// Informazioni per la firma
        /// </summary>
        public ArubaSignerInput ArubaInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Pulisce tutte le configurazioni specifiche alla produzione del pacchetto di Archiviazione.
        /// </summary>
        public void ClearInfo()
        {
            this.AbsoluteOutputFolder = "";
            this.TsaUrl = "";
            this.TsaUser = "";
            this.TsaPassword = "";
            this.Filename = "";
            this.FTPCredential =  null;
            this.ArubaInfo = null;
        }

        /// <summary>
        /// Inizializza l'impronta di tutti i record.   
        /// </summary>
        public void InitMD5Hash()
        {
            foreach (Record record in Data.Records)
                record.InitHash(AbsoluteOutputFolder);
        }

        /// <summary>
        /// Verifica la validità della Hash nei record di è stata inizializzata.
        /// </summary>
        public bool CheckMD5()
        {
            foreach (Record record in Data.Records)
            {
                string hashedFile = record.CalculateHash(AbsoluteOutputFolder);
                if( !hashedFile.Equals(record.Hash))
                    return false;
            }

            return true;
        }

        public void copyFileToOutputFolder(String subFolderName)
        {
            foreach (Record record in Data.Records)
            {
               String newname = Path.GetFileName(record.File);
               String subFolder = Path.Combine(AbsoluteOutputFolder, subFolderName);
               String destination = Path.Combine(subFolder, String.Format("{0}-{1}", Guid.NewGuid(), newname));

               if (!Directory.Exists(subFolder))
                   Directory.CreateDirectory(subFolder);

                File.Copy(record.File, destination);

                record.File = MakeRelativePath(Filename, destination);
            }
        }

        private String MakeRelativePath(String fromPath, String toPath)
        {
            if (String.IsNullOrEmpty(fromPath)) throw new ArgumentNullException("fromPath");
            if (String.IsNullOrEmpty(toPath)) throw new ArgumentNullException("toPath");

            
            Uri fromUri = new Uri(fromPath);
            Uri toUri = new Uri(toPath);

            if (fromUri.Scheme != toUri.Scheme) { return toPath; } // path can't be made relative.

            string relativePath = Uri.UnescapeDataString(fromUri.MakeRelativeUri(toUri).ToString());
            if (toUri.Scheme.ToUpperInvariant() == "FILE")
            {
                relativePath = relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            }

            return relativePath;
        }

        #region ICloneable Members

        public object Clone()
        {

            XmlSerializer serializer = new XmlSerializer(typeof(SostitutivaDataAndConfiguration));
            TextWriter writer = new StringWriter();
            serializer.Serialize(writer, this);


            TextReader reader = new StringReader(writer.ToString());
            return serializer.Deserialize(reader);
        }

        #endregion

        /// <summary>
        /// E' possibile che i documenti restituiti contengano file non
        /// in formato PDF.
        /// Ma ovviamente posso conservare qualsiasi file.
        /// </summary>
        public void Check(bool viewer)
        {
            CheckDelegate();
            CheckResponsible();
                    
            if (!viewer)
            {
                CheckConsistencyFamily();
                
                CheckOutputFolder();
                CheckPdf();
            }
        }

        private void CheckDelegate()
        {
            if (this.Data.Delegate == null)
                throw new Exception("Delegato non presente.");
        }
        private void CheckResponsible()
        {
            if (this.Data.Responsible == null)
                throw new Exception("Responsabile non presente.");
        }
        /// <summary>
        /// Solleva un'eccezione se i record non corrispondono alla famiglia atttuale 
        /// </summary>
        private void CheckConsistencyFamily()
        {
            int familyId = Data.Family.Id;
            Family family = Families.Restore().First(f => f.Id.Equals(familyId));
 

            foreach (Record record in Data.Records)
            {
                foreach (Field familyField in family.Fields)
                {
                    if (!record.Fields.Any(f => f.Id.Equals(familyField.Id)))
                        throw new Exception(String.Format("Il record {0} non contiene il campo {1} (obbligatorio per la famiglia {2})", record, familyField, family));
                }
            }
        }

        /// <summary>
        /// Solleva un'eccezzione se nell'ouput folder è presente qualcosa.
        /// </summary>
        public void CheckOutputFolder()
        {
            if (Directory.Exists(AbsoluteOutputFolder) && Directory.GetFileSystemEntries(AbsoluteOutputFolder, "*", SearchOption.AllDirectories).Length > 0)
                throw new Exception("La directory di output deve essere vuota o non esistere.");
        }

        /// <summary>
        /// Solleva un'eccezione se uno dei record è un file non trovabile
        /// </summary>
        private void CheckPdf()
        {
            foreach (Record record in this.Data.Records)
            {
                if (!File.Exists(record.File))
                    throw new FileNotFoundException(string.Format("Il file {0}, passato come paramentro, non esiste.", record.File));
            }
        }

        /// <summary>
        /// Salva in XML tutta le configurazione di archiviazione.
        /// </summary>
        public static void Save(SostitutivaDataAndConfiguration sdc, String filename)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SostitutivaDataAndConfiguration));
            TextWriter writer = new StreamWriter(filename);
            try
            {
                serializer.Serialize(writer, sdc);
            }
            finally
            {
                writer.Close();
            }
        }

        /// <summary>
        /// Ripristina tutta le configurazione di archiviazione da XML.
        /// </summary>
        public static SostitutivaDataAndConfiguration Restore(String filename)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SostitutivaDataAndConfiguration));
            TextReader reader = null;
            try
            {
                if (File.Exists(filename))
                {
                    reader = new StreamReader(filename);
                    SostitutivaDataAndConfiguration sdc = (SostitutivaDataAndConfiguration)(serializer.Deserialize(reader));
                    sdc.Filename = filename;
                    return sdc;
                }
                else            
                    throw new FileNotFoundException(String.Format("File {0} non trovato.", filename));
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }
    }
}
