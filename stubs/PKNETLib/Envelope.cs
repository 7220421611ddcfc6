// Stand-in for the PKNETLib COM library (smart-card CAdES signing SDK): only the members PKNETUtils calls.
// The card is a software certificate: the PKCS#12 file named by the environment variable PKNET_CARD, opened
// with the PIN in PKNET_PIN. Signatures are CMS SignedData (SHA-256) made and checked with SignedCms; time
// stamps are RFC 3161 tokens asked of the TSA_URL and added as an unsigned attribute of the signer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using ContentInfo = System.Security.Cryptography.Pkcs.ContentInfo;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Tsp;

namespace PKNETLib
{
    public class Envelope
    {
        private const string SHA256_OID = "2.16.840.1.101.3.4.2.1";
        private readonly Dictionary<string, object> options = new Dictionary<string, object>();
        private X509Certificate2 card;

        /// <summary>SIGN_MODE (0 attached, 1 detached), ENCODING (0 base64 text, else DER bytes),
        /// VALID_CRED_FILTER (1: only a certificate valid now), TSA_URL, ADD_TIME_STAMP.</summary>
        public void SetOption(string key, object value)
        {
            options[key] = value;
        }

        public object Sign(object data, string pin)
        {
            return SignEx(data, pin, DateTime.Now);
        }

        public object SignEx(object data, string pin, DateTime signDate)
        {
            ContentInfo content = new ContentInfo((byte[])data);
            SignedCms cms = new SignedCms(content, Option("SIGN_MODE") == 1);
            CmsSigner signer = new CmsSigner(SubjectIdentifierType.IssuerAndSerialNumber, Card()) { DigestAlgorithm = new Oid(SHA256_OID) };
            signer.SignedAttributes.Add(new Pkcs9SigningTime(signDate));
            cms.ComputeSignature(signer, true);
            byte[] signed = cms.Encode();
            if (Option("ADD_TIME_STAMP") == 1)
            {
                signed = TimeStamp(signed);
            }
            return Option("ENCODING") == 0 ? (object)Convert.ToBase64String(signed) : signed;
        }

        /// <summary>Adds a time stamp to the signers of the signed file, writing the result to output.</summary>
        public void AddTimeStampFile(object data, string input, string output, object reserved)
        {
            File.WriteAllBytes(output, TimeStamp(Decode(File.ReadAllBytes(input))));
        }

        public void StartTransaction()
        {
            Card();
        }

        public void EndTransaction()
        {
            card = null;
        }

        public object Verify(byte[] data, byte[] signed)
        {
            SignedCms cms = data == null ? new SignedCms() : new SignedCms(new ContentInfo(data), true);
            cms.Decode(Decode(signed));
            cms.CheckSignature(true);
            return new VerifyInfo(cms);
        }

        private int Option(string key)
        {
            object value;
            return options.TryGetValue(key, out value) ? Convert.ToInt32(value) : 0;
        }

        private X509Certificate2 Card()
        {
            if (card == null)
            {
                string path = Environment.GetEnvironmentVariable("PKNET_CARD");
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    throw new InvalidOperationException("Smart card non presente");
                }
                card = new X509Certificate2(path, Environment.GetEnvironmentVariable("PKNET_PIN"), X509KeyStorageFlags.Exportable);
            }
            if (Option("VALID_CRED_FILTER") == 1 && (DateTime.Now < card.NotBefore || DateTime.Now > card.NotAfter))
            {
                throw new InvalidOperationException("Nessuna credenziale valida sulla smart card");
            }
            return card;
        }

        /// <summary>A signed file is DER, or the same in base64 text as ENCODING 0 writes it.</summary>
        private static byte[] Decode(byte[] signed)
        {
            if (signed.Length > 0 && signed[0] == 0x30)
            {
                return signed;
            }
            return Convert.FromBase64String(Encoding.ASCII.GetString(signed));
        }

