/*
 * Serves pay advice summaries and PDFs from the payroll and common databases through a
 * PayAdviceManager. Stored PDF bytes are decrypted with the native DecryptFile function from
 * bpFileCrypt.dll. Decryption goes through the filesystem: the encrypted bytes are written to a
 * file, the native call writes the plain PDF to a second file, and that file is read back into
 * memory. GetPayAdvicePDFSingle and GetPayAdvicePDFEmpChangedSince decrypt by default; passing
 * decryptPdf as false returns the stored bytes. The ValbedorDbContext constructor must run before
 * any query, and callers call Dispose to roll back, close and dispose both sessions.
 */
using DorriRex.Managers;
using DorriRex.Utils;
using NHibernate;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using WebUtils.Utils;
using WebApiViewModels.PayrollViewModels;

namespace DorriRex.Controllers
{
    public class PayAdviceController
    {

        public readonly ValbedorDbContext ValbedorDbContext;
        public ISessionFactory ValbedorContext;
        public ISessionFactory CommonContext;
        public PayAdviceManager payAdviceManager;
        public readonly ISession Session;
        public readonly ISession CommonSession;

        /// <summary>
        /// Takes the input path, the output path and the validator as StringBuilders. Both
        /// DecryptPdf overloads treat a return value of 0 as success and any other value as
        /// failure.
        /// </summary>
        [DllImport("bpFileCrypt.dll", EntryPoint = "DecryptFile")]
        private static extern UInt32 DecryptFile(StringBuilder inputFilename, StringBuilder outputFilename, StringBuilder validator);

        public PayAdviceController()
        {

        }

        public PayAdviceController(ValbedorDbContext valbedorDbContext)
        {
            this.ValbedorDbContext = valbedorDbContext;
            ValbedorContext = Helper.CreatePayrollSession(this.ValbedorDbContext);
            CommonContext = Helper.CreateCommonSession(this.ValbedorDbContext);
            Session = ValbedorContext.OpenSession();
            CommonSession = CommonContext.OpenSession();
            payAdviceManager = new PayAdviceManager(Session, CommonSession);
        }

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

            this.payAdviceManager = null;
        }

        public List<PayAdvicePDFIdsView> GetPayAdvicePDFIds(DateTime periodEndDateFrom, DateTime periodEndDateTo)
        {
            // The manager's third argument is fixed to an empty string here, and
            // GetPayAdviceSummaryIds does the same.
            return payAdviceManager.GetPayAdvicePDFIds(periodEndDateFrom, periodEndDateTo, "");
        }

        public List<PayAdvicePDFView> GetPayAdvicePDF(int id)
        {
            return payAdviceManager.GetPayAdvicePDF(id);
        }

        public PayAdvicePDFView GetPayAdvicePDFSingle(string empCode, DateTime periodEndDate, int? adviceNumber = null, DateTime? adviceDate = null, int? payAdvicePDFId = null, bool decryptPdf = true)
        {

            var result = payAdviceManager.GetPayAdvicePDFSingle(empCode,
                periodEndDate,
                adviceNumber,
                adviceDate,
                payAdvicePDFId);
            // Decrypts only when asked to, when a record was found, and when the record holds at
            // least one byte. Empty contents are returned as stored.
            if (decryptPdf && result != null && result.PDFContents.Count() > 0)
            {
                result.PDFContents = DecryptPdf(result.PDFContents);
            }

            return result;
        }

        public List<PayAdvicePDFView> GetPayAdvicePDFEmpChangedSince(string empCode, DateTime? changedSince = null, bool decryptPdf = true)
        {
            var result = payAdviceManager.GetPayAdvicePDFEmpChangedSince(empCode, changedSince);

            // Every record in the list is decrypted in place. If decryption fails for one record,
            // the exception leaves the loop after the earlier records have already been
            // overwritten.
            if (result != null & decryptPdf)
            {
                foreach (PayAdvicePDFView payAdvice in result)
                {
                    payAdvice.PDFContents = DecryptPdf(payAdvice.PDFContents);
                }
            }
            return result;
        }

        public PayAdviceSummaryView GetSinglePayAdviceSummary(int idEmployeeAdvice)
        {
            return payAdviceManager.GetSinglePayAdviceSummary(idEmployeeAdvice);
        }

        public List<PayAdviceSummaryIdsView> GetPayAdviceSummaryIds(DateTime PeriodEndDateFrom, DateTime PeriodEndDateTo)
        {
            return payAdviceManager.GetPayAdviceSummaryIds(PeriodEndDateFrom, PeriodEndDateTo, "");
        }

        public PagedObject<PayAdviceSummaryView> GetPayAdviceSummary(DateTime periodEndDateFrom, DateTime periodEndDateTo, string empCode, int page = 1, int pageSize = 10)
        {
            return payAdviceManager.GetPayAdviceSummary(periodEndDateFrom, periodEndDateTo, empCode, page, pageSize);
        }

        /// <summary>
        /// This overload is picked by argument types: a changedSince date and a payFrequency return
        /// pages of PaymentDetailView rather than PayAdviceSummaryView.
        /// </summary>
        public PagedObject<PaymentDetailView> GetPayAdviceSummary(DateTime changedSince, string payFrequency, int page = 1, int pageSize = 10)
        {
            return payAdviceManager.GetPayAdviceSummary(changedSince, payFrequency, page, pageSize);
        }

