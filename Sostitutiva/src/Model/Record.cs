using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using Ionic.Zip;

namespace Sostitutiva.Model
{
    /// <summary>
    /// Rappresenta un singolo record da archiviare con la relativa impronta e le informazioni particolare riguardanti
    /// alla sua famiglia.
    /// </summary>
    public class Record
    {
        /// <summary>
        /// Lista di Metadati
        /// </summary>
        public List<Field> Fields
        {
            get;
            set;
        }

        /// <summary>
        /// Percorso del file da Archiviare
        /// </summary>
        public string File
        {
            get;
            set;
        }

        /// <summary>
        /// Impronta del File da Archiviare.
        /// </summary>
        public string Hash
        {
            get;
            set;
        }

        public string CalculateHash(string outputFolder)
        {
            byte[] fileContent = null;

            if( System.IO.File.Exists(File)) 
                fileContent = System.IO.File.ReadAllBytes(File);
            else
            {
                string absoluteFile = Path.Combine(outputFolder, File);
                if( System.IO.File.Exists(absoluteFile))
                    fileContent = System.IO.File.ReadAllBytes(absoluteFile);
            }
            

            if (fileContent == null )
                throw new FileNotFoundException(String.Format("File {0} non trovato.", File));

            
            byte[] hash;
            using (MD5 md5 = MD5.Create())
                hash = md5.ComputeHash(fileContent);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
                sb.Append(hash[i].ToString("X2"));
            return sb.ToString();
        }

        public string InitHash(string outputFolder)
        {
            Hash = CalculateHash(outputFolder);
            return Hash;
        }

        public override string ToString()
        {
            return File;
        }
    }
}
