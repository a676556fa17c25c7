/*
 * Builds the lodgement payload for a pay event (0003 format) from a stored submission header, and
 * records what happens to that lodgement. GetPayEvnt0003BySbrHeaderId maps the header's
 * SbrDocumentId to a pay event, reads it through PayEvnt0003Controller, and wraps the result with
 * AagPayloadHelper.CreateLodgePayload. The save methods write the outcome back. Exceptions and
 * gateway responses go onto the header and into a new SbrConnection row. Export messages and batch
 * query results go onto the pay event and its employee records. Each method opens its own
 * short-lived controllers over the context given to the constructor, so nothing is kept between
 * calls.
 */
using System;
using WebApiViewModels.PayrollViewModels;
using WebApiViewModels.Utils;
using SbrConnectUtilsLib;
using Polly;
using System.Collections.Generic;
using System.Globalization;

namespace DorriRex.Controllers;

public class AagController0003
{
    private readonly ValbedorDbContext _ctx;

    public AagController0003(ValbedorDbContext dbContext)
    {
        _ctx = dbContext;
    }

    /// <summary>
    /// Turns constant-style text into words, e.g. "INVALID_ABN" becomes "invalid abn" and then
    /// "Invalid Abn". The text is lowered first because TextInfo.ToTitleCase leaves words that are
    /// all upper case unchanged. A null value throws at Replace.
    /// </summary>
    private string ToTitleCase(string value)
    {
        return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(value.Replace('_', ' ').ToLower());
    }

    /// <summary>
    /// The header id is not the pay event id: the pay event is read using the header's
    /// SbrDocumentId, and that same id goes into the payload. isUpdate picks both the read mode and
    /// the function id ("Update" or "Submit").
    /// </summary>
    public string GetPayEvnt0003BySbrHeaderId(int sbrHeaderId, bool isUpdate, string bmsName, string bmsVersion, string bmsVendor, string productId, string softwareSubscriptionId)
    {
        string payload = "";
        List<string> earningsLocationRefs = new List<string>();
        List<int> attachedEmployeesId = new List<int>();
          
        using var sbrCtlr = new SbrController(_ctx);
        var sbrHeader = sbrCtlr.GetSbrHeaderById(sbrHeaderId);
        // Created on the SbrController's own context so both controllers use the same context. The
        // finally block disposes it even if the read throws, while sbrCtlr is released by its
        // using when the method exits.
        var payrollCtlr = new PayEvnt0003Controller(sbrCtlr.ValbedorDbContext);
        try
        {            
            // The out arguments replace the empty starting values, and all three are passed on to
            // CreateLodgePayload.
            payrollCtlr.ReadPayEvntFromPayEventId(sbrHeader.SbrDocumentId, isUpdate, out payload, out earningsLocationRefs, out attachedEmployeesId);
 
        }finally{            
            payrollCtlr.Dispose();
        }
        // This financial year is fixed for every 0003 payload.
        int financalYear = 2018;
        string functionId = isUpdate ? "Update" : "Submit";     
        string agencyAuthType = "ABN"; //ABN,TFN
        string agencyId = "00000000000";
        var payloadPrepped = AagPayloadHelper.CreateLodgePayload(payload, earningsLocationRefs, sbrHeader.SbrDocumentId, attachedEmployeesId,
                                                            financalYear, functionId, bmsName, bmsVendor, bmsVersion,
                                                            productId, softwareSubscriptionId, agencyAuthType, agencyId);

        return payloadPrepped;
    }

    /// <summary>
    /// Sets the header to ERROR with both texts title-cased. The connection row is built after that
    /// change, so it copies the same values. If the header is missing, nothing is written and no
    /// exception is thrown.
    /// </summary>
    public void SaveExceptionToSbrHeader(int sbrHeaderId, string shortError, string detailedError, string payloadJson)
    {
        using (var sbrCtlr = new SbrController(_ctx))
        {
            var sbrHeader = sbrCtlr.GetSbrHeaderById(sbrHeaderId);
            if (sbrHeader != null)
            {
                sbrHeader.DetailedResponse = ToTitleCase(detailedError);
                sbrHeader.Response = ToTitleCase(shortError);
                sbrHeader.Status = (int)SbrEnums.SbrHeaderStatus.ERROR;

                // No XbrlResponse is set here; only the request json is stored. ConnectionTime is
                // local time.
                var conn = new SbrConnection
                {
                    SbrHeaderId = sbrHeaderId,
                    Response = sbrHeader.Response,
                    ConnectionStatus = sbrHeader.Status,
                    DetailedResponse = sbrHeader.DetailedResponse,
                    ConnectionTime = DateTime.Now,
                    XbrlRequest = payloadJson,
                };

                sbrCtlr.PostSbrConnection(sbrHeader, conn);
            }
        }
    }

