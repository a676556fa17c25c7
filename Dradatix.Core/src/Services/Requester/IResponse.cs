/*
 * Read-only view of a service reply: the returned business documents, the receipt, event messages,
 * sender, timestamps and the underlying message.
 */
using System.Collections.ObjectModel;

namespace Dradatix.Core.Services.Requester
{
    public interface IResponse
    {
        System.Collections.ObjectModel.Collection<Dradatix.Core.Services.Model.BusinessDocument> BusinessDocuments { get; }
        LodgementReceiptType LodgementReceipt { get; }
        /// <summary>
        /// This is one of Error, Warning or Information.
        /// </summary>
        Services.MessageEventItemSeverityCodeType MaximumSeverityCode { get; }
        MessageEventType MessageEvent { get; }
        string MessageType { get; }
        Services.StandardBusinessDocumentMessageType SBDM { get; }
        string Sender { get; }
        MessageTimestampType[] Timestamps { get; }
    }
}
