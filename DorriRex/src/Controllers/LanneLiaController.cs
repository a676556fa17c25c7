/*
 * Builds the outgoing LanneLia message for a pay event and writes the service's replies back to
 * the database. A header id is resolved through SbrController to its SbrDocumentId, and that value
 * is the pay event id used by PayEvnt0003Controller. The outgoing text is one parent record
 * followed by one child record per employee. A reply is handled in one of two ways. It is either
 * mapped to a header status and stored with its serialized form as a connection row, or split into
 * employer and employee error texts saved against the pay event and its employee rows.
 */
using DorriRex.Utils;
using SbrConnectUtilsLib;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using WebApiViewModels.LanneLia;
using WebApiViewModels.Utils;

namespace DorriRex.Controllers
{
    /// <summary>
    /// Keeps one ValbedorDbContext. Each method creates its own SbrController and
    /// PayEvnt0003Controller over that context and disposes them before it returns.
    /// </summary>
    public class LanneLiaController
    {
        private ValbedorDbContext _ctx;
        public LanneLiaController(ValbedorDbContext dbContext)
        {
            this._ctx = dbContext;
        }
        /// <summary>
        /// Maps service message statuses to header statuses. Schema and business failures become
        /// Failure, technical and no-customer validation failures become Questioned, and a passed
        /// validation becomes Lodged. Schema-accepted messages, direct or from an agent, become
        /// Transacted. Any value not listed falls to Processed, so VALIDATION_FAILED_NO_CUSTOMERS
        /// gives Questioned rather than Failure.
        /// </summary>
        private SbrEnums.SbrHeaderStatus MapLanneLiaStatusToSageSbrHeaderStatus(WebApiViewModels.LanneLia.messageStatus status)
        {
            switch (status)
            {
                case messageStatus.SCHEMA_INVALID: return SbrEnums.SbrHeaderStatus.Failure;
                case messageStatus.SCHEMA_INVALID_FROM_AGENT: return SbrEnums.SbrHeaderStatus.Failure;
                case messageStatus.VALIDATION_FAILED_TECHNICAL: return SbrEnums.SbrHeaderStatus.Questioned;
                case messageStatus.VALIDATION_FAILED_ALL: return SbrEnums.SbrHeaderStatus.Failure;
                case messageStatus.VALIDATION_FAILED_BUSINESS: return SbrEnums.SbrHeaderStatus.Failure;
                case messageStatus.VALIDATION_FAILED_NO_CUSTOMERS: return SbrEnums.SbrHeaderStatus.Questioned;
                case messageStatus.VALIDATION_OK: return SbrEnums.SbrHeaderStatus.Lodged;
                case messageStatus.SCHEMA_OK: return SbrEnums.SbrHeaderStatus.Transacted;
                case messageStatus.RECEIVED: return SbrEnums.SbrHeaderStatus.Received;
                case messageStatus.SCHEMA_OK_FROM_AGENT: return SbrEnums.SbrHeaderStatus.Transacted;
                case messageStatus.SCHEMA_OK_PENDING_SUBMISSION: return SbrEnums.SbrHeaderStatus.Pending;
                case messageStatus.SUBMISSION_FAILED_OTHER: return SbrEnums.SbrHeaderStatus.Error;
                default: return SbrEnums.SbrHeaderStatus.Processed;
            }
        }
        public string ToTitleCase(string value)
        {
            // Lowercasing first matters because TextInfo.ToTitleCase leaves words that are
            // entirely uppercase unchanged. For example, SCHEMA_OK_FROM_AGENT becomes "schema ok
            // from agent" and then "Schema Ok From Agent". A null value throws from Replace.
            return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(value.Replace('_', ' ').ToLower());
        }

