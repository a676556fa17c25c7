/*
 * Sends a request's business document message to the prelodge service through a generated
 * PreLodge02Client and hands the returned message to the base class's onSuccess. The base
 * constructor gets its endpoint from a properties file key, or from the constant below as the
 * fallback. initialiseClient creates the client that submit and abortClient then use.
 */
namespace Dradatix.Core.Services.Requester
{
    using System.ServiceModel.Channels;
    using Dradatix.Core.PreLodge;
    using Dradatix.Core.Util;

    internal class PreLodgeQuery : ServiceQuery
    {
        private const string ServiceEndpointDefault = "https://sbr.gov.au/services/prelodge.02.service"; //default endpoint address

        public PreLodgeQuery() : base(PropertiesFile.GetProperty("au.gov.sbr.sdk.csr.PrelodgeEndpoint", ServiceEndpointDefault)) { }

        private PreLodge02Client coreServiceClient { get; set; }

        protected override IResponse submit(IRequest request)
        {
            Logger.Enter(Logger.TraceInfo);
            configureHandlers<IPreLodge02>(this.coreServiceClient, request);
            // Reading request.SBDM builds the message if the request is marked as changed. An
            // exception from PreLodgeReport skips Close and the exit trace.
            var responseMessage = onSuccess((this.coreServiceClient.PreLodgeReport(new RequestPreLodgeReport(request.SBDM))).StandardBusinessDocumentMessage);
            this.coreServiceClient.Close();
            Logger.Exit(Logger.TraceInfo);
            return responseMessage;
        }

        protected override void abortClient()
        {
            if (this.coreServiceClient != null)
            {
                this.coreServiceClient.Abort();
            }
        }        
        
        /// <summary>
        /// A non-empty EndpointConfigurationName selects the named configuration, and
        /// ServiceEndpoint then decides whether an explicit address is passed with it. Without a
        /// configuration name, the binding comes from serviceBinding.
        /// </summary>
        protected override void initialiseClient(bool useMtomBinding)
        {
            if (!string.IsNullOrEmpty(this.EndpointConfigurationName))
            {
                if (!string.IsNullOrEmpty(this.ServiceEndpoint))
                {
                    coreServiceClient = new PreLodge02Client(this.EndpointConfigurationName, this.ServiceEndpointAddress);
                }
                else
                {
                    coreServiceClient = new PreLodge02Client(this.EndpointConfigurationName);
                }
            }
            else
            {
                coreServiceClient = new PreLodge02Client(serviceBinding(useMtomBinding), this.ServiceEndpointAddress);
            }
        }
    }
}
