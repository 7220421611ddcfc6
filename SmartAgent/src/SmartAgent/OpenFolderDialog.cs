/*
 * Shows a folder-picker form on its own thread and answers the HTTP request with whatever the form
 * reports. SendResponse hands the query values to ShowForm, which blocks until the form's message
 * loop ends. The form passes its result to SetResponse, which stores it in the response field that
 * SendResponse then returns. If the form thread throws, the exception is carried back and turned
 * into a 500 answer.
 */
using Newtonsoft.Json;
using OpenFolder;
using SmartAgentCommon;
using SmartAgentCommonCore;
using System;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace SmartAgent
{
    public class OpenFolderDialog : BaseRouteResolver, IRouteResolver
    {
        private const string PARAMETER_PATH_PARTENZA = "initialdirectory";
        private const string PARAMETER_TITOLO = "title";
        private const string PARAMETER_PARENT_ID = "parent_hwnd";

        /// <summary>
        /// Written by SetResponse from the form thread and read by SendResponse after that thread
        /// has been joined; it lives on the instance, so it holds the last value set.
        /// </summary>
        private RouteResolverResponse response = null;


        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            string sErr = string.Empty;

            string pathPartenza = context.Request.QueryString[PARAMETER_PATH_PARTENZA];
            string titolo = context.Request.QueryString[PARAMETER_TITOLO];
            string sParentHwnd = context.Request.QueryString[PARAMETER_PARENT_ID];

            try
            {                
                this.ShowForm(agent, pathPartenza, titolo, sParentHwnd);
            }
            catch (Exception e)
            {
                // A new response object is created here, replacing anything the form may have set
                // before it failed.
                response = new RouteResolverResponse();
                sErr = JsonConvert.SerializeObject(e.Message);
                response.Status = 500;
                response.Message = sErr;
            }

            return response;
        }


        /// <summary>
        /// Application.Run starts a message loop for the form on the new thread and returns when
        /// that loop ends. That is why the Join below waits for the user to close the dialog.
        /// </summary>
        private void ShowForm(ISmartAgent agent, string pathPartenza, string titolo, string sParentHwnd)
        {
            Exception error = null;
            Thread thread = new Thread(() => {
                try
                {
                    Application.Run(new OpenFolderForm(SetResponse, pathPartenza, titolo, sParentHwnd));
                }
                catch (Exception e)
                {
                    // Raised again below, so that SendResponse answers it.
                    error = e;
                }
            });
            // Windows Forms dialogs need a single-threaded apartment, so the apartment is set
            // before Start, while it can still be changed.
            thread.TrySetApartmentState(ApartmentState.STA);
            thread.Start();

            int iTimeOut = 0;
            // Polls with one-millisecond sleeps, about 120 times at most, until the thread reports
            // alive. Real sleep lengths depend on the system timer, so the wait can run longer.
            while (!thread.IsAlive)
            {
                if (iTimeOut > 120)
                    break;
                Thread.Sleep(1);
                iTimeOut++;
                continue;
            }

            Thread.Sleep(1);
            thread.Join();
            if (error != null)
                throw error;
        }


        private void SetResponse(RouteResolverResponse response)
        {
            this.response = response;
        }
    }
}