        public string GetPayEvnt003BySbrHeaderId(int sbrHeaderId, bool isUpdate)
        {
            // This version is the suffix in every DocumentID, so the parent id is
            // "<payEventId>.0". SaveResponseToPayEvent compares error document ids against that
            // same "<id>.0" form.
            const int edtVersion = 0;
            string payEvntMsg = "";
            List<string> payEvntEmpMsg = new List<string>();
            List<int> tempIds = new List<int>();

            using SbrController sbrController = new SbrController(_ctx);
            var sbrHeader = sbrController.GetSbrHeaderById(sbrHeaderId);

            // The reader is built from the context exposed by sbrController. The finally block
            // disposes it even when reading throws, and always before the text is assembled.
            PayEvnt0003Controller payEvnt003Processor = new PayEvnt0003Controller(sbrController.ValbedorDbContext);
            try
            {
                // The read fills the parent message, one message per employee and a parallel id
                // list. tempIds[i] must line up with payEvntEmpMsg[i], because each child's
                // DocumentID takes the id at the same position.
                payEvnt003Processor.ReadPayEvntFromPayEventId(sbrHeader.SbrDocumentId, isUpdate, out payEvntMsg, out payEvntEmpMsg, out tempIds);
            }
            finally
            {
                payEvnt003Processor.Dispose();
            }

            string payEventId = sbrHeader.SbrDocumentId.ToString();
            StringBuilder payEvntMsgs = new StringBuilder();
            // The parent delimiter has type PARENT and is followed directly by the parent message.
            // For pay event 512 it reads DocumentID="512.0".
            payEvntMsgs.AppendFormat("{0}{1}.{2}{3}{4}", "<Record_Delimiter DocumentID=\"", payEventId, edtVersion, "\" DocumentType=\"PARENT\" DocumentName=\"PAYEVNT\" RelatedDocumentID=\"\"/>", payEvntMsg);
            for (var i = 0; i < payEvntEmpMsg.Count; i++)
            {
                // Each child gets DocumentID "<payEventId>.<tempId>" and RelatedDocumentID
                // "<payEventId>.0". For pay event 512 and id 7, that is "512.7" related to
                // "512.0". SaveResponseToPayEvent later converts the text after the first dot back
                // to an int for SavePayEvntEmp0003Message.
                payEvntMsgs.AppendFormat("{0}{1}.{2}{3}{4}.{5}{6}{7}", "<Record_Delimiter DocumentID=\"", payEventId, tempIds[i].ToString(), "\" DocumentType=\"CHILD\" DocumentName=\"PAYEVNTEMP\" RelatedDocumentID=\"", payEventId, edtVersion, "\"/>", payEvntEmpMsg[i]);
            }
            // CRLF pairs are removed from the whole text, including message bodies, so the records
            // run together. Lone CR or LF characters are kept.
            return payEvntMsgs.ToString().Replace("\r\n", "");
        }

        /// <summary>
        /// Records a failed exchange. The title-cased short and detailed errors go onto the header,
        /// and a connection row is posted holding them, the sent payload and the local time. Status
        /// is not set here, and an unknown header id makes the call do nothing.
        /// </summary>
        public void SaveExceptionToSbrHeader(int sbrHeaderId, string shortError, string detailedError, string payload)
        {
            using (SbrController sbrController = new SbrController(_ctx))
            {
                var sbrheaderByID = sbrController.GetSbrHeaderById(sbrHeaderId);
                if (sbrheaderByID != null)
                {
                    sbrheaderByID.DetailedResponse = ToTitleCase(detailedError);
                    sbrheaderByID.Response = ToTitleCase(shortError);
                    WebApiViewModels.PayrollViewModels.SbrConnection connection = new WebApiViewModels.PayrollViewModels.SbrConnection
                    {
                        SbrHeaderId = sbrHeaderId,
                        Response = sbrheaderByID.Response,
                        DetailedResponse = sbrheaderByID.DetailedResponse,
                        ConnectionTime = DateTime.Now,
                        XbrlRequest = payload
                    };

                    sbrController.PostSbrConnection(sbrheaderByID, connection);
                }
            }
        }

        /// <summary>
        /// Response and DetailedResponse both get the same title-cased status name, such as
        /// "Validation Ok" for VALIDATION_OK. Status takes the mapped header status as an int. An
        /// unknown header id is ignored.
        /// </summary>
        public void SaveResponseToSbrHeader(int sbrHeaderId, payrollReportingResponse response, string payload)
        {
            using (SbrController sbrController = new SbrController(_ctx))
            {
                var sbrheaderByID = sbrController.GetSbrHeaderById(sbrHeaderId);
                if (sbrheaderByID != null)
                {
                    SbrEnums.SbrHeaderStatus status = MapLanneLiaStatusToSageSbrHeaderStatus(response.messageStatus);
                    sbrheaderByID.DetailedResponse = ToTitleCase(response.messageStatus.ToString());
                    sbrheaderByID.Response = ToTitleCase(response.messageStatus.ToString());
                    sbrheaderByID.Status = (int)status;

                    // Declares the tns prefix for the response namespace, so the stored
                    // XbrlResponse is written with that prefix.
                    var ns = new XmlSerializerNamespaces();
                    ns.Add("tns", "http://stp.lannelia.com.au/integration/v1/stpResponse");

                    WebApiViewModels.PayrollViewModels.SbrConnection connection = new WebApiViewModels.PayrollViewModels.SbrConnection
                    {
                        XbrlResponse = SbrUtils.SerializeToString(typeof(payrollReportingResponse), response, ns),
                        SbrHeaderId = sbrHeaderId,
                        Response = sbrheaderByID.Response,
                        ConnectionStatus = sbrheaderByID.Status,
                        DetailedResponse = sbrheaderByID.DetailedResponse,
                        ConnectionTime = DateTime.Now,
                        XbrlRequest = payload
                    };

                    sbrController.PostSbrConnection(sbrheaderByID, connection);
                }
            }
        }

