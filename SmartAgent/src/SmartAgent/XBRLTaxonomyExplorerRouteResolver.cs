/*
 * Lists the item and tuple elements declared by an XBRL taxonomy schema and writes them to a text
 * file next to the schema. createFakeXml writes a small instance document from a template that
 * references the given .xsd, retrieveTaxonomyList loads it with XbrlDocument and walks every
 * fragment, schema and element, and deleteFakeXml removes the instance afterwards. The response
 * carries the JSON-serialized path of the list file, or a 500 with the logged exception message.
 */
using System;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using SmartAgentCommon;
using SmartAgentCommonCore;
using System.Reflection;
using System.Xml.Linq;
using System.Linq;
using System.Collections.Generic;
using System.Configuration;
using JeffFerguson.Gepsio;
using System.Text;
using SmartAgentUtils = SmartAgentCommon.SmartAgentUtils;

namespace SmartAgent
{
    /// <summary>
    /// Endpoint HTTP per l'esplorazione dei codici definiti in una taxonomy XBRL.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Gestisce le richieste ricevute in ingresso all'endpoint URL configurato, come da richieste http:
    /// <list type="bullet">
    /// <item>
    /// <term>/XBRLTaxonomyExplorer</term>
    /// <description>Legge la taxonomy partendo dal file xsd e restituisce il path del file con l'elenco dei codici</description>
    /// </item>
    /// </list>
    /// </para>
    /// </remarks>
    public class XBRLTaxonomyExplorerRouteResolver : BaseRouteResolver, IRouteResolver
    {
        private const string PARAMETRO_PATH_XSD = "PATH_XSD";
        private const string ERR_MSG_PARAMETRO_PATH_XSD_MANCANTE = "Parametro PATH_XSD mancante";
        private const string CONFIG_KEY_PATH_CONFIG = "PathConfig";
        private const string XML_TEMPLATE = "xbrl_example.xml";

        /// <summary>
        /// Restituisce la RouteResolverResponse creata in base ai parametri si get.
        /// </summary>
        /// <param name="agent">Oggetto SmartAgent</param>
        /// <param name="context">HttpListenerContext</param>
        /// <returns>Response da rendere in uscita</returns>
        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            RouteResolverResponse response = new RouteResolverResponse();
            string pathXsd = context.Request.QueryString.Get(PARAMETRO_PATH_XSD);

            if (string.IsNullOrEmpty(pathXsd))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATH_XSD_MANCANTE);
                return response;
            }

            try
            {
                // The temporary instance is deleted only if retrieveTaxonomyList returns normally;
                // if loading throws, the .test.xml file remains beside the schema.
                string pathXml = createFakeXml(pathXsd);
                List<string> elements = retrieveTaxonomyList(pathXml);
                deleteFakeXml(pathXml);

                // For PATH_XSD C:\tax\a.xsd the list goes to C:\tax\a.xsd.elements.txt with one
                // element per line, overwriting any earlier file.
                string filePathElements = pathXsd + ".elements.txt";
                File.WriteAllLines(filePathElements, elements.ToArray());

                response.Message = JsonConvert.SerializeObject(filePathElements);
                response.Status = (int)HttpStatusCode.OK;
            }
            catch (Exception ex)
            {
                SmartAgentUtils.Instance.WriteLog("XBRLTaxonomyExplorerRouteResolver: " + ex.Message, agent.LogType);
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ex.Message);
            }

            return response;
        }

        private string createFakeXml(string pathXsd)
        {
            // The template is read from the entry assembly folder, then the folder named by the
            // PathConfig setting, then templates. Only the schema's file name, not its full path,
            // replaces #path_xsd#, and the instance is written in the schema's own folder, e.g.
            // a.xsd.test.xml beside a.xsd.
            string path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + Path.DirectorySeparatorChar
                + ConfigurationManager.AppSettings[CONFIG_KEY_PATH_CONFIG] + Path.DirectorySeparatorChar;
            string pathXmlOutput = pathXsd + ".test.xml";
            string xml = Encoding.UTF8.GetString(File.ReadAllBytes(path + "templates" + Path.DirectorySeparatorChar + XML_TEMPLATE));
            xml = xml.Replace("#path_xsd#", Path.GetFileName(pathXsd));

            File.WriteAllBytes(pathXmlOutput, Encoding.UTF8.GetBytes(xml));

            return pathXmlOutput;
        }

        private void deleteFakeXml(string pathXml)
        {
            if (File.Exists(pathXml))
            {
                File.Delete(pathXml);
            }
        }

        private List<string> retrieveTaxonomyList(string pathXml)
        {
            List<string> xbrlElements = new List<string>();

            XbrlDocument xbrl = new XbrlDocument();
            xbrl.Load(pathXml);
            foreach(var xbrlFragment in xbrl.XbrlFragments)
            {
                foreach (var xbrlSchema in xbrlFragment.Schemas)
                {
                    foreach (var element in xbrlSchema.Elements)
                    {
                        // Keeps elements whose substitution group text is ITEM or TUPLE, ignoring
                        // case. Each becomes one space-separated line: name, 1 or 0 for abstract,
                        // 1 or 0 for tuple, the part of Id before the first underscore (the whole
                        // Id if it has none), and the target namespace. For example, Id
                        // ifrs_Assets for a non-abstract item gives "Assets 0 0 ifrs" followed by
                        // the namespace.
                        if (element.SubstitutionGroup.ToString().ToUpper().Equals("ITEM") || element.SubstitutionGroup.ToString().ToUpper().Equals("TUPLE"))
                        {
                            int isAbstract = element.IsAbstract == true ? 1 : 0;
                            int isTuple = element.SubstitutionGroup.ToString().ToUpper().Equals("TUPLE") ? 1 : 0;
                            string nameSpaceId = element.Id.Split('_')[0];
                            xbrlElements.Add(element.Name + " " + isAbstract + " " + isTuple + " " + nameSpaceId + " " + element.Schema.TargetNamespace);
                        }
                    }
                }
            }

            return xbrlElements;
        }
    }
}
