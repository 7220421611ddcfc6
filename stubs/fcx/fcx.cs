// Stand-in for the fcx graphometric (tablet) signature SDK, a device that is not rebuilt: with only the members
// QuatevioFEAHelper calls, it lets the signing and verifying code run and report. Signing "on the tablet" appends to the
// PDF, after its end, one comment line a field of the template (KeySearch) with the SHA-256 of the document as it was;
// verifying reads them back, and a signature is valid while the document before them is unchanged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace fcx
{
    public enum fcx_action { fcx_action_sign }

    public enum fcx_mode { fcx_mode_singlefile }

    public enum fcx_SignatureValidity { fcx_SignatureValidity_Valid, fcx_SignatureValidity_Invalid }

    public class fcxTemplateField
    {
        public string KeySearch { get; set; }
    }

    public class fcxTemplateFields : List<fcxTemplateField>
    {
        public fcxTemplateField Add()
        {
            fcxTemplateField field = new fcxTemplateField();
            Add(field);
            return field;
        }
    }

    public class fcxTemplateManager
    {
        public fcxTemplateFields Fields { get; } = new fcxTemplateFields();

        public void SaveToFile(string path)
        {
            new XElement("template", Fields.Select(f => new XElement("field", f.KeySearch))).Save(path);
        }

        public void LoadFromFile(string path)
        {
            Fields.Clear();
            Fields.AddRange(XElement.Load(path).Elements("field").Select(f => new fcxTemplateField { KeySearch = f.Value }));
        }
    }

    public class fcxMemory
    {
        public fcxTemplateManager Template { get; set; }
    }

    public class fcxCore
    {
        public fcxMemory Memory { get; } = new fcxMemory();

        /// <summary>Signs each field of the template on the PDF; the parameters are "Name=value;" pairs.</summary>
        public bool Execute(string path, fcx_action action, fcx_mode mode, string parameters, out string message)
        {
            if (!File.Exists(path) || Memory.Template == null || Memory.Template.Fields.Count == 0)
            {
                message = "Documento o campi di firma non trovati";
                return false;
            }
            Dictionary<string, string> options = parameters.Split(';').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                                                           .ToDictionary(p => p[0], p => p[1]);
            byte[] document = fcxVerify.Unsigned(File.ReadAllBytes(path));
            string hash = fcxVerify.Hash(document);
            string signer = options.ContainsKey("ReaderName") ? options["ReaderName"] : "";
            string device = options.ContainsKey("AdvancedSignature.TabletModel") ? options["AdvancedSignature.TabletModel"] : "";
            string signatures = string.Concat(Memory.Template.Fields.Select(f => fcxVerify.Marker + " field=" + f.KeySearch + " signer=" + signer +
                " device=" + device + " time=" + DateTime.Now.ToString("s") + " sha256=" + hash + "\n"));
            File.WriteAllBytes(path, document.Concat(System.Text.Encoding.ASCII.GetBytes("\n" + signatures)).ToArray());
            message = Memory.Template.Fields.Count + " firme apposte";
            return true;
        }
    }

    public class fcxSignature
    {
        public fcx_SignatureValidity Validity { get; internal set; }
    }

    public class fcxVerify
    {
        public string LastErrorMessage { get; private set; }

        public List<fcxSignature> GetSignatures { get; } = new List<fcxSignature>();

        internal const string Marker = "%fcx-signature";

        public void LoadFromFile(string path, string password)
        {
            GetSignatures.Clear();
            if (!File.Exists(path))
            {
                LastErrorMessage = "Documento non trovato";
                return;
            }
            byte[] content = File.ReadAllBytes(path);
            byte[] document = Unsigned(content);
            string hash = Hash(document);
            string[] lines = System.Text.Encoding.ASCII.GetString(content, document.Length, content.Length - document.Length).Split('\n');
            GetSignatures.AddRange(lines.Where(l => l.StartsWith(Marker)).Select(l => new fcxSignature
            {
                Validity = l.EndsWith(" sha256=" + hash) ? fcx_SignatureValidity.fcx_SignatureValidity_Valid : fcx_SignatureValidity.fcx_SignatureValidity_Invalid
            }));
            LastErrorMessage = GetSignatures.Count == 0 ? "Nessuna firma grafometrica nel documento" : null;
        }

        /// <summary>The document without the signature lines appended after it.</summary>
        internal static byte[] Unsigned(byte[] content)
        {
            string text = System.Text.Encoding.ASCII.GetString(content);
            int start = text.IndexOf("\n" + Marker, StringComparison.Ordinal);
            return start < 0 ? content : content.Take(start).ToArray();
        }

        internal static string Hash(byte[] document)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(document));
            }
        }
    }
}