    /// <summary>
    /// Unlike the exception path, the response texts are stored as given. The gateway status is
    /// first mapped to the header's own status enum and then stored as an int.
    /// </summary>
    public void SaveResponseToSbrHeader(int sbrHeaderId, SbrConnectUtilsLib.AagEnums.AagPayloadStatus status, string response, string detailedResponse, string payloadJson, string responseJson, string receiptId)
    {
        using (var sbrCtlr = new SbrController(_ctx))
        {
            var sbrHeader = sbrCtlr.GetSbrHeaderById(sbrHeaderId);
            if (sbrHeader != null)
            {
                var galnoMexstatus = AagEnums.MapAccessAtoGatewayStatusToGalnoMexSbrHeaderStatus(status);
                sbrHeader.Status = (int)galnoMexstatus;
                sbrHeader.DetailedResponse = detailedResponse;
                sbrHeader.Response = response;
                // A null receiptId leaves any receipt already on the header in place.
                if (receiptId != null) {
                    sbrHeader.ReceiptId = receiptId;
                }

                // This row keeps both the request and the response json, plus a copy of the
                // header's new status and texts.
                var conn = new SbrConnection
                {
                    XbrlResponse = responseJson,
                    SbrHeaderId = sbrHeaderId,
                    Response = sbrHeader.Response,
                    ConnectionStatus = sbrHeader.Status,
                    DetailedResponse = sbrHeader.DetailedResponse,
                    ConnectionTime = DateTime.Now,
                    XbrlRequest = payloadJson,
                };

                sbrCtlr.PostSbrConnection(sbrHeader, conn);
            }
        }
    }

    /// <summary>
    /// Throws ArgumentException for a missing header, whereas the header-saving methods skip that
    /// case silently.
    /// </summary>
    public void SavePayEvntExportMsgToPayEvent(int sbrHeaderId, string msg)
    {
        using var pec = new PayEvnt0003Controller(_ctx);
        using var sbrCtlr = new SbrController(_ctx);
        var sbrHeader = sbrCtlr.GetSbrHeaderById(sbrHeaderId);
        if (sbrHeader == null)
        {
            throw new ArgumentException("The pay event was not found.");
        }
        int payEventID = sbrHeader.SbrDocumentId;
        pec.SavePayEvnt0003Message(payEventID, msg);
    }

    /// <summary>
    /// Pending stores a fixed message and returns. Any status other than Received, Expired, Passed,
    /// Failed or Error stores nothing. For those five statuses, the employer and employee errors
    /// are saved as below.
    /// </summary>
    public void SaveResponseToPayEvent(int sbrHeaderId, BatchLodgeQueryResult batchLodgeQueryResult)
    {
        using var pec = new PayEvnt0003Controller(_ctx);
        using var sbrCtlr = new SbrController(_ctx);
        var sbrHeader = sbrCtlr.GetSbrHeaderById(sbrHeaderId) ?? throw new ArgumentException("The pay event was not found.");
        int PayEventID = sbrHeader.SbrDocumentId;

        if (batchLodgeQueryResult.Status == AagEnums.AagPayloadStatus.Pending)
        {
            pec.SavePayEvnt0003Message(PayEventID, "Message accepted");  
            return;
        }
        else if (batchLodgeQueryResult.Status != AagEnums.AagPayloadStatus.Received & batchLodgeQueryResult.Status != AagEnums.AagPayloadStatus.Expired& batchLodgeQueryResult.Status != AagEnums.AagPayloadStatus.Passed & batchLodgeQueryResult.Status != AagEnums.AagPayloadStatus.Failed& batchLodgeQueryResult.Status != AagEnums.AagPayloadStatus.Error)
        {
            return;
        }

        string strMsg = "";
        // Joins the messages with CRLF, e.g. "A" and "B" give "A\r\nB". A null message counts as
        // empty, and a separator is added only once strMsg already has text.
        foreach (var item in batchLodgeQueryResult.EmployerErrorList)
        {
            strMsg += strMsg.Length > 0 ? "\r\n" : "";
            strMsg += item.Message ?? "";
        }

        // With no employer text, a fallback message is written only for Error. For the other four
        // accepted statuses, the pay event message is left as it was.
        if (strMsg.Length > 0)
        {
            // Employers error exists, so store the messages for the parent pay event
            pec.SavePayEvnt0003Message(PayEventID, strMsg);            
        }
        else if (batchLodgeQueryResult.Status == AagEnums.AagPayloadStatus.Error )
        {
            // Seemingly no error reported from the ATO, so inidicate this issue.
            if (batchLodgeQueryResult.EmployeeErrorList.Count > 0)
            {
                strMsg = "Error - Please see individual employee status for reason(s)";
            }
            else
            {
                strMsg = "Error reported from the ATO with no reason";
            }
            pec.SavePayEvnt0003Message(PayEventID, strMsg);            
        }

        // So here were storing the payevnttemps Error Messages.  
        // We have to filter the Error List for group to unqiue payevnttemps Ids as we could have more than one message per Id, and then
        // filter these for each payevnttemp.
        var payevntempUpdates = new List<PayevntempErrorMessage>();
        // Groups by LocationAsId with a linear scan and keeps first-seen order. For example,
        // (7,"X"), (9,"Y"), (7,"Z") give 7 → "X\r\nZ" and 9 → "Y", so each employee record is
        // saved once.
        foreach (var msg in batchLodgeQueryResult.EmployeeErrorList)
        {
            int payevntempId = msg.LocationAsId;
            bool exists = false;
            foreach (var item in payevntempUpdates)
            {
                if (item.PayevntempId == payevntempId)
                {
                    item.ErrorMessage += "\r\n" + msg.Message;
                    exists = true;
                    break;
                }
            }
            if (!exists)
                payevntempUpdates.Add(new PayevntempErrorMessage{PayevntempId=payevntempId, ErrorMessage= msg.Message });
        }
        foreach (var item in payevntempUpdates)
        {
            pec.SavePayEvntEmp0003Message(item.PayevntempId, item.ErrorMessage);    
        }
    }

    /// <summary>
    /// Holds one combined message per employee record id while SaveResponseToPayEvent collects
    /// them.
    /// </summary>
    private class PayevntempErrorMessage
    {
        public int PayevntempId { get; set; }
        public string ErrorMessage { get; set; }
    }
}
