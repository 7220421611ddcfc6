/*
 * Serves one HTTP request that asks for a document to be signed with a one-time password. It reads
 * nine query-string values and stops at the first one that is missing or empty. It then hands
 * seven of them to an ArubaSignerInput and passes that, with the document path and OTP password,
 * to ArubaOtpSigner.Sign. The signer's string result, or the exception message if anything throws,
 * is JSON-serialized into the Message of a RouteResolverResponse whose Status carries the HTTP
 * code, so the method reports failures through its return value instead of throwing.
 */
using System;
using System.Net;
using SmartAgentCommon;
using SmartAgentCommonCore;
using Newtonsoft.Json;

namespace SmartAgent
{
    public class FirmaRemotaArubaRouteResolver : BaseRouteResolver, IRouteResolver
    {
        //Path parametri
        private const string PARAMETRO_URL = "url";
        /// <summary>
        /// docPath and otpPwd are the two values kept out of ArubaSignerInput; they reach the
        /// signer as separate arguments of Sign.
        /// </summary>
        private const string PARAMETRO_DOCPATH = "docPath";
        private const string PARAMETRO_CERTID = "certID";
        private const string PARAMETRO_OTPPWD = "otpPwd";
        private const string PARAMETRO_TYPEHSM = "typeHSM";
        private const string PARAMETRO_TYPEOTPAUTH = "typeOtpAuth";
        private const string PARAMETRO_USER = "user";
        private const string PARAMETRO_USERPWD = "userPwd";
        private const string PARAMETRO_TRANSPORT = "transport";

        //Messaggi di errore
        private const string ERR_MSG_PARAMETRO_URL_MANCANTE = "Parametro Url mancante";
        private const string ERR_MSG_PARAMETRO_DOCPATH_MANCANTE = "Parametro DocPath mancante";
        private const string ERR_MSG_PARAMETRO_CERTID_MANCANTE = "Parametro CertID mancante";
        private const string ERR_MSG_PARAMETRO_OTPPWD_MANCANTE = "Parametro OTPPwd mancante";
        private const string ERR_MSG_PARAMETRO_TYPEHSM_MANCANTE = "Parametro TypeHSM mancante";
        private const string ERR_MSG_PARAMETRO_TYPEOTPAUTH_MANCANTE = "Parametro TypeOTPAuth mancante";
        private const string ERR_MSG_PARAMETRO_USER_MANCANTE = "Parametro User mancante";
        private const string ERR_MSG_PARAMETRO_USERPWD_MANCANTE = "Parametro UserPwd mancante";
        private const string ERR_MSG_PARAMETRO_TRANSPORT_MANCANTE = "Parametro Transport mancante";

        /// <summary>
        /// Checks run in a fixed order and only the first failure is reported: a request lacking
        /// both url and certID gets only the url message. A missing parameter and a signing failure
        /// both return 500, so callers can tell them apart only by the message text.
        /// </summary>
        public RouteResolverResponse SendResponse(ISmartAgent agent, HttpListenerContext context)
        {
            //Response
            var response = new RouteResolverResponse();

            // QueryString.Get returns null for an absent key, and string.IsNullOrEmpty below
            // treats that the same as an empty value such as "url=".
            var url = context.Request.QueryString.Get(PARAMETRO_URL);
            var docPath = context.Request.QueryString.Get(PARAMETRO_DOCPATH);
            var certID = context.Request.QueryString.Get(PARAMETRO_CERTID);
            var otpPwd = context.Request.QueryString.Get(PARAMETRO_OTPPWD);
            var typeHsm = context.Request.QueryString.Get(PARAMETRO_TYPEHSM);
            var typeOtpAuth = context.Request.QueryString.Get(PARAMETRO_TYPEOTPAUTH);
            var user = context.Request.QueryString.Get(PARAMETRO_USER);
            var userPwd = context.Request.QueryString.Get(PARAMETRO_USERPWD);
            var transport = context.Request.QueryString.Get(PARAMETRO_TRANSPORT);

            //Verifico parametri necessari
            if (string.IsNullOrEmpty(url))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                // Serializing the plain text turns it into a JSON string literal wrapped in double
                // quotes, which matches the format of the success and exception messages.
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_URL_MANCANTE);
                return response;
            }
            if (string.IsNullOrEmpty(docPath))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_DOCPATH_MANCANTE);
                return response;
            }
            if (string.IsNullOrEmpty(certID))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_CERTID_MANCANTE);
                return response;
            }

            if (string.IsNullOrEmpty(otpPwd))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_OTPPWD_MANCANTE);
                return response;
            }
            if (string.IsNullOrEmpty(typeHsm))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_TYPEHSM_MANCANTE);
                return response;
            }
            if (string.IsNullOrEmpty(typeOtpAuth))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_TYPEOTPAUTH_MANCANTE);
                return response;
            }
            if (string.IsNullOrEmpty(user))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_USER_MANCANTE);
                return response;
            }
            if (string.IsNullOrEmpty(userPwd))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_USERPWD_MANCANTE);
                return response;
            }
            if (string.IsNullOrEmpty(transport))
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                response.Message = JsonConvert.SerializeObject(ERR_MSG_PARAMETRO_TRANSPORT_MANCANTE);
                return response;
            }

            // Only building the input and calling the signer are guarded, so every exception from
            // signing becomes a 500 response rather than escaping to the listener.
            try
            {
                var arubaSignerInput = new ArubaSignerInput
                {
                    CertID = certID,
                    Transport = transport,
                    TypeHSM = typeHsm,
                    TypeOtpAuth = typeOtpAuth,
                    Url = url,
                    User = user,
                    UserPwd = userPwd
                };

                var arubaSigner = new ArubaOtpSigner();

                // The returned string is serialized as a JSON string, so the caller receives the
                // signer's result quoted inside Message with status 200.
                var signedBase64 = arubaSigner.Sign(arubaSignerInput, docPath, otpPwd);
                response.Status = (int)HttpStatusCode.OK;
                response.Message = JsonConvert.SerializeObject(signedBase64);
            }
            catch (Exception ex)
            {
                response.Status = (int)HttpStatusCode.InternalServerError;
                // The exception text is passed to the caller unchanged apart from JSON quoting.
                response.Message = JsonConvert.SerializeObject(ex.Message);
            }

            return response;
        }

    }

}
