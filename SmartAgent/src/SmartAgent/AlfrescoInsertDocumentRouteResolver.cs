/*
 * Forwards a document insertion to a remote HTTP endpoint. SendResponse reads seven query
 * parameters and rejects the request if any of them is empty. It then reads a local file and posts
 * it, base64-encoded, to the URL parameter, with the other values sent as query-string fields.
 * Every failure, whether a missing parameter or an exception during the call, becomes a 500
 * response whose Message is the JSON-serialized text. A successful call passes the remote body
 * through as it came.
 */
using System;
using System.Net;
using System.Collections.Specialized;
using SmartAgentCommon;
using SmartAgentCommonCore;

namespace SmartAgent
{
    public class AlfrescoInsertDocumentRouteResolver : BaseRouteResolver, IRouteResolver
    {
        private const String PARAMETRO_HOST = "HOST";

        private const String PARAMETRO_URL = "URL";

        private const String PARAMETRO_DOC_TYPE = "DOC_TYPE";

        private const String PARAMETRO_PLACE = "PLACE";

        private const String PARAMETRO_DATA = "DATA";

        private const String PARAMETRO_FILENAME = "FILENAME";

        private const String PARAMETRO_PATH = "PATH";

        private const String PARAMETRO_MIME_TYPE = "MIME_TYPE";

        private const String ERR_MSG_PARAMETRO_HOST_MANCANTE = @"Parametro HOST mancante";

        private const String ERR_MSG_PARAMETRO_URL_MANCANTE = @"Parametro URL mancante";

        private const String ERR_MSG_PARAMETRO_DOC_TYPE_MANCANTE = @"Parametro DOC_TYPE mancante";

        private const String ERR_MSG_PARAMETRO_PLACE_MANCANTE = @"Parametro PLACE mancante";

        private const String ERR_MSG_PARAMETRO_DATA_MANCANTE = @"Parametro DATA mancante";

        private const String ERR_MSG_PARAMETRO_FILENAME_MANCANTE = @"Parametro FILENAME mancante";

        private const String ERR_MSG_PARAMETRO_PATH_MANCANTE = @"Parametro PATH mancante";

        private const String ERR_MSG_PARAMETRO_MIME_TYPE_MANCANTE = @"Parametro MIME_TYPE mancante";

        #region Implementazione IRouteResolver

        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            String result = String.Empty;
            RouteResolverResponse response = new RouteResolverResponse();

            // A parameter absent from the collection comes back from Get as null, which the checks
            // below treat like an empty value.
            NameValueCollection qscoll = RouteHelper.ParseQueryString(context);

            string url = qscoll.Get(PARAMETRO_URL);
            string docType = qscoll.Get(PARAMETRO_DOC_TYPE);
            string place = qscoll.Get(PARAMETRO_PLACE);
            string data = qscoll.Get(PARAMETRO_DATA);
            string fileName = qscoll.Get(PARAMETRO_FILENAME);
            string path = qscoll.Get(PARAMETRO_PATH);
            string mimeType = qscoll.Get(PARAMETRO_MIME_TYPE);

            // Checks run in the order URL, PATH, DOC_TYPE, PLACE, DATA, FILENAME, MIME_TYPE and
            // stop at the first empty one, so a request missing both PATH and PLACE reports only
            // PATH.
            if (String.IsNullOrEmpty(url))
            {
                response.Status = 500;
                response.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_URL_MANCANTE);
                return response;
            }

            if (String.IsNullOrEmpty(path))
            {
                response.Status = 500;
                response.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PATH_MANCANTE);
                return response;
            }

            if (String.IsNullOrEmpty(docType))
            {
                response.Status = 500;
                response.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_DOC_TYPE_MANCANTE);
                return response;
            }

            if (String.IsNullOrEmpty(place))
            {
                response.Status = 500;
                response.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_PLACE_MANCANTE);
                return response;
            }

            if (String.IsNullOrEmpty(data))
            {
                response.Status = 500;
                response.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_DATA_MANCANTE);
                return response;
            }

            if (String.IsNullOrEmpty(fileName))
            {
                response.Status = 500;
                response.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_FILENAME_MANCANTE);
                return response;
            }

            if (String.IsNullOrEmpty(mimeType))
            {
                response.Status = 500;
                response.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_MIME_TYPE_MANCANTE);
                return response;
            }

            try
            {
                // The client is built per call from the caller-supplied URL. The remote query
                // string gets CALL_TYPE=INSERT_DOCUMENT plus the validated values under the names
                // they arrived with, while PATH is never forwarded.
                RestSharp.RestClient restClient = new RestSharp.RestClient(url);
                RestSharp.RestRequest restRequest = new RestSharp.RestRequest(RestSharp.Method.POST);

                restRequest.AddParameter("CALL_TYPE", "INSERT_DOCUMENT", RestSharp.ParameterType.QueryString);
                restRequest.AddParameter(PARAMETRO_DOC_TYPE, docType, RestSharp.ParameterType.QueryString);
                restRequest.AddParameter(PARAMETRO_PLACE, place, RestSharp.ParameterType.QueryString);
                restRequest.AddParameter(PARAMETRO_DATA, data, RestSharp.ParameterType.QueryString);
                restRequest.AddParameter(PARAMETRO_FILENAME, fileName, RestSharp.ParameterType.QueryString);
                restRequest.AddParameter(PARAMETRO_MIME_TYPE, mimeType, RestSharp.ParameterType.QueryString);

                // PATH names a file on the agent's own machine; a missing or unreadable file
                // throws here and ends in the catch below, before anything is sent.
                byte[] fileBytes = System.IO.File.ReadAllBytes(path);

                // The whole file is loaded into memory and sent in the body as base64, which grows
                // it by a third: a 3-byte file becomes 4 characters of body text.
                restRequest.AddParameter("CONTENT", Convert.ToBase64String(fileBytes), RestSharp.ParameterType.RequestBody);

                RestSharp.RestResponse restResponse = (RestSharp.RestResponse)restClient.Execute(restRequest);

                // Status is set to 200 whatever status the remote server returned. The raw reply
                // bytes are decoded as UTF-8 without JSON serialization, unlike every error
                // Message in this method.
                response.Status = 200;
                response.Message = System.Text.Encoding.UTF8.GetString(restResponse.RawBytes);
            }
            catch (Exception ex)
            {
                // Any exception raised in the try, from reading the file to decoding the reply, is
                // reported as a 500 carrying only its message, JSON-serialized into a quoted
                // string.
                response.Status = 500;
                response.Message = Newtonsoft.Json.JsonConvert.SerializeObject(ex.Message);
            }

            return response;
        }

        #endregion
    }
}
