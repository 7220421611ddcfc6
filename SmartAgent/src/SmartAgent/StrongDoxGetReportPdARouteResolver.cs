/*
 * Fetches PdA reports from a SOAP service through RepositoryServiceClient and saves them as XML at
 * a caller-given path. SendResponse checks six query-string parameters in a fixed order and stops
 * at the first bad one with status 500. It then builds a WS-HTTP binding that uses TLS transport
 * plus username message credentials, and calls getReportPdA. createResponse builds a root XML
 * document from the outcome. On success it writes the file at pathRisposta and returns an empty
 * string, so a 200 reply carries only "" and the data must be read from the file. On failure the
 * error XML is returned in the reply itself.
 */
using System;
using System.Net;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.IO;

using SmartAgentCommon;
using SmartAgentCommon.QuatevioServiceReference;
using SdC_ConservazioneSDK.SdC;
using SdC_ConservazioneSDK.SdCInput;
using Newtonsoft.Json;
using SmartAgentCommonCore;


namespace SmartAgent
{
    public class StrongDoxGetReportPdARouteResolver : BaseRouteResolver, IRouteResolver
    {
        private const string PARAMETRO_ENDPOINT = "endpoint";
        private const string PARAMETRO_USER = "user";
        private const string PARAMETRO_PASSWORD = "password";
        private const string PARAMETRO_ID_SETUP = "idSetup";
        private const string PARAMETRO_ID_AZIENDA = "idAzienda";
        private const string PARAMETRO_PATH_RISPOSTA = "pathRisposta";
        private const string ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE = "Parametro endpoint mancante";
        private const string ERR_MSG_PARAMETRO_USER_MANCANTE = "Parametro user mancante";
        private const string ERR_MSG_PARAMETRO_PASSWORD_MANCANTE = "Parametro password mancante";
        private const string ERR_MSG_PARAMETRO_ID_SETUP_MANCANTE = "Parametro idSetup mancante";
        private const string ERR_MSG_PARAMETRO_ID_AZIENDA_MANCANTE = "Parametro idAzienda mancante";
        private const string ERR_MSG_PARAMETRO_PATH_RISPOSTA_MANCANTE = "Parametro pathRisposta mancante";
        private const string ERR_MSG_WS = "Errore su ws";

