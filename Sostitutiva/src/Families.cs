using System;
using System.Collections.Generic;
using Sostitutiva.Model;
using System.Reflection;
using System.IO;
using System.Xml.Serialization;

namespace Sostitutiva
{
    /// <summary>
    /// Rappresenta le "Famiglie" di Archiviazione
    /// </summary>
    public class Families : List<Family>
    {
        /// <summary>
        /// Nome del file XML contenente la struttura delle famiglie di archiviazione
        /// </summary>
        private const string filename = "families.xml";

        /// <summary>
        /// Salva la struttura delle famiglie in una file XML adiacente l'eseguibile
        /// </summary>
        public static void Save(Families f)
        {
            string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            Save(f, folder);
        }

        public static string RestoreToString()
        {
            Families f = Restore();

            XmlSerializer serializer = new XmlSerializer(typeof(Families));
            StringWriter writer = new StringWriter();
            try
            {
                serializer.Serialize(writer, f);
                return writer.ToString();
            }
            finally
            {
                writer.Close();
            }
        }

        /// <summary>
        /// Salva la struttura delle famiglie in un file XML
        /// </summary>
        public static void Save(Families f, string directory)
        {
            string path = Path.Combine(directory, filename);

            XmlSerializer serializer = new XmlSerializer(typeof(Families));
            TextWriter writer = new StreamWriter(path);
            try
            {
                serializer.Serialize(writer, f);
            }
            finally
            {
                writer.Close();
            }
            
        }

        /// <summary>
        /// Recupera la struttura delle famiglie dal file XML adiacente l'eseguibile.
        /// </summary>
        public static Families Restore()
        {
            string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), filename);


            XmlSerializer serializer = new XmlSerializer(typeof(Families));
            TextReader reader = null;
            try
            {
                if (File.Exists(path))
                {
                    reader = new StreamReader(path);
                    return (Families)serializer.Deserialize(reader);
                }
                else
                    throw new FileNotFoundException(String.Format("File {0} non trovato.", path));
            }
            finally
            {
                if (reader != null)
                    reader.Close();
            }
        }
    }
}
