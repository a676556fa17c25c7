using SbrConnectUtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using WebApiViewModels.PayrollViewModels;
using WebApiViewModels.Utils;
using WebApiViewModels.FenteVikPayrollViewModels;

namespace EvlaVo.Controllers
{
    /// <summary>
    /// Builds tax-office lodgement payloads for a pay event and records gateway responses and
    /// errors against the SBR header, the pay event and its employee rows.
    /// </summary>
    public class WeAagController0004
    {
        private FenteVikDbContext _ctx;

        public WeAagController0004(FenteVikDbContext dbContext)
        {
            _ctx = dbContext;
        }

        /// <summary>
        /// Changes the case to title case.  e.g. taking service failed and making it Service Failed
        /// </summary>
        /// <param name="value">The original string</param>
        /// <returns>Return string in Title case</returns>
        private string ToTitleCase(string value)
        {
            // Underscores become spaces and the text is lowered first, so "SERVICE_FAILED" becomes
            // "Service Failed"; a null value throws here.
            return System.Globalization.CultureInfo.InvariantCulture.TextInfo.ToTitleCase(value.Replace('_', ' ').ToLower());
        }

        // Call the pay event manager to read values from the database

        public string GetPayEvnt0004BySbrHeaderId(int sbrHeaderId, bool isUpdate, string bmsName, string bmsVersion, string bmsVendor, string productId, string softwareSubscriptionId)
        { 
            string parentXml = "";
            var childXmls = new List<string>();
            var payEvntEmpIDs = new List<int>();

            using WeSbrController weSbrController = new WeSbrController(_ctx);
            var model = weSbrController.GetSbrHeaderById(sbrHeaderId);
            // The pay event controller opens its own session from the same context, so it is
            // disposed in the finally block even when reading fails.
            var weEvnt0004Controller = new WePayEvnt0004Controller(weSbrController.fenteVikDbContext);
            try
            {
                // The header's SbrDocumentId is the pay event id; a null header from
                // GetSbrHeaderById throws before the payload is read.
                weEvnt0004Controller.ReadPayEvntFromPayEventId(model.SbrDocumentId, isUpdate, out parentXml, out childXmls, out payEvntEmpIDs);
            }
            finally
            {
                weEvnt0004Controller.Dispose();
            }

            // Financial year and key identifier are fixed here and go to the payload unchanged
            // whatever pay event is read.
            int financialYear = 2020;
            string operationType = isUpdate ? "Update" : "Submit";

            string keyIdentifierType = "ABN";
            string keyIdentifierValue = "00000000000";
            // Get the payload from the database using our manager and then create the payload as a string

            return AagPayloadHelper.CreateLodgePayload(
                    parentXml, childXmls, model.SbrDocumentId, payEvntEmpIDs,
                    financialYear, operationType,
                    bmsName, bmsVendor, bmsVersion,
                    productId, softwareSubscriptionId,
                    keyIdentifierType, keyIdentifierValue
                );
        }

        /// <summary>
        /// Saves the exception to sbr header.
        /// </summary>
        /// <param name="sbrHeaderId">The SBR header identifier.</param>
        /// <param name="shortError">The short error.</param>
        /// <param name="detailedError">The detailed error.</param>
        /// <param name="payloadJson">The payload JSON.</param>
        public void SaveExceptionToSbrHeader(int sbrHeaderId, string shortError, string detailedError, string payloadJson)
        {
            // Nothing is written when the header id is not found; the call returns quietly.
            using (var sbrController = new WeSbrController(_ctx))
            {
                SbrHeader model = sbrController.GetSbrHeaderById(sbrHeaderId);

                // Save the Exception details to the SBRHeader
                if (model != null)
                {
                    // Error texts are stored in title case, so the connection record below copies
                    // the converted text, not the raw input.
                    model.DetailedResponse = ToTitleCase(detailedError);
                    model.Response = ToTitleCase(shortError);
                    // Marking the header as ERROR here means the connection row logs the same
                    // status as the header.
                    model.Status = (int)SbrEnums.SbrHeaderStatus.ERROR;

                    // Create an SBR connection
                    SbrConnection sbrConnection = new SbrConnection()
                    {
                        SbrHeaderId = sbrHeaderId,
                        Response = model.Response,
                        ConnectionStatus = model.Status,
                        DetailedResponse = model.DetailedResponse,
                        ConnectionTime = DateTime.Now,
                        XbrlRequest = payloadJson,
                    };

                    // Save the message to the database
                    sbrController.PostSbrConnection(model, sbrConnection);
                }
            }
        }

        /// <summary>
        /// Saves the response to sbr header.
        /// </summary>
        /// <param name="sbrHeaderId">The SBR header identifier.</param>
        /// <param name="status">The gateway payload status.</param>
        /// <param name="response">The response.</param>
        /// <param name="detailedResponse">The detailed response.</param>
        /// <param name="payloadJson">The payload JSON.</param>
        /// <param name="responseJson">The response JSON.</param>
        /// <param name="receiptId">The receipt identifier.</param>
        public void SaveResponseToSbrHeader(int sbrHeaderId,
                AagEnums.AagPayloadStatus status, string response, string detailedResponse,
                string payloadJson, string responseJson, string receiptId)
        {           
            using (var sbrController = new WeSbrController(_ctx))
            {
                SbrHeader model = sbrController.GetSbrHeaderById(sbrHeaderId);
                
                if (model != null)
                {
                    // The gateway status is mapped to the header status, and the connection row
                    // copies that mapped value.
                    var sbrStatus = AagEnums.MapAccessAtoGatewayStatusToGalnoMexSbrHeaderStatus(status);
                    model.Status = (int) sbrStatus;
                    
                    model.DetailedResponse = detailedResponse;
                    model.Response = response;

                    // A null receipt leaves any receipt already on the header in place rather than
                    // clearing it.
                    if (receiptId != null)
                        model.ReceiptId = receiptId;

                    // Create an SBR connection
                    SbrConnection sbrConnection = new SbrConnection()
                    {
                        XbrlResponse = responseJson,
                        SbrHeaderId = sbrHeaderId,
                        Response = model.Response,
                        ConnectionStatus = model.Status,
                        DetailedResponse = model.DetailedResponse,
                        ConnectionTime = DateTime.Now,
                        XbrlRequest = payloadJson,
                    };

                    // Save the message to the database
                    sbrController.PostSbrConnection(model, sbrConnection);
                }
            }
        }