        public SmartAgentCommon.RouteResolverResponse SendResponse(SmartAgentCommonCore.ISmartAgent agent, HttpListenerContext context)
        {
            string endpoint = context.Request.QueryString.Get(PARAMETRO_ENDPOINT);
            string username = context.Request.QueryString.Get(PARAMETRO_USER);
            string password = context.Request.QueryString.Get(PARAMETRO_PASSWORD);
            string codEnte = context.Request.QueryString.Get(PARAMETRO_ID_SETUP);
            // TryParse sets codAzienda to 0 when idAzienda is missing or not a number, overwriting
            // the initial 1. The later <= 0 check then rejects it, so idAzienda=abc gives 0 and
            // the idAzienda error.
            int codAzienda = 1;
            Int32.TryParse(context.Request.QueryString.Get(PARAMETRO_ID_AZIENDA), out codAzienda);
            string pathRisposta = context.Request.QueryString.Get(PARAMETRO_PATH_RISPOSTA);

            // Trimming makes whitespace-only values count as missing. pathRisposta is not trimmed,
            // so for it only null or empty is rejected.
            endpoint = (endpoint ?? string.Empty).Trim();
            username = (username ?? string.Empty).Trim();
            password = (password ?? string.Empty).Trim();
            codEnte = (codEnte ?? string.Empty).Trim();

            SmartAgentCommon.RouteResolverResponse agentResp = new SmartAgentCommon.RouteResolverResponse();

            if (string.IsNullOrEmpty(endpoint))
            {
                agentResp.Status = 500;
                agentResp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE);
                return agentResp;
            }
            else if (string.IsNullOrEmpty(username))
            {
                agentResp.Status = 500;
                agentResp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_USER_MANCANTE);
                return agentResp;
            }
            else if (string.IsNullOrEmpty(password))
            {
                agentResp.Status = 500;
                agentResp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PASSWORD_MANCANTE);
                return agentResp;
            }
            else if (string.IsNullOrEmpty(codEnte))
            {
                agentResp.Status = 500;
                agentResp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_ID_SETUP_MANCANTE);
                return agentResp;
            }
            else if (codAzienda <= 0)
            {
                agentResp.Status = 500;
                agentResp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_ID_AZIENDA_MANCANTE);
                return agentResp;
            }
            else if (string.IsNullOrEmpty(pathRisposta))
            {
                agentResp.Status = 500;
                agentResp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATH_RISPOSTA_MANCANTE);
                return agentResp;
            }
            else
            {
                EndpointAddress endPointAddress = new EndpointAddress(endpoint);

                // TransportWithMessageCredential needs an https endpoint. TLS protects the
                // channel, and the username and password travel in the SOAP message security
                // header.
                System.ServiceModel.WSHttpBinding binding = new System.ServiceModel.WSHttpBinding(SecurityMode.TransportWithMessageCredential);
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
                binding.Security.Message.ClientCredentialType = MessageCredentialType.UserName;
                // All four timeouts are ten minutes (0 hours, 10 minutes, 0 seconds).
                binding.OpenTimeout = new TimeSpan(0, 10, 0);
                binding.CloseTimeout = new TimeSpan(0, 10, 0);
                binding.SendTimeout = new TimeSpan(0, 10, 0);
                binding.ReceiveTimeout = new TimeSpan(0, 10, 0);

                RepositoryServiceClient client = new RepositoryServiceClient(binding, endPointAddress);
                client.ClientCredentials.UserName.UserName = username;
                client.ClientCredentials.UserName.Password = password;
                // ChainTrust accepts the service certificate only when it chains to a root trusted
                // on this machine.
                client.ClientCredentials.ServiceCertificate.Authentication.CertificateValidationMode = System.ServiceModel.Security.X509CertificateValidationMode.ChainTrust;


                // The request parameter object is sent with its default values, and no field is
                // set here.
                ReportPdARequestParam param = new ReportPdARequestParam();

                try
                {
                    // Exceptions from the remote call and from writing the response file both land
                    // in the catch below, so a file-system failure is reported like a service
                    // error.
                    ReportPdASdC[] reports = client.getReportPdA(codEnte, codAzienda, param);

                    string result = createResponse(true, reports, null, pathRisposta);

                    agentResp.Status = 200;
                    agentResp.Message = JsonConvert.SerializeObject(result);
                }
                catch (Exception ex)
                {
                    // pathRisposta is not passed here, so no file is written and the error XML
                    // travels in the reply with status 400.
                    string result = createResponse(false, null, ex.Message);

                    agentResp.Status = 400;
                    agentResp.Message = JsonConvert.SerializeObject(result);
                }
            }

            return agentResp;
        }

        /// <summary>
        /// Serializes the reports or the error message under a root element. When ok is true, the
        /// XML goes to pathRisposta and an empty string is returned; otherwise the XML text itself
        /// is returned.
        /// </summary>
        private string createResponse(bool ok, ReportPdASdC[] report, string errorMessage = "", string pathRisposta = "")
        {
            string testoXml = string.Empty;

            StringWriter swElenco = new StringWriter();
            // XmlTextWriter with default settings writes the document into swElenco without
            // indentation.
            XmlTextWriter xmlElenco = new XmlTextWriter(swElenco);

            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("root");
            doc.AppendChild(root);

            if (ok == true)
            {
                // The report element is always added on success, so an empty array still yields an
                // empty report element.
                XmlElement rootReport = doc.CreateElement(string.Empty, "report", string.Empty);
                root.AppendChild(rootReport);

                if (report.Length > 0)
                {
                    XmlElement rowXMLReport;
                    foreach (ReportPdASdC item in report)
                    {
                        rowXMLReport = doc.CreateElement(string.Empty, "reportElement", string.Empty);
                        rootReport.AppendChild(rowXMLReport);

                        XmlElement reportElement = doc.CreateElement(string.Empty, "AnnoRiferimento", string.Empty);
                        XmlText reportText = doc.CreateTextNode(item.AnnoRiferimentoDoc.ToString());
                        reportElement.AppendChild(reportText);
                        rowXMLReport.AppendChild(reportElement);

                        reportElement = doc.CreateElement(string.Empty, "Data", string.Empty);
                        // The / in the format is the current culture's date separator, so this
                        // text can differ between machines with different regional settings.
                        reportText = doc.CreateTextNode(item.Data.ToString("dd/MM/yyyy"));
                        reportElement.AppendChild(reportText);
                        rowXMLReport.AppendChild(reportElement);

                        reportElement = doc.CreateElement(string.Empty, "DimensioneKB", string.Empty);
                        reportText = doc.CreateTextNode(item.DimensioneKB.ToString());
                        reportElement.AppendChild(reportText);
                        rowXMLReport.AppendChild(reportElement);

                        reportElement = doc.CreateElement(string.Empty, "IdTipologia", string.Empty);
                        reportText = doc.CreateTextNode(item.IdTipologia.ToString());
                        reportElement.AppendChild(reportText);
                        rowXMLReport.AppendChild(reportElement);

                        reportElement = doc.CreateElement(string.Empty, "Tipologia", string.Empty);
                        reportText = doc.CreateTextNode(item.Tipologia);
                        reportElement.AppendChild(reportText);
                        rowXMLReport.AppendChild(reportElement);
                    }
                }
            }
            else
            {
                XmlElement errorElement = doc.CreateElement(string.Empty, "MessaggioErrore", string.Empty);
                XmlText reportText = doc.CreateTextNode(errorMessage);
                errorElement.AppendChild(reportText);
                root.AppendChild(errorElement);
            }

            doc.WriteTo(xmlElenco);

            xmlElenco.Flush();

            testoXml = swElenco.ToString();

            if (ok == true)
            {
                // Any earlier file at this path is removed first, so the file holds only this
                // call's result.
                if (File.Exists(pathRisposta))
                {
                    File.Delete(pathRisposta);
                }

                File.WriteAllText(pathRisposta, testoXml);
                // The text is cleared so the caller receives an empty string on success, and the
                // XML exists only in the file.
                testoXml = string.Empty;
            }

            return testoXml;
        }
    }
}
