/*
 * Holds one SignalR request and its response: message, sender, recipient and connection
 * identifiers, the request type with single- and multi-valued parameters, and the response body,
 * status code, error text, timestamps and a cancellation flag.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace SignalRCore
{
    public class SignalRMessage
    {
        public Guid MessageId { get; set; }
        public String SenderName { get; set; }
        public String RecipientName { get; set; }
        public Guid DatabaseToken { get; set; }

        public DateTime RequestDate { get; set; }
        public DateTime ResponseDate { get; set; }
        public string Response { get; set; }
        public string InternalError { get; set; }
        public HttpStatusCode ResponseStatusCode { get; set; }

        public string RequestType { get; set; }
        public Dictionary<string, string> RequestParams { get; set; }
        public Dictionary<string, string[]> RequestParamsList { get; set; }

        public bool Cancelled { get; set; }

        public string ConnectionId { get; set; }
    }
}
