/*
 * Attaches the software subscription id to outgoing SOAP messages through a WCF endpoint behavior
 * that registers itself as its own client message inspector. The header appears on each request
 * only when an instance has been added to a client endpoint's behaviors before the channel opens.
 */
namespace Dradatix.Core.Security
{
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;

    /// <summary>
    /// Adds the software subscription id to every request as the SOAP header
    /// core:SoftwareSubscriptionId. Only client-side hooks do work.
    /// </summary>
    public class SecurityHeaderBehavior : IEndpointBehavior, IClientMessageInspector
    {
        private const string CORE_NS = "http://sbr.gov.au/comn/core.02.data";

        private readonly string _softwareSubscriptionId;

        public SecurityHeaderBehavior(string softwareSubscriptionId)
        {
            _softwareSubscriptionId = softwareSubscriptionId;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            // Because the behavior registers this same object as the inspector, both share the one
            // readonly id and keep no other state.
            clientRuntime.MessageInspectors.Add(this);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            request.Headers.Add(MessageHeader.CreateHeader("SoftwareSubscriptionId", CORE_NS, _softwareSubscriptionId));
            // No correlation state is needed, so AfterReceiveReply receives null and leaves the
            // reply untouched.
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }
    }
}
