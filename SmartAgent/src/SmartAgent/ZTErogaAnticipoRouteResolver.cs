/*
 * Runs one remote SOAP operation with parameters taken from a caller-supplied XML document.
 * SendResponse requires endpoint, username, password, company and xml in the query string and
 * rejects the first missing one with status 500. erogaAnticipo flattens the xml into a
 * name-to-text dictionary through getParametriFromXml. It passes twelve named values, plus the
 * credentials and company, to hftr_fanteroga_Run, then parses the reply and returns the inner XML
 * of its second child node. Any exception, such as a missing name or malformed XML, becomes 500
 * with the exception text appended to ERR_MSG_WS.
 */
using System;
using System.Collections.Generic;
using System.Net;
using SmartAgentCommon;
using System.ServiceModel;
using Newtonsoft.Json;
using SmartAgentCommonCore;
using SmartAgentCommon.ZTErogaAnticipi;

namespace SmartAgent
{
    public class ZTErogaAnticipoRouteResolver : BaseRouteResolver, IRouteResolver
    {
        private const string PARAMETRO_ENDPOINT = "endpoint";
        private const string PARAMETRO_USERNAME = "username";
        private const string PARAMETRO_PASSWORD = "password";
        private const string PARAMETRO_COMPANY = "company";
        private const string PARAMETRO_XML = "xml";
        private const string ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE = "Parametro endpoint mancante";
        private const string ERR_MSG_PARAMETRO_USERNAME = "Parametro username mancante";
        private const string ERR_MSG_PARAMETRO_PASSWORD = "Parametro password mancante";
        private const string ERR_MSG_PARAMETRO_COMPANY = "Parametro company mancante";
        private const string ERR_MSG_PARAMETRO_XML = "Parametro xml mancante";
        private const string ERR_MSG_WS = "Errore chiamata ws";

        public SmartAgentCommon.RouteResolverResponse SendResponse(SmartAgentCommonCore.ISmartAgent agent, HttpListenerContext context)
        {
            SmartAgentCommon.RouteResolverResponse agentResp = new SmartAgentCommon.RouteResolverResponse();

            string endpoint = context.Request.QueryString.Get(PARAMETRO_ENDPOINT);
            string username = context.Request.QueryString.Get(PARAMETRO_USERNAME);
            string password = context.Request.QueryString.Get(PARAMETRO_PASSWORD);
            string company = context.Request.QueryString.Get(PARAMETRO_COMPANY);
            string xml = context.Request.QueryString.Get(PARAMETRO_XML);

            if (string.IsNullOrEmpty(endpoint))
            {
                agentResp.Status = 500;
                agentResp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE);
                return agentResp;
            }

            if (string.IsNullOrEmpty(username))
            {
                agentResp.Status = 500;
                agentResp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_USERNAME);
                return agentResp;
            }

            if (string.IsNullOrEmpty(password))
            {
                agentResp.Status = 500;
                agentResp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PASSWORD);
                return agentResp;
            }

            if (string.IsNullOrEmpty(company))
            {
                agentResp.Status = 500;
                agentResp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_COMPANY);
                return agentResp;
            }
            if (string.IsNullOrEmpty(xml))
            {
                agentResp.Status = 500;
                agentResp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_XML);
                return agentResp;
            }
            // Parsing the xml parameter happens inside this call, so its errors are reported the
            // same way as web-service errors.
            try
            {
                string result = erogaAnticipo(endpoint, username, password, company, xml);
                agentResp.Status = 200;
                agentResp.Message = JsonConvert.SerializeObject(result);
            }
            catch (Exception ex)
            {
                agentResp.Status = 500;
                agentResp.Message = JsonConvert.SerializeObject(ERR_MSG_WS + ex.Message);
            }
            return agentResp;
        }

        public string erogaAnticipo(string endpoint, string username, string password, string company, string xml)
        {
            // Each key read below must be the name of a direct child of the xml root, or the
            // indexer throws KeyNotFoundException. For example, <r><pIDCOMPANY>1</pIDCOMPANY>…</r>
            // supplies pIDCOMPANY as "1", and extra children are ignored.
            Dictionary<string, string> parametri = getParametriFromXml(xml);

            BasicHttpBinding binding = new BasicHttpBinding();
            binding.Name = "ZTBinding";
            EndpointAddress endPointAddress = new EndpointAddress(endpoint);

            hftr_fanterogaWSClient serviceClient = new hftr_fanterogaWSClient(binding, endPointAddress);

            string messaggio = serviceClient.hftr_fanteroga_Run(username, password, company, parametri["pIDCOMPANY"], parametri["pIDEMPLOY"], parametri["pANNO"], parametri["pNRTRASFERTA"], parametri["pCPROWNUM"], parametri["pIMPORTO"], parametri["pIMPORTO2"], parametri["pDIVISA"], parametri["pDATAEROG"], parametri["pMODALITA"], parametri["pVISTATE"], parametri["pNOTE"]);
            // Removing the CDATA markers makes the wrapped content parse as real elements instead
            // of one text node.
            messaggio = messaggio.Replace("<![CDATA[", "").Replace("]]>", "");

            System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
            // With XmlResolver set to null, DTDs and external entities named in the reply are not
            // fetched.
            xdoc.XmlResolver = null;
            xdoc.LoadXml(messaggio);

            // Index 1 is the second child node of the reply's root, and any non-whitespace text or
            // comment nodes count too. With fewer than two children, this line throws and the
            // request gets 500.
            return xdoc.DocumentElement.ChildNodes[1].InnerXml;
        }

        /// <summary>
        /// Maps each direct child of the root to its InnerText. Nested elements contribute only
        /// their concatenated text.
        /// </summary>
        private Dictionary<string, string> getParametriFromXml(string xml)
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();

            System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
            xdoc.XmlResolver = null;
            xdoc.LoadXml(xml);

            foreach (System.Xml.XmlNode row in xdoc.DocumentElement.ChildNodes)
            {
                // Add throws on a repeated element name, so two pNOTE elements make the whole
                // request fail with 500.
                ret.Add(row.Name, row.InnerText);
            }

            return ret;
        }
    }
}
