/*
 * Checks LDAP credentials sent in the query string. HOST, BASE_DN, USERNAME and PASSWORD are
 * checked in that order, and the first missing or empty one ends the request with status 500 and
 * its error message. The four values then build an LdapServer, and its checkUser result decides
 * the reply. A JSON-quoted "OK" comes with 200, and "KO" comes with 500. Exceptions also produce
 * KO.
 */
using System;
using System.Net;
using SmartAgentCommon;
using System.DirectoryServices;
using Newtonsoft.Json;
using SmartAgentCommonCore;
using LdapAuth;
using System.Web;

namespace SmartAgent
{
    public class LdapAuthRouteResolver : BaseRouteResolver, IRouteResolver
    {
        private const string PARAMETRO_HOST = "HOST";
        private const string PARAMETRO_BASEDN = "BASE_DN";
        private const string PARAMETRO_USERNAME = "USERNAME";
        private const string PARAMETRO_PASSWORD = "PASSWORD";
        private const string ERR_MSG_PARAMETRO_HOST_MANCANTE = "Parametro HOST mancante";
        private const string ERR_MSG_PARAMETRO_BASEDN_MANCANTE = "Parametro BASE_DN mancante";
        private const string ERR_MSG_PARAMETRO_USERNAME_MANCANTE = "Parametro USERNAME mancante";
        private const string ERR_MSG_PARAMETRO_PASSWORD_MANCANTE = "Parametro PASSWORD mancante";
        
        public SmartAgentCommon.RouteResolverResponse SendResponse(SmartAgentCommonCore.ISmartAgent agent, HttpListenerContext context)
        {
            SmartAgentCommon.RouteResolverResponse agentResp = new SmartAgentCommon.RouteResolverResponse();

            string hostName = context.Request.QueryString.Get(PARAMETRO_HOST);
            string baseDN = context.Request.QueryString.Get(PARAMETRO_BASEDN);
            string username = context.Request.QueryString.Get(PARAMETRO_USERNAME);
            // Only the password is URL-decoded a second time, after the listener's own decoding.
            // So %2525 arrives as %, and a + left after the first decoding turns into a space.
            string password = HttpUtility.UrlDecode(context.Request.QueryString.Get(PARAMETRO_PASSWORD));

            if (string.IsNullOrEmpty(hostName))
            {
                agentResp.Status = 500;
                agentResp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_HOST_MANCANTE);
                return agentResp;
            }

            if (string.IsNullOrEmpty(baseDN))
            {
                agentResp.Status = 500;
                agentResp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_BASEDN_MANCANTE);
                return agentResp;
            }

            if (string.IsNullOrEmpty(username))
            {
                agentResp.Status = 500;
                agentResp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_USERNAME_MANCANTE);
                return agentResp;
            }

            if (string.IsNullOrEmpty(password))
            {
                agentResp.Status = 500;
                agentResp.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PASSWORD_MANCANTE);
                return agentResp;
            }

            // The same username and password both build the server connection and are checked
            // below.
            LdapServer ldapSvr = new LdapServer(hostName, baseDN, username, password);
            try
            {
                LdapUser ldapUser = ldapSvr.checkUser(username, password);

                if (ldapUser == null)
                {
                    // A null user counts as success only when the server's AuthType is None. With
                    // any other authentication type it is reported as KO.
                    if (ldapSvr.AuthType == AuthenticationTypes.None)
                    {
                        agentResp.Status = 200;
                        agentResp.Message = JsonConvert.SerializeObject("OK");
                    }
                    else
                    {
                        agentResp.Status = 500;
                        agentResp.Message = JsonConvert.SerializeObject("KO");
                    }
                }
                else
                {
                    agentResp.Status = 200;
                    agentResp.Message = JsonConvert.SerializeObject("OK");
                }
            }
            catch (Exception)
            {
                agentResp.Status = 500;
                agentResp.Message = JsonConvert.SerializeObject("KO");
            }

            return agentResp;
        }
    }
}
