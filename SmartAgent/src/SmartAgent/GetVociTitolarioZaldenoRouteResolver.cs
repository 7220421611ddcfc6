/*
 * Forwards a request for titolario entries, identified by titolo and classe, to a SOAP service
 * through the DOCAREAproto client and returns the outcome as an XML string serialized to JSON.
 * SendResponse checks five query parameters and calls doGetVociTitolario, which turns both the
 * service reply and any call exception into a VociTitolarioRet. generaXmlDaRisposta then renders
 * that object as XML. Afterwards saveSoapMessages copies request.log and response.log from the
 * system temp folder into path_temp. Once validation passes, the HTTP status is 200 even when the
 * service call failed; the failure appears inside the XML as codiceErrore and descrizioneErrore.
 */
using System;
using System.Net;
using System.IO;
using System.Xml;
using SmartAgentCommonCore;
using SmartAgentCommon;
using SmartAgentCommon.ZaldenoReference;

using Newtonsoft.Json;

namespace SmartAgent
{
    /// <summary>
    /// <para>
    /// Endpoint HTTP per il routing delle richieste al WebService Zaldeno.
    /// </para>
    /// </summary>
    /// <remarks>
    /// <para>
    /// Gestisce le richieste ricevute in ingresso all'endpoint URL configurato, come da richieste http:
    /// <list type="bullet">
    /// <item>
    /// <term>/GetVociTitolario</term>
    /// <description>effettua la chiamata al ws gettitolario</description>
    /// </item>
    /// </list>
    /// </para>
    /// </remarks>
    public class GetVociTitolarioZaldenoRouteResolver : BaseRouteResolver, IRouteResolver
    {
        //Costanti
        private const string PARAMETRO_ENDPOINT = "endpoint";
        private const string PARAMETRO_TITOLO = "titolo";
        private const string PARAMETRO_CLASSE = "classe";
        private const string PARAMETRO_TOKEN_DST = "token_dst";
        private const string PARAMETRO_PATH_TEMP = "path_temp";
        private const string ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE = "Parametro endpoint mancante";
        private const string ERR_MSG_PARAMETRO_TITOLO_MANCANTE = "Parametro titolo mancante";
        private const string ERR_MSG_PARAMETRO_CLASSE_MANCANTE = "Parametro classe mancante";
        private const string ERR_MSG_PARAMETRO_TOKEN_DST_MANCANTE = "Parametro token dst mancante";
        private const string ERR_MSG_PARAMETRO_PATH_TEMP_MANCANTE = "Parametro path_temp mancante";
        private const string ERR_MSG_WS = "Errore su ws";

        /// <summary>
        /// Restituisce la response creata in base ai parametri si get.
        /// </summary>
        /// <param name="agent">Oggetto SmartAgent</param>
        /// <param name="context">HttpListenerContext</param>
        /// <returns>Response da rendere in uscita</returns>
        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            RouteResolverResponse response = new RouteResolverResponse();
            string endpoint = context.Request.QueryString.Get(PARAMETRO_ENDPOINT);
            int titolo;
            // titolo and classe must parse as Int32. A missing, empty or non-numeric value makes
            // TryParse return false and triggers the "missing" error below, so titolo=abc is
            // reported the same way as no titolo at all.
            bool titoloPresente = int.TryParse(context.Request.QueryString.Get(PARAMETRO_TITOLO), out titolo);
            int classe;
            bool classePresente = int.TryParse(context.Request.QueryString.Get(PARAMETRO_CLASSE), out classe);
            string token_dst = context.Request.QueryString.Get(PARAMETRO_TOKEN_DST);
            string path_temp = context.Request.QueryString.Get(PARAMETRO_PATH_TEMP);

            string strXmlResponse = string.Empty;

