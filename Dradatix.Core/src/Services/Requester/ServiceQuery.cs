/*
 * Holds the transport setup and call sequence shared by the service queries. Subclasses create the
 * client, send the message and abort on failure. This base class resolves the endpoint address,
 * supplies the static SOAP 1.2 text and MTOM bindings, adds schema-validation and signing
 * behaviours and converts WCF failures into the library's own exception types. SendRequest drives
 * each call: it initialises a client with the request's MTOM flag, hands over to the subclass
 * submit and aborts the client on any exception.
 */
namespace Dradatix.Core.Services.Requester
{
    #region using Directives

    using System;
    using System.Configuration;
    using System.Linq;
    using System.Net;
    using System.Security;
    using System.Security.Authentication;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Configuration;
    using System.ServiceModel.Description;
    using System.Text;
    using System.Xml;
    using Model;
    using Security;
    using Signing;
    using Util;
    using Validation.Schema;

    #endregion

    internal abstract class ServiceQuery : IServiceQuery
    {
        #region Constants

        //  ReaderQuotas are set so that the SBR specific values are used.
        private static readonly XmlDictionaryReaderQuotas _readerQuotas = new XmlDictionaryReaderQuotas
        {
            MaxDepth = 32,
            MaxStringContentLength = 8192,
            MaxArrayLength = 16384,
            MaxBytesPerRead = 8192,
            MaxNameTableCharCount = 32768
        };

        /// <summary>
        /// One transport element instance is shared by both bindings below. 20971520 bytes is 20 ×
        /// 1048576, so messages up to 20 MB are accepted; in Buffered mode WCF requires
        /// MaxBufferSize to equal MaxReceivedMessageSize.
        /// </summary>
        private static readonly HttpsTransportBindingElement _httpsTransport = new HttpsTransportBindingElement
                                                                               {
                                                                                   ManualAddressing = false,
                                                                                   MaxBufferPoolSize = 524288,
                                                                                   MaxReceivedMessageSize = 20971520,
                                                                                   AllowCookies = false,
                                                                                   AuthenticationScheme = AuthenticationSchemes.Anonymous,
                                                                                   BypassProxyOnLocal = false,
                                                                                   HostNameComparisonMode = HostNameComparisonMode.StrongWildcard,
                                                                                   KeepAliveEnabled = true,
                                                                                   MaxBufferSize = 20971520,
                                                                                   ProxyAuthenticationScheme = AuthenticationSchemes.Anonymous,
                                                                                   Realm = "",
                                                                                   TransferMode = TransferMode.Buffered,
                                                                                   UnsafeConnectionNtlmAuthentication = false,
                                                                                   UseDefaultWebProxy = true,
                                                                                   RequireClientCertificate = false
                                                                               };

        /// <summary>
        /// Plain SOAP 1.2 text encoding in UTF-8, used when the request does not ask for MTOM.
        /// </summary>
        private static readonly TextMessageEncodingBindingElement _textEncoder =
            new TextMessageEncodingBindingElement(MessageVersion.Soap12,
                                                  Encoding.UTF8);

        /// <summary>
        /// Static, so every query and request uses the same instance; open and close time out after
        /// one minute, send and receive after fifteen.
        /// </summary>
        private static readonly CustomBinding _defaultHTTPSBinding =
            new CustomBinding("SBR.SoapBinding",
                              "https://sbr.gov.au/services", _textEncoder, _httpsTransport)
            {
                OpenTimeout = new TimeSpan(0, 1, 0),
                SendTimeout = new TimeSpan(0, 15, 0),
                ReceiveTimeout = new TimeSpan(0, 15, 0),
                CloseTimeout = new TimeSpan(0, 1, 0)
            };

        /// <summary>
        /// MTOM encoding carries binary content as MIME parts instead of inline base64;
        /// serviceBinding selects it when the request's MTOM flag is set.
        /// </summary>
        private static readonly MtomMessageEncodingBindingElement _mtomEncoder =
            new MtomMessageEncodingBindingElement(MessageVersion.Soap12,
                                                  Encoding.UTF8);

