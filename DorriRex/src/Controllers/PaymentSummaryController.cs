/*
 * Returns payment summary PDFs and data for financial years and decrypts stored PDF bytes on the
 * way out. The context constructor opens two NHibernate sessions and gives both to
 * PaymentSummaryManager: one from the payroll factory and one from the common factory. The
 * parameterless constructor leaves them null, so the get methods need the other constructor.
 * Dispose rolls back any active transaction and closes each session, then sets the manager to
 * null.
 */
using DorriRex.Managers;
using NHibernate;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using WebApiViewModels.PayrollViewModels;
using WebApiViewModels.Utils;
using WebUtils.Utils;

namespace DorriRex.Controllers
{
    public class PaymentSummaryController
    {
        #region Classes Fields, PropertiesConstructors, Destructors

        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public ISessionFactory CommonContext;
        public PaymentSummaryManager paymentSummaryManager;
        public readonly ISession Session;
        public readonly ISession CommonSession;
        public PaymentSummaryController()
        {
        }

        public PaymentSummaryController(ValbedorDbContext valbedorDbContext)
        {
            ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Utils.Helper.CreatePayrollSession(ValbedorDbContext);
            CommonContext = Utils.Helper.CreateCommonSession(ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            CommonSession = CommonContext.OpenSession();
            paymentSummaryManager = new PaymentSummaryManager(Session, CommonSession);
        }

        /// <summary>
        /// Dispose the Session
        /// Dispose the commonSession
        /// </summary>
        public void Dispose()
        {
            if (Session != null)
            {
                if (Session.Transaction.IsActive)
                {
                    Session.Transaction.Rollback();
                }
                Session.Close();
                Session.Dispose();
            }
            if (CommonSession != null)
            {
                if (CommonSession.Transaction.IsActive)
                {
                    CommonSession.Transaction.Rollback();
                }
                CommonSession.Close();
                CommonSession.Dispose();
            }
            paymentSummaryManager = null;
        }
        #endregion Classes Fields, PropertiesConstructors, Destructors
        public PaymentSummaryPDFView GetPaymentSummaryPdfSingle(string empCode, int financialYear)
        {
            PaymentSummaryPDFView pdfView = paymentSummaryManager.GetPaymentSummaryPDFSingleView(empCode, financialYear);
            // Decryption runs only when contents exist and hold at least one byte. A null view,
            // null contents or an empty array is returned as the manager gave it.
            if (pdfView != null && pdfView.PDFContents != null && pdfView.PDFContents.Count() > 0)
            {
                pdfView.PDFContents = DecryptPdf(pdfView.PDFContents);
            }
            return pdfView;
        }

        public PagedObject<PaymentSummaryPDFView> GetPaymentSummaryPdfList(int financialYear, int page = 1, int pageSize = 10)
        {
            // page and pageSize pass straight to the manager. Only that page's items are
            // decrypted, in place, each with its own native call and pair of temp files.
            PagedObject<PaymentSummaryPDFView> pdfView = paymentSummaryManager.GetPaymentSummaryPdfView(financialYear, page, pageSize);
            for (int i = 0; i < pdfView.Items.Count; i++)
            {
                // Each item is decrypted on its own; an item with null or empty contents is left
                // unchanged.
                if (pdfView.Items[i] != null && pdfView.Items[i].PDFContents != null && pdfView.Items[i].PDFContents.Count() > 0)
                {
                    pdfView.Items[i].PDFContents = DecryptPdf(pdfView.Items[i].PDFContents);
                }
            }
            return pdfView;
        }

        /// <summary>
        /// empCode defaults to null and passes through with the year range and paging values. Data
        /// views are returned without decryption.
        /// </summary>
        public PagedObject<PaymentSummaryDataView> GetPaymentSummaryData(int financialYearFrom, int financialYearTo, string empCode=null, int page = 1, int pageSize = 10)
        {
            return paymentSummaryManager.GetPaymentSummaryDataView(financialYearFrom, financialYearTo, empCode, page, pageSize);
        }

        /// <summary>
        /// The native routine takes the input path, output path and validator as StringBuilder
        /// buffers and returns a uint status code.
        /// </summary>
        [DllImport("bpFileCrypt.dll")]
        private static extern uint DecryptFile(
        StringBuilder inputFilename,
        StringBuilder outputFilename,
        StringBuilder validator);

        /// <summary>
        /// The bytes go through disk because the native routine works on file names.
        /// GetTempFileName creates an empty file, which is then overwritten with the input. The
        /// decrypted copy is read from the same path plus ".pdf", so tmp1A.tmp becomes
        /// tmp1A.tmp.pdf.
        /// </summary>
        public byte[] DecryptPdf(byte[] inPdfData)
        {
            //decrypt using temp file
            string TempFilePath = System.IO.Path.GetTempFileName();
            try
            {
                BinaryWriter Writer = null;
                // The writer is closed before the native call so the whole input is flushed to the
                // file the routine reads.
                Writer = new BinaryWriter(new FileStream(TempFilePath, FileMode.Create, FileAccess.ReadWrite));
                Writer.Write(inPdfData);
                Writer.Close();
                StringBuilder SbFilename = new StringBuilder(TempFilePath);
                StringBuilder SbOutputFilename = new StringBuilder(TempFilePath + ".pdf");
                StringBuilder keyValidator = new StringBuilder("<KEY_VALIDATOR>");
                byte[] outData = new byte[inPdfData.Length];
                // The native call writes the decrypted copy beside the input with a ".pdf" suffix
                // and returns 0 on success; on any other code the method throws and leaves both
                // temp files on disk.
                if (DecryptFile(SbFilename, SbOutputFilename, keyValidator) == 0) //Decrypt the file.  0 = Success
                {
                    // The decrypted file replaces the preallocated buffer, so the result has the
                    // output file's length, not the input's.
                    outData = File.ReadAllBytes(SbOutputFilename.ToString());
                    // Deleting is best effort. An IOException is written to the console and
                    // swallowed, so a locked file does not lose the decrypted result.
                    if (File.Exists(TempFilePath))
                    {
                        try
                        {
                            File.Delete(TempFilePath);
                        }
                        catch (IOException e)
                        {
                            Console.Write(e.ToString());
                        }
                    }
                    if (File.Exists(TempFilePath + ".pdf"))
                    {
                        try
                        {
                            File.Delete(TempFilePath + ".pdf");
                        }
                        catch (IOException e)
                        {
                            Console.Write(e.ToString());
                        }
                    }
                }
                else
                {
                    throw new IOException("Decryption of the PDF data failed.");
                }
                return outData;
            }
            catch (IOException e)
            {
                // Only IOException is logged and rethrown. That covers the write, the read and the
                // failure thrown above, while other exception types pass up unlogged.
                Console.Write(e.ToString());
                throw;
            }

        }
    }
}
