namespace Dradatix.Core.Validation.Schema
{
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;
    using System.Xml;
    using System.Xml.Schema;
    using Dradatix.Core.Util;

    /// <summary>
    /// Validates the standard business document message of each request against the schemas
    /// before it is sent; an invalid message throws XmlSchemaValidationException and is not sent.
    /// Only client-side hooks do work.
    /// </summary>
    public class SchemaValidationBehavior : IEndpointBehavior, IClientMessageInspector
    {
        private readonly bool _validateRequest;
        private readonly XmlSchemaSet _schemas;
        private readonly XmlDictionaryReaderQuotas _readerQuotas;

        public SchemaValidationBehavior(bool validateRequest, XmlSchemaSet schemas, XmlDictionaryReaderQuotas readerQuotas)
        {
            _validateRequest = validateRequest;
            _schemas = schemas;
            _readerQuotas = readerQuotas;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            if (_validateRequest)
                clientRuntime.MessageInspectors.Add(this);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        /// <summary>
        /// The body is read from a buffered copy, with the binding's reader quotas, and the
        /// request goes on as a fresh copy.
        /// </summary>
        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            Logger.Enter(Logger.TraceInfo);
            var buffer = request.CreateBufferedCopy(int.MaxValue);
            request = buffer.CreateMessage();

            var body = new XmlDocument();
            using (var copy = buffer.CreateMessage())
            using (var bodyReader = copy.GetReaderAtBodyContents())
                body.Load(XmlDictionaryReader.CreateDictionaryReader(bodyReader));

            var sbdm = body.GetElementsByTagName("StandardBusinessDocumentMessage", SchemaFactory.SBDM_NS);
            var settings = new XmlReaderSettings { ValidationType = ValidationType.Schema, Schemas = _schemas };
            foreach (XmlElement element in sbdm)
            {
                var text = System.Text.Encoding.UTF8.GetBytes(element.OuterXml);
                using (var reader = XmlReader.Create(XmlDictionaryReader.CreateTextReader(text, _readerQuotas), settings))
                    while (reader.Read())
                    {
                    }
            }
            Logger.Exit(Logger.TraceInfo);
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }
    }
}
