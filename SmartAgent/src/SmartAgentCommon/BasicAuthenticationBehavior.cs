/*
 * A WCF endpoint behavior that, on the client side only, adds a BasicAuthenticationInspector built
 * from the stored username and password; the other three hooks do nothing.
 */
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;

namespace SmartAgentCommon {
    class BasicAuthenticationBehavior : IEndpointBehavior {
        private readonly string _username;
        private readonly string _password;

        public BasicAuthenticationBehavior(string username, string password) {
            _username = username;
            _password = password;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) {
            // The inspector's constructor throws ArgumentException for a null or empty username or
            // password, so bad credentials surface when this behavior is applied.
            clientRuntime.MessageInspectors.Add(new BasicAuthenticationInspector(_username, _password));
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) {
        }

        public void Validate(ServiceEndpoint endpoint) {
        }
    }
}
