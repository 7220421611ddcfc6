using System;
using System.Linq;
using System.Text;
using System.ServiceModel.Dispatcher;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace SmartAgentCommon {
    class BasicAuthenticationInspector : IClientMessageInspector {
        private readonly string _authorization;

        public BasicAuthenticationInspector(string username, string password) {
            // Username and Password cannot be null or empty
            if (String.IsNullOrEmpty(username) || String.IsNullOrEmpty(password))
                throw new ArgumentException(
                    "Devi fornire username e password");

            // Build the authorization string
            _authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(String.Format("{0}:{1}", username, password)));
        }

        /// <summary>
        /// Adds the header to an existing HTTP property or creates one, so the header is sent in
        /// both cases. The message is returned as correlation state but never read back.
        /// </summary>
        public object BeforeSendRequest(ref Message messaggio, IClientChannel channel) { // Modify this function if you want to inspect the outgoing request
            HttpRequestMessageProperty requestProperty = messaggio.Properties.Values.OfType<HttpRequestMessageProperty>().FirstOrDefault();

            // Do we have a request?
            if (requestProperty != null) {
                // Add the authorization header to it
                requestProperty.Headers.Add("Authorization", _authorization);

            }
            else {
                requestProperty = new HttpRequestMessageProperty();
                requestProperty.Headers.Add("Authorization", _authorization);
                messaggio.Properties.Add(HttpRequestMessageProperty.Name, requestProperty);
            }

            return messaggio;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState) { // Modify this function if you want to inspect the incoming response
        }
    }
}
