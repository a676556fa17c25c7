/*
 * Stores one SBR connection record as plain properties: integer keys and status, a timestamp, and
 * the request, response and receipt text as strings, with no logic or validation. SbrHeaderId is
 * an int, so a record refers to its header by id rather than by object reference.
 */
using System;

namespace WebApiViewModels.PayrollViewModels
{
    public class SbrConnection
    {
        public virtual int idSbrConnection { get; set; }
        public virtual int SbrHeaderId { get; set; }
        public virtual DateTime ConnectionTime { get; set; }
        public virtual int ConnectionStatus { get; set; }
        public virtual int Attempt { get; set; }
        public virtual string Response { get; set; }
        public virtual string DetailedResponse { get; set; }
        public virtual string XbrlRequest { get; set; }
        public virtual string XbrlResponse { get; set; }
        public virtual string ReceiptId { get; set; }
        public virtual string ReceiptPayload { get; set; }
    }
}
