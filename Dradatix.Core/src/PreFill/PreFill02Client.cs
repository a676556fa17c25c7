namespace Dradatix.Core.PreFill {
    using System.Diagnostics;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using System;
    using System.ServiceModel;
    using Dradatix.Core.Services;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class PreFill02Client : System.ServiceModel.ClientBase<IPreFill02>, IPreFill02 {
        
        private System.ServiceModel.ClientBase<IPreFill02>.BeginOperationDelegate onBeginPreFillReportDelegate;
        
        private System.ServiceModel.ClientBase<IPreFill02>.EndOperationDelegate onEndPreFillReportDelegate;
        
        private System.Threading.SendOrPostCallback onPreFillReportCompletedDelegate;

        public PreFill02Client() {
        }
        
        public PreFill02Client(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public PreFill02Client(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PreFill02Client(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public PreFill02Client(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        public event System.EventHandler<PreFillReportCompletedEventArgs> PreFillReportCompleted;

        public ResponsePreFillReport PreFillReport(RequestPreFillReport request) {
            return base.Channel.PreFillReport(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPreFillReport(RequestPreFillReport request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginPreFillReport(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public ResponsePreFillReport EndPreFillReport(System.IAsyncResult result) {
            return base.Channel.EndPreFillReport(result);
        }
        
        private System.IAsyncResult OnBeginPreFillReport(object[] inValues, System.AsyncCallback callback, object asyncState) {
            RequestPreFillReport request = ((RequestPreFillReport)(inValues[0]));
            return this.BeginPreFillReport(request, callback, asyncState);
        }
        
        private object[] OnEndPreFillReport(System.IAsyncResult result) {
            ResponsePreFillReport retVal = this.EndPreFillReport(result);
            return new object[] {
                    retVal};
        }
        
        private void OnPreFillReportCompleted(object state) {
            if ((this.PreFillReportCompleted != null)) {
                System.ServiceModel.ClientBase<IPreFill02>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<IPreFill02>.InvokeAsyncCompletedEventArgs)(state));
                this.PreFillReportCompleted(this, new PreFillReportCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PreFillReportAsync(RequestPreFillReport request) {
            this.PreFillReportAsync(request, null);
        }
        
        public void PreFillReportAsync(RequestPreFillReport request, object userState) {
            if ((this.onBeginPreFillReportDelegate == null)) {
                this.onBeginPreFillReportDelegate = new System.ServiceModel.ClientBase<IPreFill02>.BeginOperationDelegate(this.OnBeginPreFillReport);
            }
            if ((this.onEndPreFillReportDelegate == null)) {
                this.onEndPreFillReportDelegate = new System.ServiceModel.ClientBase<IPreFill02>.EndOperationDelegate(this.OnEndPreFillReport);
            }
            if ((this.onPreFillReportCompletedDelegate == null)) {
                this.onPreFillReportCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPreFillReportCompleted);
            }
            base.InvokeAsync(this.onBeginPreFillReportDelegate, new object[] {
                        request}, this.onEndPreFillReportDelegate, this.onPreFillReportCompletedDelegate, userState);
        }
    }
}