        public PagedObject<PayAdviceSummaryView> GetPayAdviceSummaryChangedSince(DateTime periodEndDateFrom, DateTime periodEndDateTo, string empCode)
        {
            return payAdviceManager.GetPayAdviceSummaryChangedSince(periodEndDateFrom, periodEndDateTo, empCode);
        }

        /// <summary>
        /// On success, returns the bytes the native call wrote; on any nonzero result, throws an
        /// IOException.
        /// </summary>
        public byte[] DecryptPdf(byte[] inPdfData)
        {
            //Create a temporary file on the local filesystem
            //and save the input pdf binary data in it:
            var temporaryFilename = Path.GetTempFileName();

            // Path.GetTempFileName has already created an empty file with a unique name. The input
            // goes into that file, and the output path is the same name plus .pdf, so tmpA1.tmp
            // becomes tmpA1.tmp.pdf.
            try
            {
                // The writer is closed before the native call so the bytes are flushed to disk and
                // the file is no longer held open when DecryptFile reads it.
                var memoryTempWriter = new BinaryWriter(new FileStream(temporaryFilename, FileMode.Create, FileAccess.ReadWrite));
                memoryTempWriter.Write(inPdfData);
                memoryTempWriter.Close();

                //Invoke the file decryption utility function:
                StringBuilder inputFilename = new StringBuilder(temporaryFilename);
                StringBuilder outputFilename = new StringBuilder(temporaryFilename + ".pdf");

                StringBuilder validator = new StringBuilder("YOUR_VALIDATOR_HERE");

                // On success, ReadAllBytes replaces this buffer, so the result has the decrypted
                // file's length, not the input's.
                var outPdfData = new byte[inPdfData.Length];
                if (DecryptFile(inputFilename, outputFilename, validator) == 0)
                {
                    //Read the decrypted (it was encrypted at the source) pdf binary data
                    //from the output file into a byte buffer:
                    outPdfData = System.IO.File.ReadAllBytes(outputFilename.ToString());

                    //delete the temporary filename:

                    if (System.IO.File.Exists(temporaryFilename))
                    {
                        // Cleanup errors are only written to the console, so a decrypted result is
                        // still returned even if a file cannot be removed.
                        try
                        {
                            System.IO.File.Delete(temporaryFilename);
                        }
                        catch (System.IO.IOException ex)
                        {
                            Console.Write(ex.Message);
                        }
                    }

                    if (System.IO.File.Exists(temporaryFilename + ".pdf"))
                    {
                        try
                        {
                            System.IO.File.Delete(temporaryFilename + ".pdf");
                        }

                        catch (System.IO.IOException ex)
                        {
                            Console.Write(ex.Message);
                        }
                    }
                }
                else
                {
                    // Thrown inside the try, so the catch below writes its message to the console
                    // and rethrows it.
                    throw new IOException("Decryption of the PDF data failed.");
                }

                return outPdfData;
            }
            catch (System.IO.IOException ex)
            {
                Console.Write(ex.Message);
                // A bare throw keeps the original stack trace. IOExceptions from writing, reading
                // or the failure branch pass through here, while other exception types skip the
                // catch.
                throw;
            }
        }

        /// <summary>
        /// Writes into a folder the caller chooses instead of the temp folder, and leaves the
        /// decrypted file there. For outputPath C:\out and outputFileName a.pdf, the input goes to
        /// C:\out\encrypted_a.pdf, the plain PDF to C:\out\a.pdf, and only the encrypted file is
        /// deleted.
        /// </summary>
        public byte[] DecryptPdf(byte[] inPdfData, string outputPath, string outputFileName)
        {
            // Adds a trailing backslash so that plain string concatenation forms a valid path;
            // C:\out becomes C:\out\.
            if (!outputPath.EndsWith(@"\")) outputPath += @"\";
            var encryptedOutputFilePath = outputPath + @"encrypted_" + outputFileName;

            try
            {
                //Save the input pdf binary data as encrypted_<outputFileName> in the output folder:
                var memoryTempWriter = new BinaryWriter(new FileStream(encryptedOutputFilePath, FileMode.Create, FileAccess.ReadWrite));
                memoryTempWriter.Write(inPdfData);
                memoryTempWriter.Close();

                //Invoke the file decryption utility function:
                StringBuilder inputFilename = new StringBuilder(encryptedOutputFilePath);
                // Replace removes every occurrence of encrypted_ in the whole path, including any
                // that appear in the folder name or in outputFileName itself.
                StringBuilder outputFilename = new StringBuilder(encryptedOutputFilePath.Replace("encrypted_", string.Empty));

                StringBuilder validator = new StringBuilder("YOUR_VALIDATOR_HERE");

                // When the native call returns nonzero, this overload does not throw; it returns
                // this zero-filled array with the input's length.
                var outPdfData = new byte[inPdfData.Length];
                if (DecryptFile(inputFilename, outputFilename, validator) == 0)
                {
                    //Read the decrypted (it was encrypted at the source) pdf binary data
                    //from the output file into a byte buffer:
                    outPdfData = System.IO.File.ReadAllBytes(outputFilename.ToString());

                    //delete the temporary filename:
                    if (System.IO.File.Exists(encryptedOutputFilePath))
                    {
                        try
                        {
                            System.IO.File.Delete(encryptedOutputFilePath);
                        }
                        catch (System.IO.IOException ex)
                        {
                            Console.Write(ex.Message);
                        }
                    }
                }

                return outPdfData;
            }
            catch (System.IO.IOException ex)
            {
                Console.Write(ex.Message);
                // Rethrows with the original stack trace after writing the message to the console.
                throw;
            }
        }
    }
}
