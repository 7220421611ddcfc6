using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;
using System.Xml.Schema;
using Ionic.Zip;

namespace SdC_ConservazioneSDK
{
    /// <summary>
    /// Conversions and file helpers shared by the SDK's classes and its clients.
    /// </summary>
    public static class UtilClient
    {
        /// <summary>The date in CostantiSdC.DATETIME_FORMAT, read back by StringToUniversalDateTime.</summary>
        public static string DateTimeToString(DateTime date)
        {
            return date.ToString(CostantiSdC.DATETIME_FORMAT, CultureInfo.InvariantCulture);
        }

        /// <summary>The date as UTC; a text without offset is taken as UTC.</summary>
        public static DateTime StringToUniversalDateTime(string text)
        {
            return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }

        /// <summary>An empty text gives an empty array.</summary>
        public static byte[] StringBase64ToBytes(string text)
        {
            return String.IsNullOrEmpty(text) ? new byte[0] : Convert.FromBase64String(text);
        }

        public static string BytesToStringBase64(byte[] bytes)
        {
            return Convert.ToBase64String(bytes);
        }

        /// <summary>"true" or "false", as Convert.ToBoolean reads them back.</summary>
        public static string BoolToString(bool value)
        {
            return value ? "true" : "false";
        }

        /// <summary>The type's first name, as the other names of IndexTypes stand for the same types.</summary>
        public static string IndexTypeToString(CostantiSdC.IndexTypes type)
        {
            return Enum.GetNames(typeof(CostantiSdC.IndexTypes)).First(name => Enum.Parse(typeof(CostantiSdC.IndexTypes), name).Equals(type));
        }

        /// <summary>Null or an empty text gives null.</summary>
        public static CostantiSdC.TipoFirmaFile? StringToTipoFirmaFile(string text)
        {
            if (String.IsNullOrEmpty(text))
            {
                return null;
            }
            return (CostantiSdC.TipoFirmaFile)Enum.Parse(typeof(CostantiSdC.TipoFirmaFile), text, true);
        }

        /// <summary>Null gives an empty text.</summary>
        public static string TipoFirmaFileToString(CostantiSdC.TipoFirmaFile? type)
        {
            return type.HasValue ? type.Value.ToString() : String.Empty;
        }

        /// <summary>The VAT number with the country code in front, unless it already has it.</summary>
        public static string GetPartitaIVA(string codPaese, string partitaIVA)
        {
            if (String.IsNullOrEmpty(partitaIVA) || String.IsNullOrEmpty(codPaese) || partitaIVA.StartsWith(codPaese, StringComparison.OrdinalIgnoreCase))
            {
                return partitaIVA;
            }
            return codPaese + partitaIVA;
        }

        /// <summary>Validates the document against the schemas; false when there are errors, which are listed.</summary>
        public static bool ValidateXmlWithXsd(XDocument doc, XmlSchemaSet schemas, out List<string> warnings, out List<string> errors)
        {
            List<string> foundWarnings = new List<string>();
            List<string> foundErrors = new List<string>();
            doc.Validate(schemas, (sender, e) =>
            {
                (e.Severity == XmlSeverityType.Warning ? foundWarnings : foundErrors).Add(e.Message);
            });
            warnings = foundWarnings;
            errors = foundErrors;
            return foundErrors.Count == 0;
        }

        /// <summary>Deletes what the folder holds; the folder stays.</summary>
        public static void DeleteFolder(string path)
        {
            foreach (string file in Directory.GetFiles(path))
            {
                File.Delete(file);
            }
            foreach (string dir in Directory.GetDirectories(path))
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>The file's hash in upper-case hex; the algorithm is named as in HashTypes ("SHA-256").</summary>
        public static string ComputeHash(string path, string hashType)
        {
            using (HashAlgorithm algorithm = HashAlgorithm.Create(hashType.Replace("-", "")))
            using (FileStream stream = File.OpenRead(path))
            {
                return BitConverter.ToString(algorithm.ComputeHash(stream)).Replace("-", "");
            }
        }

        /// <summary>
        /// Zips the folder's files, keeping their paths below it; files with one of the extensions are compressed at
        /// the level given, the others stored. An empty password leaves the zip unencrypted.
        /// </summary>
        public static void CreateZipFolder(string folder, string zipPath, Ionic.Zlib.CompressionLevel level, string password, List<string> extensionsToCompress)
        {
            using (ZipFile zip = new ZipFile())
            {
                if (!String.IsNullOrEmpty(password))
                {
                    zip.Password = password;
                }
                string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    if (Path.GetFullPath(file) == Path.GetFullPath(zipPath))
                    {
                        continue;
                    }
                    string relative = Path.GetDirectoryName(Path.GetFullPath(file).Substring(root.Length));
                    ZipEntry entry = zip.AddFile(file, relative);
                    entry.CompressionLevel = extensionsToCompress.Contains(Path.GetExtension(file)) ? level : Ionic.Zlib.CompressionLevel.None;
                }
                zip.Save(zipPath);
            }
        }
    }
}
