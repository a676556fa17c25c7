/*
 * Tracks one SBR record: creation and status times, an integer status, an attempt count, response
 * texts, the service type and parameters, receipt details and the SBR document id.
 */
using System;
using System.ServiceModel;
namespace WebApiViewModels.PayrollViewModels
{
	public class SbrHeader
	{
		public virtual int idSbrHeader { get; set; }

		public virtual DateTime DateCreated { get; set; }

		public virtual DateTime StatusDate { get; set; }

		public virtual int Status { get; set; }

		public virtual int AttemptCount { get; set; }

		public virtual string  Response { get; set; }

		public virtual string  DetailedResponse { get; set; }

		public virtual string  ServiceType { get; set; }

		public virtual string  ServiceParameters { get; set; }

		public virtual string  ReceiptId { get; set; }

		public virtual string  ReceiptPayload { get; set; }

		public virtual int SbrDocumentId { get; set; }
	}
}