        private static readonly CustomBinding _defaultHTTPSMTOMBinding =
            new CustomBinding("SBR.MtomBinding",
                              "https://sbr.gov.au/services", _mtomEncoder, _httpsTransport)
            {
                OpenTimeout = new TimeSpan(0, 1, 0),
                SendTimeout = new TimeSpan(0, 15, 0),
                ReceiveTimeout = new TimeSpan(0, 15, 0),
                CloseTimeout = new TimeSpan(0, 1, 0)
            };
        #endregion

        /// <summary>
        /// Set only through the EndpointConfigurationName setter, after the matching configuration
        /// element has been found.
        /// </summary>
        private string _endpointConfigurationName;

        private string _serviceEndpoint;
        /// <summary>
        /// Fallback address used when neither an explicit endpoint nor a configuration name is set;
        /// stays null if the parameterless constructor is used.
        /// </summary>
        private string _defaultServiceEndpoint;
        #region Constructor

        public ServiceQuery()
        {
        }

        //  Each query passes its default endpoint (from the properties file, else its built-in address).
        public ServiceQuery(string defaultServiceEndpoint)
        {
            Logger.Write("Setting default endpoint = " + defaultServiceEndpoint, Logger.TraceVerbose);
            this._defaultServiceEndpoint = defaultServiceEndpoint;
        }
        #endregion

        public string ServiceEndpoint
        {
            get { return _serviceEndpoint; }
            set
            {
                Logger.Write("Setting endpoint = " + value, Logger.TraceVerbose);
                _serviceEndpoint = value;
            }
        }

        /// <summary>
        /// Resolution order: an explicit ServiceEndpoint wins. Otherwise, if a configuration name
        /// is set, the address of that configuration element is used. Otherwise the constructor
        /// default is used. For example, with ServiceEndpoint empty and a configuration name whose
        /// element address is X, the result is X.
        /// </summary>
        public string EffectiveServiceEndpoint
        {
            get
            {
                string result;

                if (String.IsNullOrEmpty(this.ServiceEndpoint))
                {
                    if (String.IsNullOrEmpty(this.EndpointConfigurationName))
                    {
                        result = _defaultServiceEndpoint;
                    }

                    else
                    {
                        result = serviceEndpointFromEndpointConfiguration();
                    }
                }

                else
                {
                    result = this.ServiceEndpoint;
                }

                return result;
            }
        }

        public string EndpointConfigurationName
        {
            get { return _endpointConfigurationName; }
            set
            {
                // Assigning the current value does nothing. The element is looked up before either
                // field changes, so a failed lookup leaves the previous name and element in place.
                if (_endpointConfigurationName != value)
                {
                    try
                    {
                        var endpointElement = getEndpointElementFromConfiguration(value);
                        Logger.Write("Setting endpoint configuration name = " + value, Logger.TraceVerbose);
                        this._endpointConfigurationName = value;
                        this.endpointConfigurationElement = endpointElement;
                    
                    }
                    catch (InvalidOperationException e)
                    {
                        // Single throws InvalidOperationException when no element, or more than
                        // one, has the name; both cases are reported as not found.
                        Logger.Write("Specified endpoint not found in configuration file. " + value, Logger.TraceError);
                        throw new ArgumentException("Specified endpoint not found in configuration file.", e);
                    }
                    catch (Exception e)
                    {
                        // Other failures, such as a missing client section, are wrapped in
                        // ArgumentException as well.
                        Logger.Write("Unable to load endpoint from configuration file. " + value + e.ToString(), Logger.TraceError);
                        throw new ArgumentException("Unable to load endpoint from configuration file.", e);
                    }
                }
            }
        }

        protected EndpointAddress ServiceEndpointAddress
        {
            // A new EndpointAddress is built on each access, so it reflects the effective endpoint
            // at that moment.
            get { return new EndpointAddress(this.EffectiveServiceEndpoint); }
        }

        /// <summary>
        /// Kept in step with _endpointConfigurationName by its setter; read by
        /// serviceEndpointFromEndpointConfiguration.
        /// </summary>
        private ChannelEndpointElement endpointConfigurationElement { get; set; }

        #region IServiceQuery Members

