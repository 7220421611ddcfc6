// Stand-in for the fcx graphometric (tablet) signature SDK, a device that is not rebuilt: with only the members
// QuatevioFEAHelper calls, it lets the signing and verifying code run and report. Signing "on the tablet" records,
// for each field of the template (KeySearch), a signature in the file <pdf>.fcx.xml beside the PDF, with the PDF's
// SHA-256 at signing time; verifying reads them back, and a signature is valid while the PDF is unchanged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace fcx
{
    public enum fcx_action { fcx_action_sign, fcx_action_verify }

    public enum fcx_mode { fcx_mode_singlefile, fcx_mode_folder }

    public enum fcx_SignatureValidity { fcx_SignatureValidity_Unknown, fcx_SignatureValidity_Valid, fcx_SignatureValidity_Invalid }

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
            string hash = fcxVerify.Hash(path);
            new XElement("signatures", Memory.Template.Fields.Select(f => new XElement("signature",
                new XAttribute("field", f.KeySearch), new XAttribute("signer", options.ContainsKey("ReaderName") ? options["ReaderName"] : ""),
                new XAttribute("device", options.ContainsKey("AdvancedSignature.TabletModel") ? options["AdvancedSignature.TabletModel"] : ""),
                new XAttribute("time", DateTime.Now.ToString("s")), new XAttribute("sha256", hash)))).Save(path + ".fcx.xml");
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

        public void LoadFromFile(string path, string password)
        {
            GetSignatures.Clear();
            string signatures = path + ".fcx.xml";
            if (!File.Exists(path) || !File.Exists(signatures))
            {
                LastErrorMessage = "Nessuna firma grafometrica nel documento";
                return;
            }
            string hash = Hash(path);
            GetSignatures.AddRange(XElement.Load(signatures).Elements("signature").Select(s => new fcxSignature
            {
                Validity = (string)s.Attribute("sha256") == hash ? fcx_SignatureValidity.fcx_SignatureValidity_Valid : fcx_SignatureValidity.fcx_SignatureValidity_Invalid
            }));
            LastErrorMessage = null;
        }

        internal static string Hash(string path)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(File.ReadAllBytes(path)));
            }
        }
    }
}
