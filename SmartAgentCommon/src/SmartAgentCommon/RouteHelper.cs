using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Web;

namespace SmartAgentCommon
{
    public static class RouteHelper
    {
        /// <summary>
        /// The query string's parameters together with those of a form-urlencoded POST body, for payloads
        /// too large for a URL.
        /// </summary>
        public static NameValueCollection ParseQueryString(HttpListenerContext context)
        {
            NameValueCollection parameters = new NameValueCollection(context.Request.QueryString);
            if (context.Request.HasEntityBody && context.Request.ContentType != null &&
                context.Request.ContentType.StartsWith("application/x-www-form-urlencoded"))
            {
                using (StreamReader reader = new StreamReader(context.Request.InputStream, context.Request.ContentEncoding))
                {
                    parameters.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
                }
            }
            return parameters;
        }
    }
}
