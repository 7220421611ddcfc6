/*
 * Requests a PDF receipt for a protocollo from a SOAP service, saves it locally and answers with
 * an XML summary serialized to JSON. SendResponse checks six query parameters and Base64-decodes
 * user and password as UTF-8. callWSRicevutaPdf then configures an MTOM, streamed,
 * transport-secured binding with basic authentication, encrypts the pin via cifraStringa and calls
 * the service. xmlFromOutput either writes the PDF to path when esitoChiamata is "0" or joins the
 * negative outcomes into one error string. Any exception from the call or from building the output
 * becomes a 500 whose message starts with a fixed prefix.
 */
using System;
using System.Net;
using System.IO;
using System.Xml;
using System.ServiceModel;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using SmartAgentCommonCore;
using SmartAgentCommon;
using Newtonsoft.Json;
using ricevutePdf = SmartAgentCommon.ricevutePdf;

namespace SmartAgent
{
    /// <summary>
    /// <para>
    /// Endpoint HTTP per il routing delle richieste al WebService TSRicevutePdf.
    /// </para>
    /// </summary>
    /// <remarks>
    /// <para>
    /// Gestisce le richieste ricevute in ingresso all'endpoint URL configurato, come da richieste http:
    /// <list type="bullet">
    /// <item>
    /// <term>/TSRicevutePdf</term>
    /// <description>Gestisce la chiamata al WebService TSRicevutePdf</description>
    /// </item>
    /// </list>
    /// </para>
    /// </remarks>
    public class WSTSRicevutePdfRouteResolver : BaseRouteResolver, IRouteResolver
    { 
        //Costanti
        private const string PARAMETRO_URI = "uri";
        private const string PARAMETRO_USER = "user";
        private const string PARAMETRO_PASSWORD = "password";
        private const string PARAMETRO_PIN = "pin";
        private const string PARAMETRO_PROTOCOLLO = "protocollo";
        private const string PARAMETRO_PATH = "path";
        private const string ERR_MSG_PARAMETRO_URI_MANCANTE = "Parametro Uri mancante";
        private const string ERR_MSG_PARAMETRO_USER_MANCANTE = "Parametro User mancante";
        private const string ERR_MSG_PARAMETRO_PASSWORD_MANCANTE = "Parametro Password mancante";
        private const string ERR_MSG_PARAMETRO_PIN_MANCANTE = "Parametro Pin mancante";
        private const string ERR_MSG_PARAMETRO_PROTOCOLLO_MANCANTE = "Parametro protocollo mancante";
        private const string ERR_MSG_PARAMETRO_PATH_MANCANTE = "Parametro path mancante";
        private const string ERR_MSG_DEC_USER = "Impossibile decodificare user";
        private const string ERR_MSG_DEC_PASSWORD = "Impossibile decodificare password";
        private const string ERR_MSG_WS_PDF = "Errore nella chiamata al servizio";

        /// <summary>
        /// Restituisce la response creata in base ai parametri si get.
        /// </summary>
        /// <param name="agent">Oggetto SmartAgent</param>
        /// <param name="context">HttpListenerContext</param>
        /// <returns>Response da rendere in uscita</returns>
        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            RouteResolverResponse response = new RouteResolverResponse();

            string uri = context.Request.QueryString.Get(PARAMETRO_URI);
            string user = context.Request.QueryString.Get(PARAMETRO_USER);
            string password = context.Request.QueryString.Get(PARAMETRO_PASSWORD);
            string pin = context.Request.QueryString.Get(PARAMETRO_PIN);
            string protocollo = context.Request.QueryString.Get(PARAMETRO_PROTOCOLLO);
            string path = context.Request.QueryString.Get(PARAMETRO_PATH);

