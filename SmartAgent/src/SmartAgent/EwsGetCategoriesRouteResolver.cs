/*
 * Reads the Outlook category list of a mailbox over EWS and returns each category's name and
 * colour as JSON. SendResponse validates the connection parameters from the query string in a
 * fixed order, returning status 500 with a JSON error text at the first failure. It then binds the
 * CategoryList user configuration stored in the Calendar folder, scans its XML data for category
 * elements and wraps the results in an EwsCategoryResponse. Any failure after validation,
 * including a missing configuration, becomes status 500 with the exception message.
 */
using System;
using MSExchange;
using Microsoft.Exchange.WebServices.Data;
using System.Net;
using Newtonsoft.Json;
using SmartAgentCommon;
using SmartAgentCommonCore;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace SmartAgent
{
    /// <summary>
    /// Route handler for category listing; it keeps no state between calls.
    /// </summary>
    public class EwsGetCategoriesRouteResolver : BaseRouteResolver, IRouteResolver
    {
        #region Const

        private const string PARAMETRO_SERVER_VERSION       = "version";
        private const string PARAMETRO_SERVER_URL           = "server";
        private const string PARAMETRO_USERNAME             = "username";
        private const string PARAMETRO_PASSWORD             = "password";
        private const string PARAMETRO_DOMAIN               = "domain";

        /// <summary>
        /// Error texts sent JSON-encoded, each with status 500.
        /// </summary>
        private const string ERR_MSG_PARAMETRO_SERVER_VERSION_MANCANTE      = "Parametro SERVERVERSION mancante";
        private const string ERR_MSG_PARAMETRO_SERVER_VERSION_ERRATO        = "Parametro SERVERVERSION errato";
        private const string ERR_MSG_PARAMETRO_SERVER_URL_MANCANTE          = "Parametro SERVERURL mancante";
        private const string ERR_MSG_PARAMETRO_USERNAME_MANCANTE            = "Parametro USERNAME mancante";
        private const string ERR_MSG_PARAMETRO_PASSWORD_MANCANTE            = "Parametro PASSWORD mancante";
        private const string ERR_MSG_PARAMETRO_DOMAIN_MANCANTE              = "Parametro DOMAIN mancante";

        #endregion

        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            string sLog = string.Empty;
            RouteResolverResponse response = new RouteResolverResponse();

            CultureInfo enUS = System.Globalization.CultureInfo.InvariantCulture;
            ExchangeVersion exchangeVersion;

            string serverUrl = context.Request.QueryString.Get(PARAMETRO_SERVER_URL);
            string username = context.Request.QueryString.Get(PARAMETRO_USERNAME);
            string password = context.Request.QueryString.Get(PARAMETRO_PASSWORD);
            string domain = context.Request.QueryString.Get(PARAMETRO_DOMAIN);

            #region Controlli parametri

            // The version is checked first, then server, username, password and domain, and only
            // the first missing value is reported.
            if (String.IsNullOrEmpty(context.Request.QueryString.Get(PARAMETRO_SERVER_VERSION)))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_SERVER_VERSION_MANCANTE);
                return response;
            }
            
            try
            {
                // Case-insensitive parse of the ExchangeVersion name; text that matches no member
                // returns the ERRATO message.
                exchangeVersion = (ExchangeVersion)Enum.Parse(typeof(ExchangeVersion), context.Request.QueryString.Get(PARAMETRO_SERVER_VERSION), true);
            }
            catch (ArgumentException)
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_SERVER_VERSION_ERRATO);
                return response;
            }
            
            if (String.IsNullOrEmpty(serverUrl))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_SERVER_URL_MANCANTE);
                return response;
            }
            
            if (String.IsNullOrEmpty(username))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_USERNAME_MANCANTE);
                return response;
            }
            
            if (String.IsNullOrEmpty(password))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PASSWORD_MANCANTE);
                return response;
            }
            
            if (String.IsNullOrEmpty(domain))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_DOMAIN_MANCANTE);
                return response;
            }

            #endregion

            try
            {
                // Inizializza il servizio Exchange
                Uri exchangeURL = new Uri(serverUrl);
                NetworkCredential credentials = new NetworkCredential(username, password, domain);
                ExchangeService service = ExchangeServiceFactory.CreateExchangeService(exchangeVersion, exchangeURL, credentials);

                List<EwsCategory> lCategorie = new List<EwsCategory>();

                // Binds the configuration object named CategoryList in the Calendar folder; if the
                // mailbox has none, the bind throws and the request ends with 500.
                UserConfiguration userConfiguration = UserConfiguration.Bind(
                    service,
                    "CategoryList",
                    WellKnownFolderName.Calendar,
                    UserConfigurationProperties.All);

                // If the configuration carries no XML data, the MemoryStream constructor throws
                // ArgumentNullException, which is also reported as 500.
                MemoryStream originalXmlData = new MemoryStream(userConfiguration.XmlData);
                XmlTextReader reader = new XmlTextReader(originalXmlData);
                // With no resolver, external DTDs or entities referenced by the XML are not
                // fetched while reading.
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    // Name is the qualified element name and the comparison is case-sensitive, so
                    // only elements written exactly as "category" without a prefix are picked up.
                    if (reader.NodeType == XmlNodeType.Element &&
                        reader.Name == "category")
                    {
                        // Category elements with no attributes are skipped; when name or color is
                        // absent, GetAttribute yields null for that field and the entry is still
                        // added.
                        if (reader.HasAttributes)
                        {
                            // The colour is passed on as the raw attribute text, without
                            // conversion.
                            EwsCategory category = new EwsCategory(reader.GetAttribute("name"), reader.GetAttribute("color"));
                            lCategorie.Add(category);
                        }
                    }
                }

                EwsCategoryResponse cResp = new EwsCategoryResponse();
                cResp.categories = lCategorie;

                // The JSON object holds one categories array in the order the elements appear in
                // the XML.
                response.Message = JsonConvert.SerializeObject(cResp);

                response.Status = 200;
            }
            catch (Exception ex)
            {
                // Logs the failure to the console and returns its message with status 500.
                Console.WriteLine("*** ERRORE: " + ex.Message);

                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(ex.Message);
            }
            return response;
        }
    }
}
