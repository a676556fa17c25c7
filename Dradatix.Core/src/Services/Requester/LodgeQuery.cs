namespace Dradatix.Core.Services.Requester
{
    #region using Directives

    using System;
    using System.Security.Authentication;
    using System.ServiceModel;
    using Lodge;
    using Security;
    using Signing;
    using Util;
    using Validation.Schema;

    #endregion

    // ReSharper disable InconsistentNaming
    internal class LodgeQuery : ServiceQuery
        // ReSharper restore InconsistentNaming
    {
        /// <summary>
        /// Used only when the properties file has no LodgeEndpoint entry.
        /// </summary>
        private const string ServiceEndpointDefault = "https://sbr.gov.au/services/lodge.02.service";
        

        #region Constructors

        public LodgeQuery()
            : base(PropertiesFile.GetProperty("au.gov.sbr.sdk.csr.LodgeEndpoint", ServiceEndpointDefault))
        {
        }

        #endregion

        #region Properties

        //  Client used for all calls to the service.
        private Lodge02Client coreServiceClient { get; set; }
        #endregion

        #region IServiceQuery Members

        /// <summary>
        /// Expects initialiseClient to have set coreServiceClient first. Failures escape without
        /// closing; SendRequest catches them and aborts the client.
        /// </summary>
        protected override IResponse submit(IRequest request)
        {
            Logger.Enter(Logger.TraceInfo);

            IResponse response;

            //  Create Lodge request from Service request.
            var lodgeRequest = new RequestLodgeReport(request.SBDM);

            //  Configure the client with validation and signing behaviours in a way that is thread-safe.
            ServiceQuery.configureHandlers<ILodge02>(coreServiceClient, request);

            //  Execute the call.
            var lodgeResponse = coreServiceClient.LodgeReport(lodgeRequest);

            //  Report success.
            response = onSuccess(lodgeResponse.StandardBusinessDocumentMessage);

            //  All is well so close the client.
            coreServiceClient.Close();
            Logger.Exit(Logger.TraceInfo);
            return response;
        }

        protected override void abortClient()
        {
            if (coreServiceClient != null)
                coreServiceClient.Abort();
        }

        /// <summary>
        /// A named configuration wins over the built-in binding; an explicit ServiceEndpoint only
        /// overrides that configuration's address. A new client is built for every request, so
        /// behaviours added by configureHandlers do not pile up.
        /// </summary>
        protected override void initialiseClient(bool useMtomBinding)
        {
            // Create a client for use with the service endpoint with the specified binding.
            if (!String.IsNullOrEmpty(EndpointConfigurationName))
            {
                if (!String.IsNullOrEmpty(ServiceEndpoint))
                {
                    coreServiceClient = new Lodge02Client(EndpointConfigurationName, this.ServiceEndpointAddress);
                }
                else
                {
                    coreServiceClient = new Lodge02Client(EndpointConfigurationName);
                }
            }
            else
            {
                coreServiceClient = new Lodge02Client(ServiceQuery.serviceBinding(useMtomBinding), this.ServiceEndpointAddress);
            }
        }
        #endregion
    }
}
