/*
 * Answers the scanner route by running the scan window on a thread of its own and waiting for it
 * to close. The window reports its result through SetResponse, and the request thread then returns
 * that result.
 */
using Newtonsoft.Json;
using SmartAgentCommon;
using SmartAgentCommonCore;
using System;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using WiaScanner;

namespace SmartAgent
{
    /// <summary>
    /// Route /Scanner: opens the scanner window and answers what it hands back, the scan posted to url_callback
    /// (the server's reply) or the name of the file written in path.
    /// </summary>
    public class ScannerRouteResolver : BaseRouteResolver, IRouteResolver
    {
        /// <summary>
        /// Written by the window thread through SetResponse and read after Join. It stays null if
        /// the window closes without reporting, and SmartAgent.Serve turns that into a 500.
        /// </summary>
        private RouteResolverResponse response = null;

        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            string urlCallback = context.Request.QueryString["url_callback"];
            string path = context.Request.QueryString["path"];
            int forcePdf, color, quality, forceClose;
            // An absent or non-numeric value leaves the option at 0.
            int.TryParse(context.Request.QueryString["forcepdf"], out forcePdf);
            int.TryParse(context.Request.QueryString["color"], out color);
            int.TryParse(context.Request.QueryString["quality"], out quality);
            int.TryParse(context.Request.QueryString["forceclose"], out forceClose);

            try
            {
                Thread thread = new Thread(() => Application.Run(
                    new ScannerForm(SetResponse, urlCallback, path, forcePdf, color, quality, forceClose, agent.LogType)));
                // The window needs a single-threaded apartment, which must be set before Start.
                // Join keeps the HTTP request open until the user closes the window.
                thread.TrySetApartmentState(ApartmentState.STA);
                thread.Start();
                thread.Join();
            }
            catch (Exception e)
            {
                response = new RouteResolverResponse(500, JsonConvert.SerializeObject(e.Message));
            }
            return response;
        }

        private void SetResponse(RouteResolverResponse response)
        {
            this.response = response;
        }
    }
}