            // Parameters are checked in the order uri, user, password, pin, protocollo, path. The
            // first empty one ends the request with 500 and its own message.
            if (string.IsNullOrEmpty(uri))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_URI_MANCANTE); 
                return response;
            }
            if (string.IsNullOrEmpty(user))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_USER_MANCANTE); 
                return response;
            }
            if (string.IsNullOrEmpty(password))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PASSWORD_MANCANTE);
                return response;
            }
            if (string.IsNullOrEmpty(pin))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PIN_MANCANTE);
                return response;
            }
            if (string.IsNullOrEmpty(protocollo))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PROTOCOLLO_MANCANTE);
                return response;
            }
            if (string.IsNullOrEmpty(path))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATH_MANCANTE);
                return response;
            }

            // user and password arrive Base64-encoded and are decoded as UTF-8; for example,
            // dXNlcg== becomes user. Invalid Base64 throws FormatException, which is reported with
            // a dedicated message. pin is not decoded.
            try
            {
                byte[] bytes = Convert.FromBase64String(user);
                user = System.Text.Encoding.UTF8.GetString(bytes);
            }
            catch (Exception)
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_DEC_USER); 
                return response;
            }

            try
            {
                byte[] bytes = Convert.FromBase64String(password);
                password = System.Text.Encoding.UTF8.GetString(bytes);
            }
            catch (Exception)
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_DEC_PASSWORD); 
                return response;
            }

            // Status is set to OK before the call. If callWSRicevutaPdf or the serialization
            // throws, the catch replaces it with 500 and ERR_MSG_WS_PDF immediately followed by
            // the exception message, with no separator.
            try
            {
                response.Status = (int)HttpStatusCode.OK;
                response.Message = JsonConvert.SerializeObject(callWSRicevutaPdf(uri, user, password, pin, protocollo, path));
            }
            catch (Exception e)
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_WS_PDF + e.Message);
            }

            return response;
        }

        private string callWSRicevutaPdf(string uri, string user, string password, string pin, string protocollo, string path)
        {
            ricevutePdf.datiOutput output = new ricevutePdf.datiOutput();
            ricevutePdf.datiInput input = new ricevutePdf.datiInput();

            try
            {
                // Transport security mode requires an https uri; with another scheme the client
                // setup throws and the request ends with 500.
                BasicHttpBinding binding = new BasicHttpBinding();
                binding.Name = "RicevutaPdf730PortBinding";
                binding.MessageEncoding = WSMessageEncoding.Mtom;
                binding.TransferMode = TransferMode.Streamed;
                binding.Security.Mode = BasicHttpSecurityMode.Transport;

                EndpointAddress endpoint = new EndpointAddress(uri);
                ricevutePdf.RicevutaPdf730Client client = new ricevutePdf.RicevutaPdf730Client(binding, endpoint);


                client.Endpoint.Behaviors.Add(new BasicAuthenticationBehavior(user, password));

                // The handler is added to the process-wide ServicePointManager callback, so it
                // applies to every connection that uses it. It accepts a server certificate only
                // when sslPolicyErrors is None.
                ServicePointManager.ServerCertificateValidationCallback += 
                    delegate(object sender, X509Certificate cert, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
                    {
                        return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                    };

                // The pin is sent RSA-encrypted and Base64-encoded by cifraStringa, while
                // protocollo is sent as given.
                string pinCifrato = cifraStringa(pin);
                input.pinCode = pinCifrato;
                input.protocollo = protocollo;

                output = client.RicevutaPdf(input);
            }
            catch (Exception)
            {
                throw;
            }

            // xmlFromOutput runs outside the try block, so errors while writing the PDF also
            // propagate to SendResponse and are reported as 500.
            return xmlFromOutput(output, path);
        }

        /// <summary>
        /// Restituisce la stringa xml di risposta al ws
        /// </summary>
        private string xmlFromOutput(ricevutePdf.datiOutput output, string path)
        {
            StringWriter stringWriter;
            XmlTextWriter xmlWriter;
            XmlDocument xmlDoc = new XmlDocument();

            stringWriter = new StringWriter();
            xmlWriter = new XmlTextWriter(stringWriter);

            XmlElement root = xmlDoc.CreateElement("esito");
            xmlDoc.AppendChild(root);

            XmlElement child = xmlDoc.CreateElement(string.Empty, "esitoChiamata", string.Empty);
            XmlText text = xmlDoc.CreateTextNode(output.esitoChiamata);
            child.AppendChild(text);
            root.AppendChild(child);

            // Only an esitoChiamata of exactly "0" is treated as success; any other value goes to
            // the error branch. A null esitoChiamata throws NullReferenceException at Equals.
            if (output.esitoChiamata.Equals("0"))
            {
                byte[] pdfBuffer = output.esitiPositivi.dettagliEsito.pdf;

                // Any existing file at path is deleted and then replaced by the PDF bytes. The
                // containing directory is not created, so if it is missing, WriteAllBytes throws
                // and the request fails with 500.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
              
                File.WriteAllBytes(path, pdfBuffer);

                child = xmlDoc.CreateElement(string.Empty, "pathPdf", string.Empty);
                text = xmlDoc.CreateTextNode(path);
                child.AppendChild(text);
                root.AppendChild(child);
            }
            else
            {
                // Negative outcomes are joined as "codice - descrizione" separated by " --- ". For
                // example, entries (E1, Bad pin) and (E2, Not found) give "E1 - Bad pin --- E2 -
                // Not found". A null esitiNegativi array throws on Length.
                ricevutePdf.dettaglioEsitoNegativo[] lista = output.esitiNegativi;
                XmlElement rootErrori = xmlDoc.CreateElement("errori");
                string errori = string.Empty;

                for (int i = 0; i < lista.Length; i++)
                {
                    if (i > 0)
                    {
                        errori += " --- ";
                    }

                    errori += lista[i].codice + " - " + lista[i].descrizione;
                }

                text = xmlDoc.CreateTextNode(errori);
                rootErrori.AppendChild(text);

                root.AppendChild(rootErrori);
            }

            xmlDoc.WriteTo(xmlWriter);
            xmlWriter.Flush();

            return stringWriter.ToString();
        }

        /// <summary>
        /// Converts the string to ASCII bytes, so non-ASCII characters become '?'. It loads a
        /// certificate file from a path relative to the current working directory and encrypts with
        /// its RSA public key using PKCS#1 v1.5 padding (the false argument), returning Base64. The
        /// padding is random, so the same pin yields different output on each call. If the key is
        /// not an RSACryptoServiceProvider, the as-cast gives null and Encrypt throws.
        /// </summary>
        private string cifraStringa(string stringa)
        {
            byte[] messaggio = System.Text.Encoding.ASCII.GetBytes(stringa);
            X509Certificate2 certificatoCF = new X509Certificate2("cert\\SanitelCF.cer");
            
            RSACryptoServiceProvider publicKey = certificatoCF.PublicKey.Key as RSACryptoServiceProvider;
            byte[] messaggioCifrato = publicKey.Encrypt(messaggio, false);

            return Convert.ToBase64String(messaggioCifrato);
        }
    }
}