            // Checks run in a fixed order and the first failure wins. Each failure returns 500
            // with a JSON-serialized message before the service is contacted.
            if (string.IsNullOrEmpty(endpoint))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_ENDPOINT_MANCANTE);
                return response;
            }

            if (!titoloPresente)
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_TITOLO_MANCANTE);
                return response;
            }

            if (!classePresente)
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_CLASSE_MANCANTE);
                return response;
            }

            if (string.IsNullOrEmpty(token_dst))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_TOKEN_DST_MANCANTE);
                return response;
            }

            if (string.IsNullOrEmpty(path_temp))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATH_TEMP_MANCANTE);
                return response;
            }
            
            // recupero voci titolario
            strXmlResponse = doGetVociTitolario(endpoint, titolo, classe, token_dst);

            //salvo i messaggi di request e response
            saveSoapMessages(path_temp);

            // The status is OK whatever the service returned, so callers must read codiceErrore
            // and descrizioneErrore in the XML to detect failures.
            response.Status = (int)HttpStatusCode.OK;
            response.Message = JsonConvert.SerializeObject(strXmlResponse);

            return response;
        }

        /// <summary>
        /// esegue la chiamata al gettitolario e restituisce la stringa xml
        /// </summary>
        /// <param name="endpoint"></param>
        /// <param name="titolo"></param>
        /// <param name="classe"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        private string doGetVociTitolario(string endpoint, int titolo, int classe, string token)
        {

            DOCAREAproto wsZaldenoClient = new DOCAREAproto(endpoint);
            VociTitolarioRet vociTitolarioRet = new VociTitolarioRet();

            // An exception from the call is replaced by a newly constructed VociTitolarioRet that
            // carries only the exception message in strErrString. generaXmlDaRisposta therefore
            // always receives an object; its other fields keep whatever the constructor sets.
            try
            {
                vociTitolarioRet = wsZaldenoClient.GetVociTitolario(titolo, classe, token);
            }
            catch (Exception ex)
            {
                vociTitolarioRet = new VociTitolarioRet();
                vociTitolarioRet.strErrString = ex.Message;
            }

            return generaXmlDaRisposta(vociTitolarioRet);
        }

        /// <summary>
        /// genero la stringa xml da restituire partendo dall'oggetto VociTitolarioRet
        /// </summary>
        /// <param name="vociTitolarioRet"></param>
        /// <returns></returns>
        private string generaXmlDaRisposta(VociTitolarioRet vociTitolarioRet)
        {
            // Builds a root element containing Count, a Voci list of Voce entries (Titolo, Classe,
            // Sottoclasse, Descrizione), codiceErrore and descrizioneErrore, in that order. It
            // then writes the document through an XmlTextWriter into a string. For example, one
            // entry 1/2/3 yields root/Voci/Voce/Titolo = 1, Classe = 2 and Sottoclasse = 3.
            StringWriter stringWriter;
            XmlTextWriter xmlWriter;
            XmlDocument xmlDoc = new XmlDocument();

            /* creo root */
            stringWriter = new StringWriter();
            xmlWriter = new XmlTextWriter(stringWriter);

            XmlElement root = xmlDoc.CreateElement("root");
            xmlDoc.AppendChild(root);

            /* campi */
            XmlElement child = xmlDoc.CreateElement(string.Empty, "Count", string.Empty);
            // Count is copied from the reply as given, not computed from the length of Voci.
            XmlText text = xmlDoc.CreateTextNode(vociTitolarioRet.Count.ToString());
            child.AppendChild(text);
            root.AppendChild(child);

            /* lista */
            XmlElement childRoot = xmlDoc.CreateElement(string.Empty, "Voci", string.Empty);
            XmlElement voce = null;
            // A null Voci array is treated as empty, so the Voci element is still emitted with no
            // Voce children.
            foreach (VoceTitolario voceTitolario in vociTitolarioRet.Voci ?? new VoceTitolario[0])
            {
                voce = xmlDoc.CreateElement(string.Empty, "Voce", string.Empty);
                child = xmlDoc.CreateElement(string.Empty, "Titolo", string.Empty);
                text = xmlDoc.CreateTextNode(voceTitolario.Titolo.ToString());
                child.AppendChild(text);
                voce.AppendChild(child);
                child = xmlDoc.CreateElement(string.Empty, "Classe", string.Empty);
                text = xmlDoc.CreateTextNode(voceTitolario.Classe.ToString());
                child.AppendChild(text);
                voce.AppendChild(child);
                child = xmlDoc.CreateElement(string.Empty, "Sottoclasse", string.Empty);
                text = xmlDoc.CreateTextNode(voceTitolario.Sottoclasse.ToString());
                child.AppendChild(text);
                voce.AppendChild(child);
                child = xmlDoc.CreateElement(string.Empty, "Descrizione", string.Empty);
                // Descrizione goes into a text node, so characters such as < and & are escaped
                // when written instead of breaking the XML.
                text = xmlDoc.CreateTextNode(voceTitolario.Descrizione);
                child.AppendChild(text);
                voce.AppendChild(child);

                childRoot.AppendChild(voce);
            }
            root.AppendChild(childRoot);

            /* campi di ritorno */
            child = xmlDoc.CreateElement(string.Empty, "codiceErrore", string.Empty);
            text = xmlDoc.CreateTextNode(vociTitolarioRet.lngErrNumber.ToString());
            child.AppendChild(text);
            root.AppendChild(child);

            child = xmlDoc.CreateElement(string.Empty, "descrizioneErrore", string.Empty);
            text = xmlDoc.CreateTextNode(vociTitolarioRet.strErrString);
            child.AppendChild(text);
            root.AppendChild(child);

            // The document has no declaration node, so the returned string starts directly with
            // the root element.
            xmlDoc.WriteTo(xmlWriter);
            xmlWriter.Flush();

            return stringWriter.ToString();
        }

        /// <summary>
        /// Salvo i messaggi di request e response all'interno della directory passata come parametro
        /// </summary>
        /// <param name="path"></param>
        private void saveSoapMessages(string path)
        {
            // Creates path if needed, then copies each temp-folder log file that exists,
            // overwriting earlier copies. Every exception here is caught and ignored, so file
            // problems never change the response already prepared by SendResponse.
            try
            {
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                if (File.Exists(Path.GetTempPath() + "\\request.log"))
                {
                    File.Copy(Path.GetTempPath() + "\\request.log", path + "\\request.log", true);
                }

                if (File.Exists(Path.GetTempPath() + "\\response.log"))
                {
                    File.Copy(Path.GetTempPath() + "\\response.log", path + "\\response.log", true);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
