/*
 * Signs a document through QuatevioFEAHelper and answers the HTTP request with the helper's
 * result. Query values are read through RouteHelper.ParseQueryString. Numeric options fall back to
 * 1 when they are absent or not numbers, and source, device and certificate are required. When
 * channel is 1, url_callback is required as well. The helper then resolves the path, signs it and
 * builds the response. Errors become status 500.
 */
using System;
using SmartAgentCommon;
using SmartAgentCommonCore;
using System.Net;
using System.Collections.Specialized;
using Newtonsoft.Json;

namespace SmartAgent
{
    public class QuatevioFEASignRouteResolver : BaseRouteResolver, IRouteResolver
    {
        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            string sErr = string.Empty;
            RouteResolverResponse response = new RouteResolverResponse();

            NameValueCollection paramsCollection = RouteHelper.ParseQueryString(context);
            string source = paramsCollection.Get("source");
            string certificate = paramsCollection.Get("certificate");
            string device = paramsCollection.Get("device");
            // Each integer option defaults to 1 when TryParse fails. For example, channel "abc" or
            // an absent channel becomes 1, while "0" stays 0. The other five flags follow the same
            // rule.
            int channel = 0; if (!int.TryParse(paramsCollection.Get("channel"), out channel)) channel = 1;
            int biometric_data = 0; if (!int.TryParse(paramsCollection.Get("biometric_data"), out biometric_data)) biometric_data = 1;
            int no_pdf_sign_info = 0; if (!int.TryParse(paramsCollection.Get("no_pdf_sign_info"), out no_pdf_sign_info)) no_pdf_sign_info = 1;
            int make_pdf_original = 0; if (!int.TryParse(paramsCollection.Get("make_pdf_original"), out make_pdf_original)) make_pdf_original = 1;
            int save_in_same_folder = 0; if (!int.TryParse(paramsCollection.Get("save_in_same_folder"), out save_in_same_folder)) save_in_same_folder = 1;
            int force_overwrite = 0; if (!int.TryParse(paramsCollection.Get("force_overwrite"), out force_overwrite)) force_overwrite = 1;
            string url_callback = paramsCollection.Get("url_callback");


            // Checks run in the order source, device, certificate, url_callback, and the first
            // failure returns 500.
            if (string.IsNullOrEmpty(source))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject("Parametro source mancante");
                return response;
            }

            if (string.IsNullOrEmpty(device))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject("Parametro device mancante");
                return response;
            }

            if (string.IsNullOrEmpty(certificate))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject("Parametro certificate mancante");
                return response;
            }

            // A callback address is needed only for channel 1. With channel 0 the request proceeds
            // without url_callback.
            if (channel == 1 && string.IsNullOrEmpty(url_callback))
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject("Parametro url_callback mancante");
                return response;
            }

            try
            {
                #region get path
                // Both channel and source go to GetPath, which decides the file path that is
                // signed.
                string path = QuatevioFEAHelper.GetPath(channel, source);
                #endregion

                #region Sign
                bool bSigned;
                string signInfo;
                // Sign returns the signature and also reports through out parameters whether
                // signing happened and any related information. All three are passed on to
                // SignHandleResponse.
                string signature = QuatevioFEAHelper.Sign(
                    path, certificate, biometric_data, device, 
                    no_pdf_sign_info, make_pdf_original, 
                    save_in_same_folder, force_overwrite, 
                    out bSigned, out signInfo);
                #endregion

                #region Sign handle response
                // The helper's response replaces the one created at the top. If an exception
                // occurs before this assignment, the catch fills in the original object instead.
                response = QuatevioFEAHelper.SignHandleResponse(channel, signature, bSigned, signInfo, url_callback);
                #endregion
            }
            catch (Exception e)
            {
                response.Status = 500;
                response.Message = JsonConvert.SerializeObject(e.Message);
            }

            return response;
        }
    }
}
