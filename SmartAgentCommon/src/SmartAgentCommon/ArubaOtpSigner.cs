/*
 * Builds a SOAP 1.1 envelope whose Body holds a pkcs7sign element with the account fields, the OTP
 * and the base64 document, posts it to input.Url with a WebClient, and reads the reply by local
 * element names only. The path overload reads the whole file and base64-encodes the bytes that the
 * byte overload returns. A reply whose status is not "OK" ends in an exception carrying the
 * service's description.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace SmartAgentCommon
{
    /// <summary>
    /// Client of the remote signing service at ArubaSignerInput.Url: sends the document with the account, the
    /// device and the OTP in a SOAP 1.1 request, and gets back the CAdES (.p7m) envelope.
    /// </summary>
    public class ArubaOtpSigner
    {
        private const string SOAP_NS = "http://schemas.xmlsoap.org/soap/envelope/";

        /// <returns>The signed document in base64.</returns>
        public string Sign(ArubaSignerInput input, string docPath, string otp)
        {
            return Convert.ToBase64String(Sign(input, File.ReadAllBytes(docPath), otp));
        }

        public byte[] Sign(ArubaSignerInput input, byte[] data, string otp)
        {
            XmlDocument request = new XmlDocument();
            XmlElement body = (XmlElement)request.AppendChild(request.CreateElement("soapenv", "Envelope", SOAP_NS))
                                                 .AppendChild(request.CreateElement("soapenv", "Body", SOAP_NS));
            // Created without a namespace, so pkcs7sign and its children go out unqualified,
            // unlike the soapenv elements.
            XmlElement sign = (XmlElement)body.AppendChild(request.CreateElement("pkcs7sign"));
            // Name/value pairs; the row order here is the order of the child elements in the
            // request.
            string[,] fields =
            {
                { "certID", input.CertID }, { "typeHSM", input.TypeHSM }, { "typeOtpAuth", input.TypeOtpAuth },
                { "user", input.User }, { "userPWD", input.UserPwd }, { "otpPwd", otp }, { "transport", input.Transport },
                { "binaryinput", Convert.ToBase64String(data) }
            };
            for (int i = 0; i < fields.GetLength(0); i++)
            {
                // A null setting is sent as an empty element rather than left out.
                sign.AppendChild(request.CreateElement(fields[i, 0])).InnerText = fields[i, 1] ?? "";
            }

            XmlDocument response = new XmlDocument();
            using (WebClient client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                client.Headers["SOAPAction"] = "pkcs7sign";
                // Request and reply are both treated as UTF-8; a transport or HTTP error status
                // surfaces as WebClient's WebException before any status check.
                response.LoadXml(Encoding.UTF8.GetString(client.UploadData(input.Url, Encoding.UTF8.GetBytes(request.OuterXml))));
            }
            // Matching on local-name() ignores whatever prefixes the reply uses; a missing status
            // element gives null, which counts as failure.
            string status = response.SelectSingleNode("//*[local-name()='status']")?.InnerText;
            if (status != "OK")
            {
                throw new Exception("Firma remota non riuscita: " + response.SelectSingleNode("//*[local-name()='description']")?.InnerText);
            }
            // Reached only with status "OK"; with no binaryoutput element, SelectSingleNode
            // returns null and reading InnerText throws.
            return Convert.FromBase64String(response.SelectSingleNode("//*[local-name()='binaryoutput']").InnerText);
        }
    }
}
