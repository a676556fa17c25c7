/*
 * Submits a request's business document message to the prefill service through a generated
 * PreFill02Client and passes the reply's message to onSuccess in the base class. The endpoint
 * comes from a properties file key, with the constant below as the fallback. The client made by
 * initialiseClient is shared by submit and abortClient.
 */
namespace Dradatix.Core.Services.Requester
{
    using System.ServiceModel.Channels;
    using Dradatix.Core.PreFill;
    using Dradatix.Core.Util;

    internal class PreFillQuery : ServiceQuery
    {
        private const string ServiceEndpointDefault ="https://sbr.gov.au/services/prefill.02.service"; //default endpoint address

        public PreFillQuery() : base(PropertiesFile.GetProperty("au.gov.sbr.sdk.csr.PrefillEndpoint",ServiceEndpointDefault)) { }

        private PreFill02Client coreServiceClient { get; set; }

        protected override IResponse submit(IRequest request)
        {
            Logger.Enter(Logger.TraceInfo);
            configureHandlers<IPreFill02>(this.coreServiceClient, request);
            // request.SBDM is rebuilt here if the request changed since it was last built. Close
            // runs only when PreFillReport returns normally.
            var responseMessage = onSuccess((this.coreServiceClient.PreFillReport(new RequestPreFillReport(request.SBDM))).StandardBusinessDocumentMessage);
            this.coreServiceClient.Close();
            Logger.Exit(Logger.TraceInfo);
            return responseMessage;
        }

        protected override void abortClient()
        {
            // The null check covers a failure that happens before initialiseClient has created the
            // client.
            if (this.coreServiceClient != null)
            {
                this.coreServiceClient.Abort();
            }
        }
        
        /// <summary>
        /// The client is made in one of three ways: a named configuration with an explicit address,
        /// a named configuration alone, or a binding built by serviceBinding from useMtomBinding
        /// together with the query's address.
        /// </summary>
        protected override void initialiseClient(bool useMtomBinding)
        {
            if (!string.IsNullOrEmpty(this.EndpointConfigurationName))
            {
                if (!string.IsNullOrEmpty(this.ServiceEndpoint))
                {
                    coreServiceClient = new PreFill02Client(this.EndpointConfigurationName, this.ServiceEndpointAddress);
                }
                else
                {
                    coreServiceClient = new PreFill02Client(this.EndpointConfigurationName);
                }
            }
            else
            {
                coreServiceClient = new PreFill02Client(serviceBinding(useMtomBinding), this.ServiceEndpointAddress);
            }

        }
    }
}