        /// <summary>
        /// Stores a message against the pay event behind the header. Unlike the methods that save
        /// to the header, an unknown header id here throws ArgumentException.
        /// </summary>
        public void SavePayEvntExportMsgToPayEvent(int sbrHeaderId, string msg)
        {
            //Get the sbrHeader ID from SbrHeaderId
            using SbrController sbrController = new SbrController(_ctx);
            using PayEvnt0003Controller payEvent = new PayEvnt0003Controller(_ctx);

            var sbrheaderByID = sbrController.GetSbrHeaderById(sbrHeaderId);
            if (sbrheaderByID == null)
                throw new ArgumentException("The pay event was not found.");
            var payEvntID = sbrheaderByID.SbrDocumentId;
            payEvent.SavePayEvnt0003Message(payEvntID, msg);
        }

        /// <summary>
        /// Splits the reply's errors between the pay event and its employee rows. Employer errors
        /// come from response.employer when it has an error list. Otherwise they come from flat
        /// payrollReportingErrors entries whose documentID is null or "&lt;payEvntID&gt;.0".
        /// Employee errors come from response.employees when present, otherwise from flat entries
        /// with any other document id.
        /// </summary>
        public void SaveResponseToPayEvent(int sbrHeaderId, payrollReportingResponse response)
        {
            //Get the sbrHeader ID from SbrHeaderId
            using SbrController sbrController = new SbrController(_ctx);
            using PayEvnt0003Controller payEvent = new PayEvnt0003Controller(_ctx);

            var sbrheaderByID = sbrController.GetSbrHeaderById(sbrHeaderId);
            string errorMsg = "";

            if (sbrheaderByID == null)
                throw new ArgumentException("The pay event was not found.");

            var payEvntID = sbrheaderByID.SbrDocumentId;

            // When the employer block has an error list, the flat list is not used for employer
            // errors, even if it also has entries.
            if (response.employer != null && response.employer.payrollReportingEmployerErrors != null)
            {
                // Entries with a null or empty errorCode are dropped here. This means the
                // errorCode fallback below is reached only when both descriptions are empty.
                var employerErrors = response.employer.payrollReportingEmployerErrors.Where(e => e.errorCode != null && e.errorCode != "");

                errorMsg = "";
                foreach (var e in employerErrors)
                {
                    // The CRLF goes before every message except the first, so three errors give
                    // "a\r\nb\r\nc" with no trailing break.
                    if (!string.IsNullOrEmpty(errorMsg))
                        errorMsg += "\r\n";

                    // For each error, the detailed description wins, then the short description,
                    // then the code. An error with detailed text "Bad value" and code "E1" adds
                    // only "Bad value".
                    if (!string.IsNullOrEmpty(e.detailedDescription))
                        errorMsg += ParseLanneLiaErrorMessage(e.detailedDescription);
                    else if (!string.IsNullOrEmpty(e.shortDescription))
                        errorMsg += ParseLanneLiaErrorMessage(e.shortDescription);
                    else if (!string.IsNullOrEmpty(e.errorCode))
                        errorMsg += ParseLanneLiaErrorMessage(e.errorCode);
                }
                // When no error text was built, SavePayEvnt0003Message is not called.
                if (!string.IsNullOrEmpty(errorMsg))
                    payEvent.SavePayEvnt0003Message(payEvntID, errorMsg);
            }
            else if (response.payrollReportingErrors != null)
            {

                // A flat entry belongs to the pay event itself when it has no documentID or has
                // the parent id built in GetPayEvnt003BySbrHeaderId, such as "512.0".
                var employerErrors = response.payrollReportingErrors.Where(e => (e.documentID == null || e.documentID == payEvntID + ".0"));

                errorMsg = "";
                foreach (var e in employerErrors)
                {
                    // Every string in each matching entry's errors list is parsed and appended, so
                    // several entries merge into one text.
                    foreach (var m in e.errors)
                    {
                        if (!string.IsNullOrEmpty(errorMsg))
                            errorMsg += "\r\n";

                        errorMsg += ParseLanneLiaErrorMessage(m);
                    }
                }
                if (!string.IsNullOrEmpty(errorMsg))
                    payEvent.SavePayEvnt0003Message(payEvntID, errorMsg);
            }

            // handle employee errors
            if (response.employees != null)
            {
                // Only employees with an error list and a non-empty documentID are handled. The id
                // after the first dot is converted, so "512.7" passes 7. An id with no dot passes
                // the whole string, and non-numeric text makes Convert.ToInt32 throw
                // FormatException.
                foreach (var employee in response.employees.Where(e => e.payrollReportingEmployeeErrors != null && !string.IsNullOrEmpty(e.documentID)))
                {
                    errorMsg = "";
                    var empIdStart = employee.documentID.IndexOf('.') + 1;
                    var empID = employee.documentID.Substring(empIdStart);

                    foreach (var e in employee.payrollReportingEmployeeErrors)
                    {
                        if (!string.IsNullOrEmpty(errorMsg))
                            errorMsg += "\r\n";

                        if (!string.IsNullOrEmpty(e.detailedDescription))
                            errorMsg += ParseLanneLiaErrorMessage(e.detailedDescription);
                        else if (!string.IsNullOrEmpty(e.shortDescription))
                            errorMsg += ParseLanneLiaErrorMessage(e.shortDescription);
                        else if (!string.IsNullOrEmpty(e.errorCode))
                            errorMsg += ParseLanneLiaErrorMessage(e.errorCode);
                    }

                    // This branch saves even when the employee's error list produced no text,
                    // passing an empty message.
                    payEvent.SavePayEvntEmp0003Message(Convert.ToInt32(empID), errorMsg);
                }
            }
            else if (response.payrollReportingErrors != null)
            {

                // Flat entries with any document id other than the parent's are treated as
                // employee errors. Saves happen in the text order of the ids, so "512.10" is saved
                // before "512.2".
                var employeeDocErrors = response.payrollReportingErrors.Where(e => (!string.IsNullOrEmpty(e.documentID) && e.documentID != payEvntID + ".0")).OrderBy(e => e.documentID);
                errorMsg = "";
                foreach (var employee in employeeDocErrors)
                {
                    var empIdStart = employee.documentID.IndexOf('.') + 1;
                    var empID = employee.documentID.Substring(empIdStart);
                    errorMsg = "";

                    foreach (var e in employee.errors)
                    {
                        if (!string.IsNullOrEmpty(errorMsg))
                            errorMsg += "\r\n";

                        errorMsg += ParseLanneLiaErrorMessage(e);
                    }

                    if (!string.IsNullOrEmpty(errorMsg))
                        payEvent.SavePayEvntEmp0003Message(Convert.ToInt32(empID), errorMsg);
                }
            }

        }

