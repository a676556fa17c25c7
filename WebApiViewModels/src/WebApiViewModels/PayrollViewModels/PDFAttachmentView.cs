/*
 * Describes one stored PDF for an employee and pay period, with its name, document type, advice
 * number, creation time and the file's raw bytes.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
namespace WebApiViewModels.PayrollViewModels
{
    public class PDFAttachmentView
    {
        [IgnoreDataMember]
        public virtual int idPDFAttachment { get; set; }
        public virtual string attachmentName { get; set; }
        public virtual int EmployeeID { get; set; }
        public virtual string EmpCode { get; set; }
        public virtual DateTime PeriodStart { get; set; }
        public virtual DateTime PeriodEnd { get; set; }
        public virtual DateTime DateCreated { get; set; }
        public virtual int PeriodId { get; set; }
        public virtual string DocumentType { get; set; }
        public virtual int AdviceNumber { get; set; }
        /// <summary>
        /// The whole file is held in this array, so every instance carries the full PDF in memory.
        /// </summary>
        public virtual byte[] AttachmentContents { get; set; }

    }
}