        private byte[] TimeStamp(byte[] signed)
        {
            CmsSignedData cms = new CmsSignedData(signed);
            List<SignerInformation> signers = new List<SignerInformation>();
            foreach (SignerInformation signer in cms.GetSignerInfos().GetSigners())
            {
                TimeStampToken token = RequestToken(SHA256.Create().ComputeHash(signer.GetSignature()));
                Asn1EncodableVector attributes = signer.UnsignedAttributes == null ? new Asn1EncodableVector() : signer.UnsignedAttributes.ToAsn1EncodableVector();
                attributes.Add(new Org.BouncyCastle.Asn1.Cms.Attribute(PkcsObjectIdentifiers.IdAASignatureTimeStampToken,
                    new DerSet(Asn1Object.FromByteArray(token.GetEncoded()))));
                signers.Add(SignerInformation.ReplaceUnsignedAttributes(signer, new Org.BouncyCastle.Asn1.Cms.AttributeTable(attributes)));
            }
            return CmsSignedData.ReplaceSigners(cms, new SignerInformationStore(signers)).GetEncoded();
        }

        /// <summary>Asks the TSA (credentials in the URL's user-info part) for a token on the hash.</summary>
        private TimeStampToken RequestToken(byte[] hash)
        {
            TimeStampRequestGenerator generator = new TimeStampRequestGenerator();
            generator.SetCertReq(true);
            TimeStampRequest request = generator.Generate(TspAlgorithms.Sha256, hash);
            Uri url = new Uri((string)options["TSA_URL"]);
            using (WebClient client = new WebClient())
            {
                if (!string.IsNullOrEmpty(url.UserInfo))
                {
                    string[] userInfo = url.UserInfo.Split(new[] { ':' }, 2);
                    client.Credentials = new NetworkCredential(Uri.UnescapeDataString(userInfo[0]), Uri.UnescapeDataString(userInfo.Length > 1 ? userInfo[1] : ""));
                }
                client.Headers[HttpRequestHeader.ContentType] = "application/timestamp-query";
                TimeStampResponse response = new TimeStampResponse(client.UploadData(url.GetLeftPart(UriPartial.Path) + url.Query, request.GetEncoded()));
                response.Validate(request);
                if (response.TimeStampToken == null)
                {
                    throw new InvalidOperationException("Marca temporale non ottenuta: " + response.GetStatusString());
                }
                return response.TimeStampToken;
            }
        }
    }

    public class VerifyInfo
    {
        private readonly SignedCms cms;

        internal VerifyInfo(SignedCms cms)
        {
            this.cms = cms;
        }

        public byte[] GetBinaryData()
        {
            return cms.ContentInfo.Content;
        }

        public int GetSignerCount()
        {
            return cms.SignerInfos.Count;
        }

        public SignerInfo GetSigner(int index)
        {
            return new SignerInfo(cms.SignerInfos[index]);
        }
    }

    /// <summary>A signer of a verified envelope; its fields come from the signer's certificate.</summary>
    public class SignerInfo
    {
        private readonly System.Security.Cryptography.Pkcs.SignerInfo signer;

        internal SignerInfo(System.Security.Cryptography.Pkcs.SignerInfo signer)
        {
            this.signer = signer;
        }

        public string GetIssuerDN() => signer.Certificate.Issuer;

        public string GetSubjectDN() => signer.Certificate.Subject;

        /// <summary>The Italian fiscal code of the subject's serialNumber (TINIT-codice).</summary>
        public string GetFiscalCode()
        {
            foreach (string part in signer.Certificate.Subject.Split(','))
            {
                string[] pair = part.Trim().Split(new[] { '=' }, 2);
                if (pair.Length == 2 && (pair[0] == "SERIALNUMBER" || pair[0] == "OID.2.5.4.5"))
                {
                    return pair[1].StartsWith("TINIT-") ? pair[1].Substring(6) : pair[1];
                }
            }
            return "";
        }

        public DateTime GetValidStartDate() => signer.Certificate.NotBefore;

        public DateTime GetValidEndDate() => signer.Certificate.NotAfter;

        public string GetCertificateSN() => signer.Certificate.SerialNumber;

        public string GetHashAlg() => signer.DigestAlgorithm.Value;

        public DateTime? GetSigningTime()
        {
            foreach (CryptographicAttributeObject attribute in signer.SignedAttributes)
            {
                if (attribute.Values[0] is Pkcs9SigningTime)
                {
                    return ((Pkcs9SigningTime)attribute.Values[0]).SigningTime;
                }
            }
            return null;
        }
    }
}
