/*
 * Defines the SOAP message contracts and the async result type for the pre-fill report operation.
 * A request wraps a standard business document message in a RequestPreFillReport element of the
 * prefill.02 service namespace. The reply is read back from a ResponsePreFillReport wrapper into
 * the same message type. PreFillReportCompletedEventArgs carries that reply to an event-based
 * async caller.
 */
namespace Dradatix.Core.PreFill {
    using System.Diagnostics;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    using Dradatix.Core.Services;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=true, WrapperName="RequestPreFillReport", WrapperNamespace="http://sbr.gov.au/comn/prefill.02.service")]
    public class RequestPreFillReport {
        
        /// <summary>
        /// The wrapper element is in the service namespace, while this body part is in the
        /// sbdm.02.data namespace, set both for the message contract and for XmlSerializer.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data")]
        public Dradatix.Core.Services.StandardBusinessDocumentMessageType StandardBusinessDocumentMessage;
        
        public RequestPreFillReport() {
        }
        
        public RequestPreFillReport(Dradatix.Core.Services.StandardBusinessDocumentMessageType StandardBusinessDocumentMessage) {
            this.StandardBusinessDocumentMessage = StandardBusinessDocumentMessage;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=true, WrapperName="ResponsePreFillReport", WrapperNamespace="http://sbr.gov.au/comn/prefill.02.service")]
    public class ResponsePreFillReport {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data")]
        public Dradatix.Core.Services.StandardBusinessDocumentMessageType StandardBusinessDocumentMessage;
        
        /// <summary>
        /// There is only a parameterless constructor, because the reply is built by deserialization
        /// rather than by callers.
        /// </summary>
        public ResponsePreFillReport() {
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class PreFillReportCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public PreFillReportCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public ResponsePreFillReport Result {
            get {
                // Throws a TargetInvocationException wrapping Error when the call failed, or an
                // InvalidOperationException when it was cancelled, so a result is returned only
                // for a completed call.
                base.RaiseExceptionIfNecessary();
                // The reply is expected as the first element of results.
                return ((ResponsePreFillReport)(this.results[0]));
            }
        }
    }
}
