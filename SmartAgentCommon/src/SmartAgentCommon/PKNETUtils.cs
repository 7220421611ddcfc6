/*
 * Wraps the PKNETLib Envelope to sign byte arrays, files and batches of named buffers, to add
 * timestamps from a timestamp server, to verify signatures and to report signer details as XML.
 * Each public method builds a fresh Envelope, sets options under the string keys below, then calls
 * one Envelope operation, so no state is shared between calls. The file overloads read whole files
 * into memory and delegate to the byte-array overloads. Every catch block rethrows a plain
 * Exception carrying only the original message, so callers see neither the original exception type
 * nor its stack.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using PKNETLib;
using System.Web;

namespace SmartAgentCommon
{
    public class PKNETUtils
    {
        /// <summary>
        /// Option names passed to Envelope.SetOption; the values paired with them are the integer
        /// or string arguments each method receives or fixes.
        /// </summary>
        private const string TSA_URL_KEY = "TSA_URL";
        private const string SIGN_MODE_KEY = "SIGN_MODE";
        private const string ENCODING_KEY = "ENCODING";
        private const string VALID_CRED_FILTER_KEY = "VALID_CRED_FILTER";
        private const string ADD_TIME_STAMP_KEY = "ADD_TIME_STAMP";

        /// <summary>
        /// Signs one buffer with caller-chosen mode, encoding and credential filter; the result
        /// type depends on the encoding option.
        /// </summary>
        public static byte[] sign(byte[] toSign, int signMode, int encoding, int validCredFilter)
        {
            try
            {
                Envelope env = new Envelope();
                env.SetOption(SIGN_MODE_KEY, signMode);
                env.SetOption(ENCODING_KEY, encoding);
                env.SetOption(VALID_CRED_FILTER_KEY, validCredFilter);
                object sourceObject = toSign;
                object signedObject = env.Sign(sourceObject, "");
                // With encoding 0 the Envelope result is cast to string and returned as its UTF-8
                // bytes; any other encoding casts it straight to byte[], and a mismatch throws
                // InvalidCastException, which is rewrapped below.
                if (encoding == 0)
                    return Encoding.UTF8.GetBytes((string) signedObject);
                else
                    return (byte[]) signedObject;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Asks the Envelope to timestamp via AddTimeStampFile and write the output to outputFile;
        /// nothing is returned, and the string toSign is passed as that call's second argument.
        /// </summary>
        public static void addTimeStamp(string toSign, string url, string user, string password, string outputFile)
        {
            try
            {
                Envelope env = new Envelope();
                env.SetOption(SIGN_MODE_KEY, 0);
                // Credentials are embedded in the timestamp server URL itself rather than set as
                // separate options.
                string authURL = getAuthenticatedUrl(url, user, password);
                env.SetOption(TSA_URL_KEY, authURL);
                env.SetOption(ADD_TIME_STAMP_KEY, 1);
                env.AddTimeStampFile(null, toSign, outputFile, null);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Signs with mode 0 and timestamping enabled; ENCODING is not set here, and the result is
        /// always cast to string and returned as UTF-8 bytes.
        /// </summary>
        public static byte[] signWithTimeStamp(byte[] toSign, string url, string user, string password)
        {
            try
            {
                Envelope env = new Envelope();
                env.SetOption(SIGN_MODE_KEY, 0);
                string authURL = getAuthenticatedUrl(url, user, password);
                env.SetOption(TSA_URL_KEY, authURL);
                env.SetOption(ADD_TIME_STAMP_KEY, 1);
                object signedObject = env.Sign(toSign, "");
                return Encoding.UTF8.GetBytes((string) signedObject);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }


        private static string getAuthenticatedUrl(string url, string user, string password)
        {
            bool isHTTPS = url.StartsWith("https://");
            // Replace strips every occurrence of either prefix anywhere in the string, not only at
            // the start.
            string urlClean = url.Replace("http://", "").Replace("https://", "");
            string usr = HttpUtility.UrlEncode(user);
            string pwd = HttpUtility.UrlEncode(password);

            return string.Format("{0}{1}:{2}@{3}", isHTTPS ? "https://" : "http://", usr, pwd, urlClean);
        }

        /// <summary>
        /// Reads the whole input file, signs it through the byte-array overload and overwrites
        /// pathSigned with the result.
        /// </summary>
        public static void sign(string pathToSign, string pathSigned, int signMode, int encoding, int validCredFilter)
        {
            try
            {
                byte[] signed = sign(File.ReadAllBytes(pathToSign), signMode, encoding, validCredFilter);
                File.WriteAllBytes(pathSigned, signed);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Same flow as the first sign overload, but calls SignEx with an explicit signing date
        /// instead of Sign.
        /// </summary>
        public static byte[] sign(byte[] toSign, int signMode, int encoding, DateTime signDate, int validCredFilter)
        {
            try
            {
                Envelope env = new Envelope();
                env.SetOption(SIGN_MODE_KEY, signMode);
                env.SetOption(ENCODING_KEY, encoding);
                env.SetOption(VALID_CRED_FILTER_KEY, validCredFilter);
                object sourceObject = toSign;
                object signedObject = env.SignEx(sourceObject, "", signDate);
                if (encoding == 0)
                    return Encoding.UTF8.GetBytes((string) signedObject);
                else
                    return (byte[]) signedObject;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Signs every buffer of the dictionary within one Envelope transaction and returns the
        /// results under the same keys. An empty dictionary still opens and closes the transaction
        /// and yields an empty result.
        /// </summary>
        public static Dictionary<string, byte[]> sign(Dictionary<string, byte[]> toSign, int signMode, int encoding,
                                                      int validCredFilter)
        {
            try
            {
                var output = new Dictionary<string, byte[]>();
                Envelope env = new Envelope();
                // Start and end bracket all Sign calls on this single Envelope, so every item is
                // signed inside the same transaction.
                env.StartTransaction();

                foreach (var item in toSign)
                {
                    object sourceObject = item.Value;
                    // Options are set again before each item, with the same values for every item.
                    env.SetOption(SIGN_MODE_KEY, signMode);
                    env.SetOption(ENCODING_KEY, encoding);
                    env.SetOption(VALID_CRED_FILTER_KEY, validCredFilter);
                    object signedObject = env.Sign(sourceObject, "");
                    byte[] signedBinAux = encoding == 0 ? Encoding.UTF8.GetBytes((string) signedObject) : (byte[]) signedObject;
                    // Keys come from a dictionary, so they are unique and Add cannot collide.
                    output.Add(item.Key, signedBinAux);
                }

                env.EndTransaction();

                return output;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Verifies signed against data and returns the content that GetBinaryData reports from the
        /// verification result.
        /// </summary>
        public static byte[] verify(byte[] data, byte[] signed)
        {
            try
            {
                var verifyInfo = getVerifyInfo(data, signed);
                return verifyInfo.GetBinaryData();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// An empty pathData means no separate data file: null is passed on as the original data.
        /// The recovered content overwrites pathOriginal.
        /// </summary>
        public static void verify(string pathData, string pathSigned, string pathOriginal)
        {
            try
            {
                byte[] data = string.Empty.Equals(pathData) ? null : File.ReadAllBytes(pathData);
                byte[] signed = File.ReadAllBytes(pathSigned);
                byte[] original = verify(data, signed);
                File.WriteAllBytes(pathOriginal, original);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Extract xml tag containig among others
        /// ISSUER_DN, SUBJECT_DN, FISCAL_CODE, HASH_ALG_OID, SIGNING_TIME
        /// </summary>
        /// <param name="data">original data</param>
        /// <param name="signed">data signed</param>
        /// <returns>xml head containing signers info</returns>
        public static string extractSignersInfoXml(byte[] data, byte[] signed)
        {
            try
            {
                string xmlString = string.Empty;
                var verifyInfo = getVerifyInfo(data, signed);
                // With no signers the method returns the empty string rather than an empty SIGNERS
                // document.
                if (verifyInfo.GetSignerCount() > 0)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    XmlElement xmlSigners = (XmlElement) xmlDoc.AppendChild(xmlDoc.CreateElement("SIGNERS"));
                    // Each signer becomes one SIGNER element with eight child elements in fixed
                    // order, appended under the single SIGNERS root.
                    for (int i = 0; i < verifyInfo.GetSignerCount(); i++)
                    {
                        SignerInfo signerInfo = verifyInfo.GetSigner(i);
                        XmlElement xmlSigner = xmlDoc.CreateElement("SIGNER");
                        XmlNode issuerDN = xmlSigner.AppendChild(xmlDoc.CreateElement("ISSUER_DN"));
                        // Concatenating with "" turns each value into a string, so a null value
                        // becomes empty text instead of throwing.
                        issuerDN.InnerText = "" + signerInfo.GetIssuerDN();
                        XmlNode subjectDN = xmlSigner.AppendChild(xmlDoc.CreateElement("SUBJECT_DN"));
                        subjectDN.InnerText = "" + signerInfo.GetSubjectDN();
                        XmlNode fiscalCode = xmlSigner.AppendChild(xmlDoc.CreateElement("FISCAL_CODE"));
                        fiscalCode.InnerText = "" + signerInfo.GetFiscalCode();
                        XmlNode validStart = xmlSigner.AppendChild(xmlDoc.CreateElement("VALID_START_DATE"));
                        validStart.InnerText = "" + signerInfo.GetValidStartDate();
                        XmlNode validEnd = xmlSigner.AppendChild(xmlDoc.CreateElement("VALID_END_DATE"));
                        validEnd.InnerText = "" + signerInfo.GetValidEndDate();
                        XmlNode certSN = xmlSigner.AppendChild(xmlDoc.CreateElement("CERTIFICATE_SN"));
                        certSN.InnerText = "" + signerInfo.GetCertificateSN();
                        XmlNode hashAlg = xmlSigner.AppendChild(xmlDoc.CreateElement("HASH_ALG_OID"));
                        hashAlg.InnerText = "" + signerInfo.GetHashAlg();
                        XmlNode signDate = xmlSigner.AppendChild(xmlDoc.CreateElement("SIGNING_TIME"));
                        signDate.InnerText = "" + signerInfo.GetSigningTime();
                        xmlSigners.AppendChild(xmlSigner);
                    }
                    // OuterXml serialises the document without an XML declaration, since none was
                    // added.
                    xmlString = xmlDoc.OuterXml;
                }
                return xmlString;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// File overload of the signer report; an empty pathData again means null original data.
        /// </summary>
        public static string extractSignersInfoXml(string pathData, string pathSigned)
        {
            try
            {
                byte[] data = string.Empty.Equals(pathData) ? null : File.ReadAllBytes(pathData);
                byte[] signed = File.ReadAllBytes(pathSigned);
                return extractSignersInfoXml(data, signed);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Shared by verify and extractSignersInfoXml; casts the Envelope.Verify result to
        /// VerifyInfo, which throws InvalidCastException if it is another type.
        /// </summary>
        private static VerifyInfo getVerifyInfo(byte[] originalData, byte[] signed)
        {
            Envelope env = new Envelope();
            return (VerifyInfo) env.Verify(originalData, signed);
        }
    }
}
