/*
 * Applies an XSLT stylesheet to an XML file and writes the HTML result next to the XML, under the
 * same base name. SendResponse validates the two paths, derives the output path, then loads and
 * runs the transform. It returns 200 with "OK" or 500 with the exception message, both
 * JSON-serialized. Nothing is returned except that status, so callers find the result by the
 * derived path.
 */
using Newtonsoft.Json;
using SmartAgentCommon;
using SmartAgentCommonCore;
using System;
using System.IO;
using System.Xml.Xsl;

namespace SmartAgent
{
    /// <summary>
    /// Declares only constants; each request is handled with locals and the files on disk.
    /// </summary>
    public class XmlToHtmlRouteResolver : BaseRouteResolver, IRouteResolver
    {
        private const string PARAMETRO_PATH_XML = "path_xml";

        private const string PARAMETRO_PATH_XSL = "path_xsl";

        private const string PARAMETRO_PATH_PDF = "path_pdf";

        private const string ERR_MSG_PARAMETRO_PATH_XML_MANCANTE = "Parametro path_xml mancante";

        private const string ERR_MSG_PARAMETRO_PATH_XSL_MANCANTE = "Parametro path_xsl mancante";

        private const string ERR_MSG_PARAMETRO_PATH_PDF_MANCANTE = "Parametro path_pdf mancante";

        public RouteResolverResponse SendResponse(ISmartAgent agent, System.Net.HttpListenerContext context)
        {
            string processOutput = string.Empty;
            RouteResolverResponse resp = new RouteResolverResponse();
            string pathXml = context.Request.QueryString.Get(PARAMETRO_PATH_XML);

            string pathXsl = context.Request.QueryString.Get(PARAMETRO_PATH_XSL);
            
            // Only the first missing path is reported, because each check returns at once.
            if (string.IsNullOrEmpty(pathXml))
            {
                resp.Status = 500;
                resp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATH_XML_MANCANTE);
                return resp;
            }

            if (string.IsNullOrEmpty(pathXsl))
            {
                resp.Status = 500;
                resp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATH_XSL_MANCANTE);
                return resp;
            }
                        
            try
            {
                // The extension is replaced with .html in the XML's folder, e.g. C:\dati\a.xml
                // produces C:\dati\a.html, and an existing file at that path is overwritten.
                string pathHtml = System.IO.Path.GetDirectoryName(pathXml) + Path.DirectorySeparatorChar + System.IO.Path.GetFileNameWithoutExtension(pathXml) + ".html";
                XslCompiledTransform myXslTrans = new XslCompiledTransform();

                // The stylesheet is compiled on every request, and a malformed stylesheet throws
                // here, which becomes a 500 carrying its message.
                myXslTrans.Load(pathXsl);                                
                myXslTrans.Transform(pathXml, pathHtml);

                resp.Status = 200;
                resp.Message = JsonConvert.SerializeObject("OK");
            }
            catch(Exception e)
            {
                resp.Status = 500;
                resp.Message = JsonConvert.SerializeObject(e.Message);
            }

            return resp;
        }
    }
}
