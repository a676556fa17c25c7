/*
 * An endpoint behaviour that, when applied to a client endpoint, checks for client credentials, a
 * non-empty proof token and an assertion, then registers a SbrSigningMessageInspector built from
 * them, the credentials' client certificate and the MTOM flag; a failed check throws instead.
 */
namespace Dradatix.Core.Signing
{
    using System;
    using System.Dynamic;
    using System.ServiceModel;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;
    using System.Xml;

    
    public class SbrSigningMessageBehaviour : IEndpointBehavior
    {
        private XmlElement _assertion;
        private string _proofToken;
        private bool _isMtom;

        /// <summary>
        /// Arguments are only stored here; they are checked later in ApplyClientBehavior.
        /// </summary>
        public SbrSigningMessageBehaviour(XmlElement assertion, string proofToken, bool isMtom)
        {
            _assertion = assertion;
            _proofToken = proofToken;
            _isMtom = isMtom;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, System.ServiceModel.Channels.BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            // Find returns null unless a ClientCredentials behaviour is already on the endpoint.
            var clientCreds = endpoint.Behaviors.Find<ClientCredentials>();
            if (clientCreds == null)
            {
                throw new ArgumentException("Client credentials were required and not found.");
            }

            if (String.IsNullOrEmpty(_proofToken))
            {
                throw new InvalidOperationException("Proof token is required and not found.");
            }

            if (_assertion == null)
            {
                throw new InvalidOperationException("Assertion is required and not found.");
            }

            // The certificate comes from the endpoint's ClientCredentials, so it must be set
            // before the client runtime is built.
            clientRuntime.MessageInspectors.Add(new SbrSigningMessageInspector(_assertion, _proofToken, clientCreds.ClientCertificate.Certificate, _isMtom));
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