        /// <summary>
        /// Subclass hooks: initialiseClient creates the client, submit sends the request (in
        /// LodgeQuery it also closes the client on success) and abortClient tears the client down
        /// after a failure.
        /// </summary>
        protected abstract IResponse submit(IRequest request);
        protected abstract void abortClient();
        protected abstract void initialiseClient(bool useMtomBinding);

        public IResponse SendRequest(IRequest request)
        {
            IResponse result;

            try
            {
                // In LodgeQuery, initialiseClient creates a new client on every call, so
                // behaviours added by configureHandlers during submit do not carry over to later
                // requests.
                Logger.Enter(Logger.TraceInfo);

                //  Initialise a client for this request.
                this.initialiseClient(request.MTOM);

                //  Submit the request.

                result = this.submit(request);

                Logger.Exit(Logger.TraceInfo);
            }
            catch (TimeoutException ex)
            {
                // Each handler aborts the client before wrapping and logging the error, since
                // Close would throw on a faulted channel.
                abortClient();

                var timeoutException = new SBRTimeoutException("Timeout occurred calling SBR Core Services.", ex);
                Logger.Write(timeoutException.StackTrace, Logger.TraceError);
                throw timeoutException;
            }
            catch (FaultException ex)
            {
                // FaultException and ProtocolException both derive from CommunicationException, so
                // their handlers must stay above the CommunicationException handler or they would
                // never be reached.
                abortClient();

                // Maps the SOAP fault code to a more specific exception type; see
                // createSBRCoreException.
                var sbrFaultException = createSBRCoreException(ex);
                Logger.Write(sbrFaultException.StackTrace, Logger.TraceError);
                throw sbrFaultException;
            }
            catch (ProtocolException ex)
            {
                abortClient();

                // A ProtocolException is reported as a possible encoding mismatch, where the
                // response comes as MTOM but the client was built with the text encoder.
                var mtomException = new SBRException("Response message may include attachments. Check that the MTOM request flag is set.", ex);

                Logger.Write(mtomException.StackTrace, Logger.TraceError);
                throw mtomException;
            }
            catch (CommunicationException ex)
            {
                abortClient();
                var communicationException = new SBRCommunicationException("Communication Exception connecting to SBR Core Services.", ex);
                Logger.Write(communicationException.StackTrace, Logger.TraceError);
                throw communicationException;
            }
            catch (Exception ex)
            {
                //  Reader quota doesn't get route to this exception handler via the top level exception layer
                //  because xmldictionaryreaderquotas isn't a recognised exception for the unhandled exception handler.
                abortClient();
                Logger.Write(ex.StackTrace, Logger.TraceError);
                // A bare throw rethrows the original exception with its stack trace intact, after
                // the client has been aborted.
                throw;
            }
            return result;
        }

        #endregion

        #region Protected Members
        /// <summary>
        /// Returns one of the two static bindings shared by every query; the assignments below copy
        /// only MaxBytesPerRead and MaxNameTableCharCount from _readerQuotas to the reader quotas
        /// that the binding context exposes.
        /// </summary>
        protected static CustomBinding serviceBinding(bool MTOM)
        {
            CustomBinding binding;
            if (MTOM) binding = _defaultHTTPSMTOMBinding; else binding = _defaultHTTPSBinding;
            //  ReaderQuotas are set so that the SBR specific values are used.
            new BindingContext(binding, new BindingParameterCollection())
                .GetInnerProperty<XmlDictionaryReaderQuotas>().MaxBytesPerRead = _readerQuotas.MaxBytesPerRead;
            new BindingContext(binding, new BindingParameterCollection())
                .GetInnerProperty<XmlDictionaryReaderQuotas>().MaxNameTableCharCount = _readerQuotas.MaxNameTableCharCount;
            return binding;
        }

