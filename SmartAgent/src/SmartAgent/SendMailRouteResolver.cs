/*
 * Sends an email over SMTP, with settings and content taken entirely from the request's query
 * string. SendResponse checks the required parameters one at a time and answers 500 with a
 * JSON-encoded message naming the first one missing. It then fills a System.Web.Mail message with
 * CDO fields for server, port, authentication and SSL, adds the recipients and the
 * semicolon-separated attachments, and sends it. Success returns 200 with the JSON string OK; any
 * exception while building or sending returns 500 with its message.
 */
using System;
using System.Net;
using SmartAgentCommonCore;
using SmartAgentCommon;
using Newtonsoft.Json;
using System.Collections.Specialized;

namespace SmartAgent
{
    public class SendMailRouteResolver : BaseRouteResolver, IRouteResolver
    {
        #region Fields
        const string PRIORITY_HIGH = "HIGH";
        const string PRIORITY_NORMAL = "NORMAL";
        const string PRIORITY_LOW = "LOW";

        const string PARAMETRO_HOST = "host";
        const string PARAMETRO_PORT = "port";
        const string PARAMETRO_FROM = "from";
        const string PARAMETRO_TO = "to";
        const string PARAMETRO_SUBJECT = "subject";
        const string PARAMETRO_PRIORITY = "priority";
        const string PARAMETRO_BODY = "body";
        const string PARAMETRO_PATH_ALLEGATI = "attachment_paths";
        const string PARAMETRO_REPLY_TO = "reply_to";
        const string PARAMETRO_SSL = "ssl";
        const string PARAMETRO_USERNAME = "username";
        const string PARAMETRO_PASSWORD = "password";

        const string ERR_MSG_PARAMETRO_HOST_MANCANTE = "Parametro HOST mancante";
        const string ERR_MSG_PARAMETRO_PORT_MANCANTE = "Parametro PORT mancante";
        const string ERR_MSG_PARAMETRO_SSL_MANCANTE =  "Parametro SSL mancante";
        const string ERR_MSG_PARAMETRO_FROM_MANCANTE = "Parametro FROM mancante";
        const string ERR_MSG_PARAMETRO_TO_MANCANTE = "Parametro TO mancante";
        const string ERR_MSG_PARAMETRO_SUBJECT_MANCANTE = "Parametro SUBJECT mancante";
        const string ERR_MSG_PARAMETRO_PRIORITY_MANCANTE = "Parametro PRIORITY mancante";
        const string ERR_MSG_PARAMETRO_BODY_MANCANTE = "Parametro BODY mancante";
        const string ERR_MSG_PARAMETRO_PATH_ALLEGATI_MANCANTE = "Parametro PATH_ALLEGATI mancante";

        #endregion

        #region Public Methods

        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            RouteResolverResponse routeResolverResponse = new RouteResolverResponse();

            NameValueCollection parameters = RouteHelper.ParseQueryString(context); 

            string host = parameters.Get(PARAMETRO_HOST);
            // A missing or non-numeric port becomes 0, which is rejected below as missing.
            int port; if (!int.TryParse(parameters.Get(PARAMETRO_PORT), out port)) port = 0;
            // ssl falls back to 0 when absent or non-numeric; the SSL field set later also checks
            // whether the parameter was present at all.
            int ssl; if (!int.TryParse( parameters.Get(PARAMETRO_SSL), out ssl)) ssl = 0;
            String from = parameters.Get(PARAMETRO_FROM);
            String to = parameters.Get(PARAMETRO_TO);
            String subject = parameters.Get(PARAMETRO_SUBJECT);
            string replyto = parameters.Get(PARAMETRO_REPLY_TO);
            String priority = parameters.Get(PARAMETRO_PRIORITY);
            String body = parameters.Get(PARAMETRO_BODY);
            String attachments = parameters.Get(PARAMETRO_PATH_ALLEGATI);
            String username = parameters.Get(PARAMETRO_USERNAME);
            String password = parameters.Get(PARAMETRO_PASSWORD);
            
            // Checks run in the order from, to, attachment_paths, subject, priority, body, host,
            // port, and only the first failure is reported; attachments are therefore required,
            // while reply_to, ssl, username and password are optional.
            if (String.IsNullOrEmpty(from))
            {
                routeResolverResponse.Status = 500;
                routeResolverResponse.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_FROM_MANCANTE);
                return routeResolverResponse;
            }

