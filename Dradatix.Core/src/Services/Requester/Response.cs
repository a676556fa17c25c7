/*
 * Turns a standard business document message returned by a service into a response object. Header
 * properties are read from the message on each access. The constructor builds one BusinessDocument
 * for each header entry and pairs it with the body instance that has the same sequence number,
 * then adds that entry's attachments, paired the same way. A malformed message is reported as
 * InvalidOperationException with the original cause attached.
 */
using System.Collections.ObjectModel;
using SBDM = Dradatix.Core.Services.Model;

namespace Dradatix.Core.Services.Requester
{
    #region using Directives

    using System;
    using System.Linq;
    using Util;

    #endregion

    public class Response : IResponse
    {
        #region Properties

        public Collection<SBDM.BusinessDocument> BusinessDocuments { get; private set; }

        /// <summary>
        /// These getters dereference the header, and Sender and MaximumSeverityCode a nested part
        /// too, on every access, so they throw if any of those parts is missing.
        /// </summary>
        public MessageTimestampType[] Timestamps
        {
            get { return this.SBDM.StandardBusinessDocumentHeader.MessageTimestamps; }
        }

        public LodgementReceiptType LodgementReceipt
        {
            get { return this.SBDM.StandardBusinessDocumentHeader.LodgementReceipt; }
        }

        public string MessageType
        {
            get { return this.SBDM.StandardBusinessDocumentHeader.MessageTypeText; }
        }

        public string Sender
        {
            get { return this.SBDM.StandardBusinessDocumentHeader.Sender.IdentificationDetailsIdentifierDesignationText; }
        }

        public MessageEventType MessageEvent
        {
            get { return this.SBDM.StandardBusinessDocumentHeader.MessageEvent; }
        }

        public MessageEventItemSeverityCodeType MaximumSeverityCode
        {
            get { return this.SBDM.StandardBusinessDocumentHeader.MessageEvent.MessageEventMaximumSeverityCode; }
        }

        public StandardBusinessDocumentMessageType SBDM { get; internal set; }
        #endregion

        internal Response(StandardBusinessDocumentMessageType sbdm)
        {
            this.SBDM = sbdm;
            this.BusinessDocuments = new Collection<SBDM.BusinessDocument>();

            try
            {
                // A message whose header lists no business documents yields an empty
                // BusinessDocuments collection and needs no body.
                if (this.SBDM.StandardBusinessDocumentHeader.BusinessDocuments != null)
                {
                    foreach (var currentBusinessDocument in this.SBDM.StandardBusinessDocumentHeader.BusinessDocuments)
                    {
                        //  Assume if the sequence number is missing then something has gone horribly wrong.
                        if (String.IsNullOrEmpty(currentBusinessDocument.BusinessDocumentSequenceNumber))
                            throw new ArgumentNullException("currentBusinessDocument.BusinessDocumentSequenceNumber", "Argument is null or empty");

                        //  Assume if the body is missing for a response where sbdh contains document info then something has gone horribly wrong.
                        if (this.SBDM.StandardBusinessDocumentBody == null)
                            throw new InvalidOperationException("SBDH contains business document instance information but no SBDB provided.");

                        // Sequence numbers are compared as integers, so "01" in the body matches
                        // "1" in the header; Single throws InvalidOperationException when no
                        // instance or more than one matches, and the handler below rewraps it.
                        var businessDocumentInstance = this.SBDM.StandardBusinessDocumentBody.BusinessDocumentInstances.Single(bdi => Convert.ToInt32(bdi.BusinessDocumentSequenceNumber) == Convert.ToInt32(currentBusinessDocument.BusinessDocumentSequenceNumber));
                        var serviceDocument = new SBDM.BusinessDocument(currentBusinessDocument, businessDocumentInstance);

                        this.BusinessDocuments.Add(serviceDocument);

                        if (currentBusinessDocument.Attachments != null)
                            foreach (var currentAttachment in currentBusinessDocument.Attachments)
                            {
                                //  Assume if the sequence number is missing then something has gone horribly wrong.
                                if (String.IsNullOrEmpty(currentAttachment.MessageAttachmentSequenceNumber))
                                    throw new ArgumentNullException("currentAttachment.MessageAttachmentSequenceNumber", "Argument is null or empty");

                                // Each attachment is matched against all body attachment instances
                                // with the same integer comparison and must match exactly one.
                                var attachmentInstance = this.SBDM.StandardBusinessDocumentBody.AttachmentInstances.Single(ai => Convert.ToInt32(ai.MessageAttachmentSequenceNumber) == Convert.ToInt32(currentAttachment.MessageAttachmentSequenceNumber));
                                serviceDocument.AddAttachment(currentAttachment, attachmentInstance);
                            }
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                Logger.Write(ex.StackTrace, Logger.TraceError);
                // Catches both the Single failures and the missing-body check above, so both come
                // out with this message.
                throw new InvalidOperationException("Response SBDM is not well formed.  Missing or duplicate instance for a document or attachment. ", ex);
            }
            catch (ArgumentNullException ex)
            {
                Logger.Write(ex.StackTrace, Logger.TraceError);
                // ArgumentNullException is not an InvalidOperationException, so missing sequence
                // numbers need their own handler, which converts them to the same outer exception
                // type.
                throw new InvalidOperationException("Response SBDM is not well formed.  Missing sequence number for a document or attachment.", ex);
            }
        }
    }
}
