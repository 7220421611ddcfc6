/*
 * Reports agent status as key/value pairs. SmartAgentInfo supplies five values: local version,
 * remote version, update path, install path and updater service status. GetInfo puts them into a
 * dictionary, and DictionaryToXmlBase64Str turns that into XML and Base64-encodes its UTF-8 text.
 * The result is sent JSON-quoted with status 200. The SettingsManager and SmartAgentInfo built in
 * the constructor are shared by every request handled by this resolver instance, and the first
 * request also records the caller's User-Agent as the agent's owner.
 */
using System;
using SmartAgentCommon;
using System.Net;
using Newtonsoft.Json;
using SmartAgentUpdater;
using System.Xml;
using System.IO;
using System.Text;
using System.ServiceProcess;
using SmartAgentCommonCore;
using System.Collections.Generic;

namespace SmartAgent
{
    public class InfoRouteResolver : BaseRouteResolver, IRouteResolver
    {
        private SettingsManager settingsManager;
        private SmartAgentInfo smartAgentInfo;

        /// <summary>
        /// SmartAgentInfo receives this same SettingsManager, so both fields read one settings
        /// source for the lifetime of the resolver.
        /// </summary>
        public InfoRouteResolver()
        {
            settingsManager = new SettingsManager();
            smartAgentInfo = new SmartAgentInfo(settingsManager);
        }

        public SmartAgentCommon.RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            // The owner is set only while it is still null, so User-Agents of later callers never
            // replace the first one.
            if (agent.owner == null)
                agent.owner = context.Request.UserAgent.ToString();

            SmartAgentCommon.RouteResolverResponse agentResp = new SmartAgentCommon.RouteResolverResponse();

            agentResp.Status = 200;
            // If building the XML fails, the helper returns null and the message becomes the JSON
            // literal null, still with status 200.
            agentResp.Message = JsonConvert.SerializeObject(DictionaryToXmlBase64Str(GetInfo()));

            return agentResp;
        }

        private Dictionary<string, string> GetInfo()
        {
            Dictionary<string, string> ret = new Dictionary<string, string>();

            // Add throws on a duplicate key, so each of these five keys must stay distinct.
            ret.Add("LOCAL_VERSION", smartAgentInfo.GetLocalVersion());
            ret.Add("REMOTE_VERSION", smartAgentInfo.GetRemoteVersion());
            ret.Add("UPDATE_PATH", smartAgentInfo.GetUpdatePath());
            ret.Add("INSTALL_PATH", smartAgentInfo.GetInstallPath());
            ret.Add("UPDATER_SERVICE_STATUS", smartAgentInfo.GetUpdaterServiceStatus());

            return ret;
        }

        /// <summary>
        /// Produces a results element that holds one result element per entry, each with a key and
        /// a value child, preceded by an XML declaration. The text is returned as Base64 of its
        /// UTF-8 bytes, and any exception yields null instead.
        /// </summary>
        private string DictionaryToXmlBase64Str(Dictionary<string, string> info)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                XmlNode element = doc.CreateElement("results");
                doc.AppendChild(element);

                // The declaration is inserted before the root after the root is in place, so it
                // becomes the first node of the document.
                XmlDeclaration docNode = doc.CreateXmlDeclaration("1.0", null, null);
                docNode.Encoding = "UTF-8";
                doc.InsertBefore(docNode, element);

                foreach (string key in info.Keys)
                {
                    XmlNode result = doc.CreateElement("result");

                    XmlNode keyElement = doc.CreateElement("key");
                    keyElement.AppendChild(doc.CreateTextNode(key));
                    result.AppendChild(keyElement);

                    XmlNode valueElement = doc.CreateElement("value");
                    valueElement.AppendChild(doc.CreateTextNode(info[key]));
                    result.AppendChild(valueElement);

                    element.AppendChild(result);
                }

                // Flush pushes the writer's buffered output into the StringWriter; without it the
                // text read below could be incomplete.
                StringWriter sw = new StringWriter();
                XmlWriter xw = XmlWriter.Create(sw);
                doc.WriteTo(xw);
                xw.Flush();

                // The bytes are always UTF-8 before encoding. For example, the text abc becomes
                // YWJj.
                return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(sw.GetStringBuilder().ToString()));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
