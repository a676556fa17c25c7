/*
 * A logged call that failed: when it ran, its call type, the parameters it sent and the error
 * message.
 */
using System;

namespace WebApiViewModels.FenteVikParyollViewModels
{
    public class McsLogsErrorView
    {
        public virtual DateTime McsLogsDateTime { get; set; }
        public virtual string CallType { get; set; }
        public virtual string McsParams { get; set; }
        public virtual string ErrorMessage { get; set; }
    }
}
