/*
 * Defines the shape of an HTTP reply for a route, a status code plus a message string, which a
 * resolver builds from an agent and a listener context, and a delegate type for handing such a
 * reply on.
 */
using Newtonsoft.Json;
using SmartAgentCommonCore;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;


namespace SmartAgentCommon
{
    /// <summary>
    /// Route resolver response would contain the parameters to write 
    /// the response on http listener.
    /// </summary>
    public class RouteResolverResponse
    {
        /// <summary>
        /// Leaves Status at 0 and Message null until they are set.
        /// </summary>
        public RouteResolverResponse()
        { }
        public RouteResolverResponse(int status, string json)
        {
            this.status = status;
            // The json text is stored as is, with no parsing.
            this.message = json;
        }
        int status;
        public int Status { get { return status; } set { status = value; } }

        string message;

        public string Message { get { return message; } set { message = value; } }
    }

    public interface IRouteResolver
    {
        RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context);
    }


    public delegate void SetRouteResolverResponseDelegate(RouteResolverResponse response);
}