        /// <summary>
        /// Adds behaviours to the client's endpoint, so it has to run after the client is created
        /// and before the channel is opened by the first call.
        /// </summary>
        protected static void configureHandlers<TChannel>(ClientBase<TChannel> client, IRequest request)
                                                        where TChannel : class
        {
            //  The behaviours are configured each time the query is executed to make the code "more self documenting".
            //  Arguably this is slowing things down but the CSR use-case has to be supported.

            if (request.SchemaValidation)
            {
                // The binding's own reader quotas are passed to the validator together with the
                // schemas from SchemaFactory.
                XmlDictionaryReaderQuotas readerQuotas = client.Endpoint.Binding.GetProperty<XmlDictionaryReaderQuotas>(new BindingParameterCollection());
                client.Endpoint.Behaviors.Add(new SchemaValidationBehavior(true, SchemaFactory.Instance.Schemas, readerQuotas));
            }

            if (request.Signing)
            {
                //  Add the signing behaviour to the serialisation.
                addSigningBehaviour(client,
                                    request.SecurityTokenDetails,
                                    request.BusinessCertificate, request.MTOM);

                // The subscription header is added only when signing is on and a subscription id
                // is given.
                if (request.SoftwareSubscriptionId != null)
                {
                    client.Endpoint.Behaviors.Add(new SecurityHeaderBehavior(request.SoftwareSubscriptionId));
                }
            }

            //  Validation and signing occur outwards from the client.
        }

        protected static IResponse onSuccess(StandardBusinessDocumentMessageType sbdm)
        {
            // Parsing the message into business documents happens in the Response constructor,
            // which throws InvalidOperationException for a malformed message.
            return new Response(sbdm);
        }
        #endregion

        #region Private Members

        private static void addSigningBehaviour<TChannel>(ClientBase<TChannel> client,
                                                         SecurityTokenDetails securityDetails,
                                                         X509Certificate2 businessCertificate,
            bool isMtom) where TChannel : class
        {
            // The business certificate becomes the client's certificate credential. The assertion
            // and proof token from the token details go to the signing behaviour together with the
            // MTOM flag.
            client.ClientCredentials.ClientCertificate.Certificate = businessCertificate;

            //  Add the signing behaviour to the serialisation.
            client.Endpoint.Behaviors.Add(new SbrSigningMessageBehaviour(securityDetails.Assertion,
                                                                              securityDetails.ProofToken, isMtom));
        }

        private string serviceEndpointFromEndpointConfiguration()
        {
            // Only reached when a configuration name is set, and the setter stores the name only
            // together with its matching element.
            return this.endpointConfigurationElement.Address.ToString();
        }

        private ChannelEndpointElement getEndpointElementFromConfiguration(string endpointConfigurationName)
        {
            var section = (ClientSection)ConfigurationManager.GetSection("system.serviceModel/client");
            var endpointConfiguration = section.Endpoints;

            var endpointElementsAvailable = from item in endpointConfiguration.Cast<ChannelEndpointElement>()
                                     select item;


            var matchingEndpoints = from endpointElement in endpointElementsAvailable
                                    where endpointElement.Name == endpointConfigurationName
                                    select endpointElement;

            // Single rather than First: both zero and duplicate names throw
            // InvalidOperationException, which the EndpointConfigurationName setter reports as not
            // found.
            return matchingEndpoints.Single();
        }

        private SBRCoreException createSBRCoreException(FaultException exceptionFromCore)
        {
            SBRCoreException sbrCoreException;

            var message = "Error calling SBR Core Services.";

            // A receiver fault whose subcode name matches the unavailable code exactly (ordinal)
            // becomes SBRUnavailableException, and any other receiver fault becomes
            // SBRReceiverException. A sender fault becomes SBRSenderException, and anything else
            // the base SBRCoreException. All of them carry the same message and the original fault
            // as inner exception.
            if (exceptionFromCore.Code.IsReceiverFault)
            {
                //  Evaluate the fault code.
                var subcode = exceptionFromCore.Code.SubCode;

                if (subcode != null && subcode.Name.Equals("SBR.GEN.FAULT.UNAVAILABLE", StringComparison.Ordinal))
                {
                    sbrCoreException = new SBRUnavailableException(message, exceptionFromCore);
                }

                else
                {

                    sbrCoreException = new SBRReceiverException(message, exceptionFromCore);
                }
            }

            else if (exceptionFromCore.Code.IsSenderFault)
            {
                sbrCoreException = new SBRSenderException(message, exceptionFromCore);
            }

            else
            {
                sbrCoreException = new SBRCoreException(message, exceptionFromCore);
            }
            return sbrCoreException;
        }
        #endregion

    }
}