        /// <summary>
        /// Unlike the save methods above, a missing header throws here instead of being ignored.
        /// </summary>
        public void SavePayEvntExportMsgToPayEvent(int sbrHeaderId, string msg)
        {
            using var weEvnt0004Controller = new WePayEvnt0004Controller(_ctx);
            using var weSbrController = new WeSbrController(_ctx);
            var model = weSbrController.GetSbrHeaderById(sbrHeaderId);
            if (model == null) throw new ArgumentException("The pay event was not found.");

            int docId = model.SbrDocumentId;
            weEvnt0004Controller.SaveWePayEvnt0004Message(docId, msg);
        }

        public void SaveResponseToPayEvent(int sbrHeaderId, BatchLodgeQueryResult batchLodgeQueryResult)
        {
            using var weEvnt0004Ctlr      = new WePayEvnt0004Controller(_ctx);
            using var weEvnt0004EmpCtlr   = new WePayEvnt0004EmpController(_ctx);

            using var weSbrController     = new WeSbrController(_ctx);
            var model               = weSbrController.GetSbrHeaderById(sbrHeaderId);
            if (model == null) throw new ArgumentException("The pay event was not found.");
            int docId = model.SbrDocumentId;

            // An accepted lodgement only overwrites the pay event message and returns, so employee
            // messages are left as they were.
            if (batchLodgeQueryResult.Status == AagEnums.AagPayloadStatus.Accepted)
                {
                // Set the pay event message to say the event has been accepted
                weEvnt0004Ctlr.SaveWePayEvnt0004Message(docId, "Message accepted");
                    return;
                }
            else
            {   // Message was processed - look for errors
                // Any status outside this list returns without touching messages; the listed ones
                // fall through to error handling.
                if ((batchLodgeQueryResult.Status != AagEnums.AagPayloadStatus.Success) && (batchLodgeQueryResult.Status != AagEnums.AagPayloadStatus.Queued) &&
                    (batchLodgeQueryResult.Status != AagEnums.AagPayloadStatus.Processing) && (batchLodgeQueryResult.Status != AagEnums.AagPayloadStatus.Working) &&
                    (batchLodgeQueryResult.Status != AagEnums.AagPayloadStatus.Queued) && (batchLodgeQueryResult.Status != AagEnums.AagPayloadStatus.Error))
                { return; }
            }

            string payEvntMessage = "";

            
            foreach (var employerError in batchLodgeQueryResult.EmployerErrorList)
            {
            // Append all messages.
                payEvntMessage += (payEvntMessage.Length>0?"\r\n":"")+(employerError.Message??"");                
            }

            // payEvntMessage should only be populated if the Employer Errors contained at least 1 error
            if (payEvntMessage.Length>0)
            {
                weEvnt0004Ctlr.SaveWePayEvnt0004Message(docId, payEvntMessage);
            }
            else
            {
             // handle no Serr Errors and Status==Error 
            if (batchLodgeQueryResult.Status == AagEnums.AagPayloadStatus.Error)
                {   // Show the employee errors if available, otherwise just display the error (with no reason)
                    if (batchLodgeQueryResult.EmployeeErrorList.Count > 0)
                    {
                        payEvntMessage = "Error - Please see individual employee status for reason(s)";
                    }
                    else
                    {
                        payEvntMessage = "Error reported from the ATO with no reason";
                    }
                    weEvnt0004Ctlr.SaveWePayEvnt0004Message(docId, payEvntMessage);
                }
            }


            // Employee errors are grouped by LocationAsId so each employee row gets one write with
            // all its messages joined by CRLF.
            List<PayevntempErrorMessage> payevntempErrorMessages = new List<PayevntempErrorMessage>();
            foreach (var employeeError in batchLodgeQueryResult.EmployeeErrorList)
            {
                int locationAsId = employeeError.LocationAsId; 

                //lets see if we have that locationAsId in the list of payevntempErrorMessages
                bool isPayevntempExist = false;
                foreach(PayevntempErrorMessage item in payevntempErrorMessages)
                {
                    if (item.PayevntempId == locationAsId)
                    {
                        item.ErrorMessage += "\r\n" + employeeError.Message;
                        isPayevntempExist = true;
                        break;
                    }
                }
                if(isPayevntempExist==false)
                {
                    //add new payevntempErrorMessage
                    payevntempErrorMessages.Add(new PayevntempErrorMessage() { PayevntempId = locationAsId, ErrorMessage = employeeError.Message});
                }                
            }

            // now we have filled payevntempErrorMessages list
            // we can proceed with database update
            foreach(PayevntempErrorMessage item in payevntempErrorMessages)
            {
                // LocationAsId is passed as the employee row id to the save call.
                weEvnt0004EmpCtlr.SaveWePayEvntEmp0004Message(item.PayevntempId, item.ErrorMessage);
            }
        }

        /// <summary>
        /// Holds the combined error text for one employee row id while errors are grouped.
        /// </summary>
        private class PayevntempErrorMessage
        {
            public int PayevntempId { get; set; }
            public string ErrorMessage { get; set; }
        }
    }
}