        /// <summary>
        /// Returns cleaned text, or the input unchanged if anything throws. A null input therefore
        /// returns null. For example, "cvc-type.3.1.3: The value &amp;quot;x&amp;quot; of q1:Amt is
        /// not valid." becomes "The value "x" of Amt is not valid."
        /// </summary>
        public string ParseLanneLiaErrorMessage(string errorMsg)
        {
            try
            {
                //remove up to ':' on the leading error path text (start of every error)
                string parsedMsg = "";
                if (errorMsg.StartsWith("cvc-"))
                {
                    // A "cvc-" message with no colon gives IndexOf -1, so the start is 0 and the
                    // whole message is kept.
                    var messageStart = errorMsg.IndexOf(':') + 1;
                    parsedMsg = errorMsg.Substring(messageStart);
                }
                else
                {
                    parsedMsg = errorMsg;
                }
                //replace some text "q1" and &quot; since they are not useful for user to see. *Note, scope to expand/replace text
                parsedMsg = parsedMsg.Trim()
                    .Replace("q1:", "")
                    .Replace("&quot;", "\"")
                    .Replace("&amp;", "&")
                    .Replace("&gt;", ">")
                    .Replace("&lt;", "<")
                    .Replace("&apos;", "'")
                    .Replace("#AnonType_", "");
                return parsedMsg;
            }
            catch
            {
                //return original message on error during parse
                return errorMsg;
            }
        }
    }
}
