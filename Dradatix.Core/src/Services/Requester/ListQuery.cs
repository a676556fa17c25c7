/*
 * Sends a request's business document message to the list service through a generated List02Client
 * and passes the reply's message to the base class's onSuccess. The base constructor reads the
 * endpoint from a properties file key, with the constant below as the fallback. submit and
 * abortClient both work on the client that initialiseClient creates.
 */
namespace Dradatix.Core.Services.Requester
{
    using System.ServiceModel.Channels;
    using Dradatix.Core.List;
    using Dradatix.Core.Util;

    internal class ListQuery : ServiceQuery
    {
        
        private const string ServiceEndpointDefault = "https://sbr.gov.au/services/list.02.service"; //default endpoint address
        public ListQuery() : 
            base(PropertiesFile.GetProperty("au.gov.sbr.sdk.csr.ListEndpoint",ServiceEndpointDefault)) 
        { 
        }

        private List02Client coreServiceClient { get; set; }

        protected override IResponse submit(IRequest request)
        {
            Logger.Enter(Logger.TraceInfo);
            // Reading request.SBDM rebuilds the message if the request changed since its last
            // build. If List throws, Close is not reached, and abortClient is the override that
            // can shut the channel.
            configureHandlers<IList02>(this.coreServiceClient, request);
            var responseMessage = onSuccess((this.coreServiceClient.List(new RequestList(request.SBDM))).StandardBusinessDocumentMessage);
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

        protected override void initialiseClient(bool useMtomBinding)
        {
            // A named endpoint configuration takes priority over a built binding. Within a named
            // configuration, a non-empty ServiceEndpoint supplies the address; otherwise the
            // configuration supplies it.
            if (!string.IsNullOrEmpty(this.EndpointConfigurationName))
            {
                if (!string.IsNullOrEmpty(this.ServiceEndpoint))
                {
                    coreServiceClient = new List02Client(this.EndpointConfigurationName, this.ServiceEndpointAddress);
                }
                else
                {
                    coreServiceClient = new List02Client(this.EndpointConfigurationName);
                }
            }
            else
            {
                coreServiceClient = new List02Client(serviceBinding(useMtomBinding), this.ServiceEndpointAddress);
            }

        }
      }
}
