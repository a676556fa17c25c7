/*
 * Defines the message contracts and the WCF client for the pre-lodge report operation. A
 * RequestPreLodgeReport wraps a standard business document message. The reply wraps one as well,
 * plus a non-repudiation SOAP header. PreLodge02Client forwards each call to the ClientBase
 * channel, either synchronously or as a Begin/End pair.
 */
namespace Dradatix.Core.PreLodge {
    using System.Diagnostics;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    using Dradatix.Core.Services;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=true, WrapperName="RequestPreLodgeReport", WrapperNamespace="http://sbr.gov.au/comn/prelodge.02.service")]
    public class RequestPreLodgeReport {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data")]
        public Dradatix.Core.Services.StandardBusinessDocumentMessageType StandardBusinessDocumentMessage;
        
        public RequestPreLodgeReport() {
        }
        
        public RequestPreLodgeReport(Dradatix.Core.Services.StandardBusinessDocumentMessageType StandardBusinessDocumentMessage) {
            this.StandardBusinessDocumentMessage = StandardBusinessDocumentMessage;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=true, WrapperName="ResponsePreLodgeReport", WrapperNamespace="http://sbr.gov.au/comn/prelodge.02.service")]
    public class ResponsePreLodgeReport {
        
        /// <summary>
        /// This part travels as a SOAP header in the core.02.data namespace rather than in the
        /// body; IsNullable marks its element as nillable for XmlSerializer.
        /// </summary>
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://sbr.gov.au/comn/core.02.data")]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public Dradatix.Core.Services.NonRepudiationType NonRepudiation;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data")]
        public Dradatix.Core.Services.StandardBusinessDocumentMessageType StandardBusinessDocumentMessage;
        
        public ResponsePreLodgeReport() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class PreLodge02Client : System.ServiceModel.ClientBase<IPreLodge02>, IPreLodge02 {
        
        /// <summary>
        /// Takes both binding and address from the named endpoint in the application's
        /// configuration.
        /// </summary>
        public PreLodge02Client(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <summary>
        /// Uses the same configured endpoint, but remoteAddress replaces the address from
        /// configuration.
        /// </summary>
        public PreLodge02Client(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Takes binding and address from code, so no configuration entry is needed.
        /// </summary>
        public PreLodge02Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public ResponsePreLodgeReport PreLodgeReport(RequestPreLodgeReport request) {
            // ClientBase creates the channel on first use from the endpoint the constructor set
            // up; WCF faults and timeouts surface here as exceptions.
            return base.Channel.PreLodgeReport(request);
        }
        
        /// <summary>
        /// Starts the call without blocking. The returned IAsyncResult must later be passed to
        /// EndPreLodgeReport to get the reply or the call's exception. EditorBrowsable Advanced
        /// hides this pair from default IntelliSense lists.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPreLodgeReport(RequestPreLodgeReport request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginPreLodgeReport(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public ResponsePreLodgeReport EndPreLodgeReport(System.IAsyncResult result) {
            return base.Channel.EndPreLodgeReport(result);
        }
    }
}
