namespace Dradatix.Core.List {
    using System.Diagnostics;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    using System.Collections.Generic;
    using Dradatix.Core.Services;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=true, WrapperName="RequestList", WrapperNamespace="http://sbr.gov.au/comn/list.02.service")]
    public class RequestList {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data")]
        public Dradatix.Core.Services.StandardBusinessDocumentMessageType StandardBusinessDocumentMessage;
        
        public RequestList() {
        }
        
        public RequestList(Dradatix.Core.Services.StandardBusinessDocumentMessageType StandardBusinessDocumentMessage) {
            this.StandardBusinessDocumentMessage = StandardBusinessDocumentMessage;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=true, WrapperName="ResponseList", WrapperNamespace="http://sbr.gov.au/comn/list.02.service")]
    public class ResponseList {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://sbr.gov.au/comn/sbdm.02.data")]
        public Dradatix.Core.Services.StandardBusinessDocumentMessageType StandardBusinessDocumentMessage;
        
        public ResponseList() {
        }
        
        public ResponseList(Dradatix.Core.Services.StandardBusinessDocumentMessageType StandardBusinessDocumentMessage) {
            this.StandardBusinessDocumentMessage = StandardBusinessDocumentMessage;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class ListCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public ListCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public ResponseList Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((ResponseList)(this.results[0]));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class List02Client : System.ServiceModel.ClientBase<IList02>, IList02 {
        
        private System.ServiceModel.ClientBase<IList02>.BeginOperationDelegate onBeginListDelegate;
        
        private System.ServiceModel.ClientBase<IList02>.EndOperationDelegate onEndListDelegate;
        
        private System.Threading.SendOrPostCallback onListCompletedDelegate;
        
        public List02Client() {
        }
        
        public List02Client(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public List02Client(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public List02Client(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public List02Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public event System.EventHandler<ListCompletedEventArgs> ListCompleted;

        public ResponseList List(RequestList request) {
            return base.Channel.List(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginList(RequestList request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginList(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public ResponseList EndList(System.IAsyncResult result) {
            return base.Channel.EndList(result);
        }
        
        private System.IAsyncResult OnBeginList(object[] inValues, System.AsyncCallback callback, object asyncState) {
            RequestList request = ((RequestList)(inValues[0]));
            return this.BeginList(request, callback, asyncState);
        }
        
        private object[] OnEndList(System.IAsyncResult result) {
            ResponseList retVal = this.EndList(result);
            return new object[] {
                    retVal};
        }
        
        private void OnListCompleted(object state) {
            if ((this.ListCompleted != null)) {
                System.ServiceModel.ClientBase<IList02>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IList02>.InvokeAsyncCompletedEventArgs)(state));
                this.ListCompleted(this, new ListCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void ListAsync(RequestList request) {
            this.ListAsync(request, null);
        }
        
        public void ListAsync(RequestList request, object userState) {
            if ((this.onBeginListDelegate == null)) {
                this.onBeginListDelegate = new System.ServiceModel.ClientBase<IList02>.BeginOperationDelegate(this.OnBeginList);
            }
            if ((this.onEndListDelegate == null)) {
                this.onEndListDelegate = new System.ServiceModel.ClientBase<IList02>.EndOperationDelegate(this.OnEndList);
            }
            if ((this.onListCompletedDelegate == null)) {
                this.onListCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnListCompleted);
            }
            base.InvokeAsync(this.onBeginListDelegate, new object[] {
                        request}, this.onEndListDelegate, this.onListCompletedDelegate, userState);
        }
    }
}