            if (String.IsNullOrEmpty(to))
            {
                routeResolverResponse.Status = 500;
                routeResolverResponse.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_TO_MANCANTE);
                return routeResolverResponse;
            }

            if (String.IsNullOrEmpty(attachments))
            {
                routeResolverResponse.Status = 500;
                routeResolverResponse.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATH_ALLEGATI_MANCANTE);
                return routeResolverResponse;
            }

            if (String.IsNullOrEmpty(subject))
            {
                routeResolverResponse.Status = 500;
                routeResolverResponse.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_SUBJECT_MANCANTE);
                return routeResolverResponse;
            }

            if (String.IsNullOrEmpty(priority))
            {
                routeResolverResponse.Status = 500;
                routeResolverResponse.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PRIORITY_MANCANTE);
                return routeResolverResponse;
            }
            if (String.IsNullOrEmpty(body))
            {
                routeResolverResponse.Status = 500;
                routeResolverResponse.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_BODY_MANCANTE);
                return routeResolverResponse;
            }
            if (String.IsNullOrEmpty(host))
            {
                routeResolverResponse.Status = 500;
                routeResolverResponse.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_HOST_MANCANTE);
                return routeResolverResponse;
            }
            if (port == 0)
            { 
                routeResolverResponse.Status = 500;
                routeResolverResponse.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PORT_MANCANTE);
                return routeResolverResponse;
            }

            try
            {              
                string[] tos = to.Split(';');
                string[] allegati = attachments.Split(';');

                System.Web.Mail.MailMessage mailMessage = new System.Web.Mail.MailMessage();

                mailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpserver", host);     //parametri connessione SMTP
                mailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpserverport", port);
                // In CDO, sendusing 2 means sending through the network SMTP server set above,
                // rather than through a local pickup directory.
                mailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendusing", "2");

                // Basic authentication (value 1) is requested on every send, with the username and
                // password passed as received, or null when they are absent.
                mailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpauthenticate", "1");
                mailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendusername", username);
                mailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendpassword", password);
                // SSL stays on unless the caller sends ssl=0.
                mailMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpusessl", ssl == 0 && parameters.Get(PARAMETRO_SSL) != null ? "false" : "true");

                mailMessage.From = from;
                // The raw to string is used, so several addresses stay in their
                // semicolon-separated form.
                mailMessage.To = to;
                mailMessage.Subject = subject;
                mailMessage.BodyFormat = System.Web.Mail.MailFormat.Text;
                mailMessage.Body = body;

                // Matching ignores case, so "low" maps to Low; any unrecognised value falls back
                // to Normal instead of failing.
                switch (priority.ToUpper())
                {
                    case PRIORITY_HIGH:
                        mailMessage.Priority = System.Web.Mail.MailPriority.High;
                        break;

                    case PRIORITY_NORMAL:
                        mailMessage.Priority = System.Web.Mail.MailPriority.Normal;
                        break;

                    case PRIORITY_LOW:
                        mailMessage.Priority = System.Web.Mail.MailPriority.Low;
                        break;
                    default:
                        mailMessage.Priority = System.Web.Mail.MailPriority.Normal;
                        break;
                }

                // For "a.pdf;b.pdf", two attachments are added; an exception from MailAttachment
                // for any entry ends in the catch as a 500.
                foreach (string allegato in allegati)
                {
                    mailMessage.Attachments.Add(new System.Web.Mail.MailAttachment(allegato));
                }

                if (!String.IsNullOrEmpty(replyto))
                {
                    string[] replyList = replyto.Split(';');

                    // Only the first address of a semicolon-separated reply_to list is used; for
                    // example, "x;y" sets Reply-To to x.
                    mailMessage.Headers.Add("Reply-To", replyList[0]);
                }

                // SmtpMail.SmtpServer is static, so this host:port value is shared by the whole
                // process.
                System.Web.Mail.SmtpMail.SmtpServer = host + ":" + port.ToString();
                System.Web.Mail.SmtpMail.Send(mailMessage);

                routeResolverResponse.Status = 200;
                routeResolverResponse.Message = JsonConvert.SerializeObject("OK");
            }

            catch (Exception ex)
            {
                routeResolverResponse.Status = 500;
                routeResolverResponse.Message = JsonConvert.SerializeObject(ex.Message);
            }

            return routeResolverResponse;
        }

        #endregion
    }
}
