/*
 * Finds outstanding SBR headers in every configured payroll database that has SBR integration
 * turned on, builds the pay event payload for each, sends it through LayerSecuritySender and
 * records the outcome. Valbedor databases go through the DorriRex controllers and every other
 * database type goes through the EvlaVo ones; both branches run the same steps in the same order.
 * For each header the sequence is: mark it in progress and post a connection record, fill the
 * sender parameters, send, map the numeric result to connection and header statuses, then post
 * again. Error responses are parsed as Event XML, both into a short count summary and into a JSON
 * list whose locations are rewritten as readable labels. Log lines pass through logReader, which
 * keeps them in allLogs and forwards them to progLogs. The class also has helpers that build and
 * serialize a TFND0003 TFN declaration model with a fixed set of namespace prefixes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Web.Http;
using System.Xml;
using System.Xml.Serialization;
using ClientServicesConfigLib;
using DorriRex;
using DorriRex.Controllers;
using Newtonsoft.Json;
using EvlaVo;
using EvlaVo.Controllers;
using WebApiViewModels.ATO.Tfnd;
using WebApiViewModels.PayrollViewModels;
using WebApiViewModels.SbrViewModels;
using static WebApiViewModels.Utils.SbrEnums;
using static ClientServicesConfigLib.ClientServicesConfigClass;
using Event = WebApiViewModels.SbrViewModels.Event;

    namespace SbrConnectLib
{
    /// <summary>
    /// Holds the config and log state between calls, so one instance processes the databases one
    /// after another. allLogs is instance state shared by every database and header in a run; it is
    /// cleared only just before each send.
    /// </summary>
    public class SbrWorkFlow
    {
        private static int CallbackMade = 0;
        private static bool CallbackCancelled = false;
        private static Exception CallbackError = null;
        /// <summary>
        /// Supplies both LogMessage and DbListArray to SbrProcessOutstandingRequests, so it must be
        /// set before that method runs. The parameterless constructor leaves it unassigned.
        /// </summary>
        public ClientServicesConfigClass clientServicesConfigConfig { get; set; }
        /// <summary>
        /// Optional subscriber that receives each line passed to logReader as it arrives. Because
        /// logReader is attached to each sender's progLogs, this includes lines raised by the
        /// sender during a send.
        /// </summary>
        public progressLogsHandler progLogs;
        /// <summary>
        /// Every line passed to logReader is appended here followed by "\n". It is reset to empty
        /// just before each send, so after a send it holds only that send's lines plus any later
        /// "Error:" line.
        /// </summary>
        private string allLogs = "";


        /// <summary>
        /// Leaves clientServicesConfigConfig unset. Callers using this constructor must assign the
        /// property before calling SbrProcessOutstandingRequests, because that method dereferences
        /// it on its first line.
        /// </summary>
        public SbrWorkFlow()
        {
        }

        public SbrWorkFlow(ClientServicesConfigClass ClientServicesConfigConfig)
        {
            clientServicesConfigConfig = ClientServicesConfigConfig;
        }

        /// <summary>
        /// Shared sink for both this class's own messages and the sender's progress messages. The
        /// ?. call means logging still works, into allLogs only, when nothing is subscribed to
        /// progLogs.
        /// </summary>
        private void logReader(string log)
        {
            allLogs += log + "\n";
            progLogs?.Invoke(log);
        }
        /// <summary>
        /// Processes databases and headers one at a time on the calling thread. Only exceptions
        /// thrown inside the send try block are turned into header statuses. A failure in a header
        /// lookup, payload generation, the description lookup or a PostSbrConnection call leaves
        /// this method, and the databases and headers not yet reached are not processed in that
        /// call.
        /// </summary>
        public void SbrProcessOutstandingRequests()
        {
            clientServicesConfigConfig.LogMessage(MessageProcessSection.Application, MessageEnum.Information, "Processing SBR requests");


            foreach (var Db in clientServicesConfigConfig.DbListArray)
            {

                // A database takes part only when its IntegrationTypes contains the name text of
                // IntegrationTypeEnum.Sbr. The test is on the member's name, so renaming that enum
                // member changes which databases are picked up.
                if (Db.IntegrationTypes.Contains(IntegrationTypeEnum.Sbr.ToString()))
                {

                    // Exactly one of these two controllers is created per database, and the other
                    // stays null. The later DbType test repeats the same condition, so each branch
                    // uses the controller that was actually built.
                    DorriRex.Controllers.SbrController valbedorSbrController = null;

                    EvlaVo.Controllers.WeSbrController fenteVikSbrController = null;

                    // Any DbType other than Valbedor is handled as a FenteVik database.
                    if (Db.DbType == DbTypeEnum.Valbedor)
                    {


                        // The Valbedor context is built from two sets of connection fields on the
                        // database entry: the payroll database (name, server, user, password) and
                        // the common database (name, server, user, password).
                        valbedorSbrController = new DorriRex.Controllers.SbrController(
                            new ValbedorDbContext()
                            {
                                PayrollDatabaseName = Db.DbName,
                                PayrollServerName = Db.DbServerName,
                                PayrollPassword = Db.DbPassword,
                                PayrollUserName = Db.DbUserName,
                                CommonDatabaseName = Db.CommonDbName,
                                CommonUserName = Db.CommonDbUserName,
                                CommonPassword = Db.CommonDbPassword,
                                CommonServerName = Db.CommonDbServerName
                            });
                    }
                    else
                    {
                            // The FenteVik context receives only the payroll database name, taken
                            // from DbName as the full name. No server or credential fields from
                            // the entry are passed.
                            fenteVikSbrController = new EvlaVo.Controllers.WeSbrController(
                                new EvlaVo.FenteVikDbContext()
                                { WePayrollDbFullName = Db.DbName });
                    }


                    var outstandingRequest = new List<object>();

                    List<WebApiViewModels.PayrollViewModels.SbrHeader> OutstandingHeaders;
                    

                    // Same condition as the construction block above, so valbedorSbrController is
                    // non-null in this branch and fenteVikSbrController is non-null in the else
                    // branch.
                    if (Db.DbType == DbTypeEnum.Valbedor)
                    {

                        // Runs one outstanding-header query for each value of SbrServiceTypes, for
                        // each database. Only Pe002Submit and Pe002Update produce a payload.
                        // Headers of other types are still fetched, counted in the log and have
                        // their connections read, but they are then skipped without any status
                        // change.
                        foreach (SbrServiceTypes SbrType in Enum.GetValues(typeof(SbrServiceTypes)))
                        {
                            // The service type is passed by its enum name, together with the
                            // database's configured RetrySeconds. The returned list is what the
                            // log line below counts and what the inner loop walks.
                            OutstandingHeaders = valbedorSbrController.GetOutstandingSbrHeader(SbrType.ToString(), Db.SbrConfig.RetrySeconds);

                            logReader("Searching in DB " + Db.DbDescription + " for outstanding SBR for type " + SbrType.ToString() + ".  Found: " + OutstandingHeaders.Count);


                            foreach (WebApiViewModels.PayrollViewModels.SbrHeader OutstandingHeader in OutstandingHeaders)
                            {
                                // Reads the header's connection records before payload generation.
                                // Nothing below reads the return value.
                                valbedorSbrController.GetSbrConnections(OutstandingHeader.idSbrHeader);

                                XmlDocument doc = null;

                                // An empty allPayloads is the signal that nothing was generated
                                // for this header. The gate below depends on it starting empty for
                                // every header.
                                string allPayloads = "";
                                List<string> attachmentPayloads = new List<string>();

                                switch (SbrType)
                                {

                                    // Submit and Update generate identical PAYEVNT0002 content.
                                    // They differ only in the Ebms3Action that
                                    // retrieveBmsInfoFromDB later picks from the service type.
                                    case SbrServiceTypes.Pe002Submit:
                                    case SbrServiceTypes.Pe002Update:
                                        {
                                            logReader("Generating PAYEVNT0002 data for record: " + OutstandingHeader.SbrDocumentId);
                                            // The payload controller shares the Valbedor
                                            // controller's context and is disposed as soon as the
                                            // read finishes.
                                            using (PayEvnt0002Controller PayEvntController = new PayEvnt0002Controller(valbedorSbrController.ValbedorDbContext))
                                            {
                                                // For a Valbedor header, the pay event is looked up
                                                // directly by the header's SbrDocumentId. The call
                                                // fills the main payload and the list of employee
                                                // attachment payloads through the out parameters.
                                                PayEvntController.ReadPayEvntFromPayEventId(OutstandingHeader.SbrDocumentId, out allPayloads, out attachmentPayloads);
                                            }
                                            break;
                                        }

                                    default:
                                        {
                                            break;
                                        }

                                }


                                // A header is touched only when a payload was produced. If
                                // generation yields an empty string, the header keeps its status
                                // and attempt count and is not posted, so it stays outstanding.
                                if (doc != null || !string.IsNullOrEmpty(allPayloads) )
                                {

                                    // Requires every SbrServiceTypes member that reaches this
                                    // point to carry a DescriptionAttribute. Otherwise an indexing
                                    // exception is thrown here, outside the send try block, and
                                    // processing stops.
                                    var desc = ((DescriptionAttribute)
                                            typeof(SbrServiceTypes)
                                            .GetMember(SbrType.ToString())[0].GetCustomAttributes(typeof(DescriptionAttribute), false)
                                            [0]).Description;

                                    WebApiViewModels.PayrollViewModels.SbrConnection newSbrConnection = new WebApiViewModels.PayrollViewModels.SbrConnection();

                                    // Must run before the first post. It increments AttemptCount,
                                    // copies that number onto the connection as its Attempt, and
                                    // marks both the header and the connection InProgress. The
                                    // retry limit check further down compares against the
                                    // incremented count.
                                    setSbrInProgress(OutstandingHeader, newSbrConnection);

                                    if (doc != null)
                                    {
                                        newSbrConnection.XbrlRequest = doc.OuterXml;
                                    }
                                    else if (!string.IsNullOrEmpty(allPayloads))
                                    {
                                        // The stored request text is the main payload followed by
                                        // each attachment, each one preceded by a blank line. For
                                        // example, main "A" with attachments ["B","C"] gives
                                        // "A\n\nB\n\nC".
                                        newSbrConnection.XbrlRequest = allPayloads;

                                        if (attachmentPayloads != null && attachmentPayloads.Count > 0)
                                        {
                                            foreach (string pload in attachmentPayloads)
                                            {
                                                newSbrConnection.XbrlRequest += "\n\n" + pload;
                                            }
                                        }
                                    }

                                    // post the connection, so it's recorded. (might be a waste of space)
                                    valbedorSbrController.PostSbrConnection(OutstandingHeader, newSbrConnection);

                                    // Covers parameter setup, key file reading, the send and error
                                    // parsing. Any exception in that span, including a missing key
                                    // store file or an unparseable error response, becomes an
                                    // InError connection whose Response is "Error in sending: "
                                    // followed by the message.
                                    try
                                    {
                                        switch (SbrType)
                                        {

                                            case SbrServiceTypes.Pe002Submit:
                                            case SbrServiceTypes.Pe002Update:
                                                {
                                                    // A new sender for each header means that the
                                                    // logReader subscription added below is made once
                                                    // per sender, so handlers do not pile up across
                                                    // headers.
                                                    LayerSecuritySender sbr = new LayerSecuritySender();

                                                    PayEventParams serviceParams = null;


                                                    // If the header's ServiceParameters JSON cannot be
                                                    // deserialized, the exception is swallowed and
                                                    // serviceParams stays null when it is passed to
                                                    // retrieveBmsInfoFromDB.
                                                    try
                                                    {
                                                        serviceParams =
                                                            JsonConvert.DeserializeObject<WebApiViewModels.SbrViewModels.PayEventParams>
                                                                (OutstandingHeader.ServiceParameters);

                                                    }
                                                    catch (Exception)
                                                    {
                                                    }

                                                    // Clears the shared log buffer so that the lines
                                                    // collected from here on belong to this header's
                                                    // send.
                                                    allLogs = "";

                                                    // Routes the sender's progress messages through
                                                    // logReader, so they are stored in allLogs and
                                                    // forwarded to progLogs just like this class's own
                                                    // messages.
                                                    sbr.progLogs += logReader;

                                                    var payEvntId = OutstandingHeader.SbrDocumentId;

                                                    logReader("Sending message to ATO");

                                                    // Overwrites most of the deserialized parameters
                                                    // with fixed values, the key store file contents and
                                                    // a working directory. Of the fields passed to the
                                                    // sender below, only AusKeyId and AusKeyPassword
                                                    // come from the header's JSON. It must run before
                                                    // the Initialise calls, because they read the values
                                                    // it sets.
                                                    retrieveBmsInfoFromDB(SbrType, ref serviceParams);

                                                    // The sender is prepared in a fixed order: working
                                                    // directory, key, payload information, payloads, and
                                                    // only then SendPayload. The pay event id is passed
                                                    // as text along with the directory.
                                                    sbr.InitialiseWorkingDirectory(serviceParams.workingDirectory, payEvntId.ToString());

                                                    // The key XML comes from the ebms3 key store file
                                                    // under the application base directory. The id and
                                                    // password come from the header's ServiceParameters.
                                                    sbr.InitialiseAusKey(serviceParams.AusKeyXml,
                                                        serviceParams.AusKeyId,
                                                        serviceParams.AusKeyPassword);

                                                    // RetrySeconds and RetryCount here are the fixed 25
                                                    // and 4 set by retrieveBmsInfoFromDB, not the
                                                    // database's SbrConfig values that are used for the
                                                    // header query and the attempt limit.
                                                    sbr.InitialisePayloadInformation(serviceParams.BmsId,
                                                        serviceParams.BmsVendor,
                                                        serviceParams.BmsName,
                                                        serviceParams.BmsVersion,
                                                        serviceParams.Ebms3ServiceName,
                                                        serviceParams.Ebms3Action,
                                                        serviceParams.Ebms3Type,
                                                        serviceParams.RetrySeconds,
                                                        serviceParams.RetryCount
                                                    );

                                                    // The main payload is labelled "PAYEVNT" and the
                                                    // attachment list is labelled "PAYEVNTEMP". That
                                                    // second label is the same prefix that
                                                    // StripErrorMessage removes from error location
                                                    // paths.
                                                    sbr.CreatePayloads(payEvntId.ToString(), "PAYEVNT", allPayloads,
                                                                                                   "PAYEVNTEMP", attachmentPayloads);

                                                    // The integer result alone decides the connection
                                                    // status below. The sender's ResponseString is read
                                                    // only on the 17 path.
                                                    int res = sbr.SendPayload();


                                                    // Result mapping: 0 gives Complete with no Response
                                                    // text; 17 gives InError, and the response XML is
                                                    // parsed into a summary and a detailed JSON list;
                                                    // every other value gives ConnectionIssue, with the
                                                    // wording chosen by whether the value is 7.
                                                    if (res == 0)
                                                    {
                                                        newSbrConnection.ConnectionStatus = (int)SbrConnectionStatusEnum.Complete;
                                                    }
                                                    else if (res == 17)
                                                    {
                                                        newSbrConnection.ConnectionStatus = (int)SbrConnectionStatusEnum.InError;
                                                        // Produces a count summary. For example, if three
                                                        // event items have location ids "1", "5" and "9",
                                                        // the result is "1 error(s) in Pay Event. 2 error(s)
                                                        // in Employees".
                                                        newSbrConnection.Response = GetBasicResponseFromResponseText(sbr.ResponseString, payEvntId);
                                                        // The Valbedor context is passed and the FenteVik
                                                        // context is null, so employee locations are
                                                        // resolved through the Valbedor employee controller.
                                                        newSbrConnection.DetailedResponse = GetErrorJSONFromResponseText(sbr.ResponseString, valbedorSbrController.ValbedorDbContext, null, payEvntId);
                                                        logReader("Error: " + newSbrConnection.Response);
                                                    }
                                                    else
                                                    {
                                                        // All non-zero results other than 17 end up here, so
                                                        // any new result code from the sender is treated as
                                                        // a connection problem and goes through the retry
                                                        // limit check below.
                                                        newSbrConnection.ConnectionStatus = (int)SbrConnectionStatusEnum.ConnectionIssue;

                                                        if (res == 7)
                                                        {
                                                            newSbrConnection.Response = "Network Connection issue";
                                                        }
                                                        else
                                                        {
                                                            newSbrConnection.Response = "ATO Connection issue";
                                                        }

                                                    }

                                                    break;
                                                }

                                            default:
                                                {
                                                    break;
                                                }
                                        }

                                    }
                                    catch (Exception e)
                                    {
                                        // Any exception in the send block sets InError, so the
                                        // header is mapped to PostPossible below instead of being
                                        // retried as a connection problem.
                                        newSbrConnection.ConnectionStatus = (int)SbrConnectionStatusEnum.InError;
                                        newSbrConnection.Response = "Error in sending: " + e.Message;
                                    }

                                    // Header status follows the connection status. With MaxRetries
                                    // 3, a header whose AttemptCount was 2 becomes 3 in
                                    // setSbrInProgress, and a connection issue then gives InError
                                    // because 3 >= 3. From 1 to 2 it gives ConnectionIssue
                                    // instead. InError becomes PostPossible, and Complete becomes
                                    // Complete.
                                    if (newSbrConnection.ConnectionStatus == (int)SbrConnectionStatusEnum.ConnectionIssue)
                                    {
                                        if (OutstandingHeader.AttemptCount >= Db.SbrConfig.MaxRetries)
                                        {
                                            OutstandingHeader.Status = (int)SbrStatusEnum.InError;
                                            OutstandingHeader.Response = "Too many connection attempts: " + newSbrConnection.Response;
                                        }
                                        else
                                        {
                                            OutstandingHeader.Status = (int)SbrStatusEnum.ConnectionIssue;
                                            OutstandingHeader.Response = newSbrConnection.Response;

                                        }
                                    }
                                    else if (newSbrConnection.ConnectionStatus == (int)SbrConnectionStatusEnum.InError)
                                    {
                                        // A rejected or failed send is not retried automatically.
                                        // The header is moved to PostPossible instead of
                                        // ConnectionIssue.
                                        OutstandingHeader.Status = (int)SbrStatusEnum.PostPossible;
                                    }
                                    else if (newSbrConnection.ConnectionStatus == (int)SbrConnectionStatusEnum.Complete)
                                    {
                                        OutstandingHeader.Status = (int)SbrStatusEnum.Complete;
                                    }

                                    // Copied for every outcome after the status mapping.
                                    // DetailedResponse is set in this method only on the 17 path,
                                    // and Response is left unset by this method only on the 0
                                    // path.
                                    OutstandingHeader.Response = newSbrConnection.Response;
                                    OutstandingHeader.DetailedResponse = newSbrConnection.DetailedResponse;
                                    // Both the header and the connection are then posted through
                                    // the same call. The header's StatusDate was already set once
                                    // in setSbrInProgress and is refreshed here to the time of the
                                    // outcome.
                                    OutstandingHeader.StatusDate = DateTime.Now;

                                    // post the connection, so it's recorded.
                                    valbedorSbrController.PostSbrConnection(OutstandingHeader, newSbrConnection);
                                }

                            }

                        }
                    }
                    else
                    {



                        // Same per-type loop as the Valbedor branch, but payload lookup goes
                        // through document links instead of the header's own SbrDocumentId.
                        foreach (SbrServiceTypes SbrType in Enum.GetValues(typeof(SbrServiceTypes)))
                        {
                            // Same query arguments as the Valbedor branch: the type name and the
                            // database's RetrySeconds.
                            OutstandingHeaders = fenteVikSbrController.GetOutstandingSbrHeader(SbrType.ToString(), Db.SbrConfig.RetrySeconds);




                            logReader("Searching in DB " + Db.DbDescription + " for outstanding SBR for type " + SbrType.ToString() + ".  Found: " + OutstandingHeaders.Count);


                            foreach (WebApiViewModels.PayrollViewModels.SbrHeader OutstandingHeader in OutstandingHeaders)
                            {
                                // get the SbrDocumentLinks
                                List<WebApiViewModels.PayrollViewModels.SbrDocumentLink> SbrDocLinks = fenteVikSbrController.GetSbrDocumentLinks(OutstandingHeader.idSbrHeader);

                                // As in the Valbedor branch, the header's connections are read
                                // before generation, and the result is not used below.
                                fenteVikSbrController.GetSbrConnections(OutstandingHeader.idSbrHeader);

                                XmlDocument doc = null;

                                // Starts empty for each header. It stays empty when the header has
                                // no document links, which keeps that header out of the send path.
                                string allPayloads = "";
                                List<string> attachmentPayloads = new List<string>();

                                switch (SbrType)
                                {

                                    case SbrServiceTypes.Pe002Submit:
                                    case SbrServiceTypes.Pe002Update:
                                        {


                                            // FenteVik headers reach their payroll document
                                            // through document links, and only the first link is
                                            // used. With no links, allPayloads stays empty and the
                                            // header is not sent.
                                            if (SbrDocLinks.Count > 0)
                                            {
                                                logReader("Generating PAYEVNT0002 data for record: " + SbrDocLinks[0].SbrDocumentId);
                                                // The payload controller is built on the FenteVik
                                                // controller's context and disposed after the read.
                                                using (WePayEvnt0002Controller PayEvntController = new WePayEvnt0002Controller(fenteVikSbrController.fenteVikDbContext))
                                                {
                                                    // Reads the main payload and employee attachments
                                                    // for the first linked document id.
                                                    PayEvntController.ReadPayEvntFromPayEventId( SbrDocLinks[0].SbrDocumentId, out allPayloads, out attachmentPayloads);
                                                }
                                            }

                                            break;
                                        }
                                    default:
                                        {
                                            break;
                                        }

                                }


                                // Same gate as the Valbedor branch. Headers with no generated
                                // payload keep their status and attempt count unchanged.
                                if (doc != null || !string.IsNullOrEmpty(allPayloads))
                                {

                                    // Same DescriptionAttribute precondition as the Valbedor
                                    // branch. The lookup sits outside the try block, so a missing
                                    // attribute ends processing.
                                    var desc = ((DescriptionAttribute)
                                            typeof(SbrServiceTypes)
                                            .GetMember(SbrType.ToString())[0].GetCustomAttributes(typeof(DescriptionAttribute), false)
                                            [0]).Description;

                                    WebApiViewModels.PayrollViewModels.SbrConnection newSbrConnection = new WebApiViewModels.PayrollViewModels.SbrConnection();

                                    // Must come before the first post so that the recorded
                                    // connection carries the incremented attempt number and the
                                    // InProgress status.
                                    setSbrInProgress(OutstandingHeader, newSbrConnection);

                                    if (doc != null)
                                    {
                                        newSbrConnection.XbrlRequest = doc.OuterXml;
                                    }
                                    else if (!string.IsNullOrEmpty(allPayloads))
                                    {
                                        // Same concatenation as the Valbedor branch: the main
                                        // payload, then each attachment preceded by "\n\n".
                                        newSbrConnection.XbrlRequest = allPayloads;

                                        if (attachmentPayloads != null && attachmentPayloads.Count > 0)
                                        {
                                            foreach (string pload in attachmentPayloads)
                                            {
                                                newSbrConnection.XbrlRequest += "\n\n" + pload;
                                            }
                                        }
                                    }

                                    // post the connection, so it's recorded. (might be a waste of space)
                                    fenteVikSbrController.PostSbrConnection(OutstandingHeader, newSbrConnection);

                                    // Same exception handling as the Valbedor branch. Anything
                                    // thrown while preparing or sending, or while parsing the
                                    // error response, becomes an InError connection.
                                    try
                                    {
                                        switch (SbrType)
                                        {
                                            case SbrServiceTypes.Pe002Submit:
                                            case SbrServiceTypes.Pe002Update:
                                                {
                                                    // A fresh sender per header, so the logReader
                                                    // subscription below is made once per sender.
                                                    LayerSecuritySender sbr = new LayerSecuritySender();

                                                    PayEventParams serviceParams = null;

                                                    try
                                                    {
                                                        // A deserialization failure is swallowed and leaves
                                                        // serviceParams null.
                                                        serviceParams =
                                                            JsonConvert.DeserializeObject<PayEventParams>
                                                                (OutstandingHeader.ServiceParameters);
                                                    }
                                                    catch (Exception)
                                                    {
                                                    }

                                                    // Clears the shared buffer so that it collects only
                                                    // this send's log lines.
                                                    allLogs = "";

                                                    sbr.progLogs += logReader;

                                                    // This line is reached only when allPayloads is
                                                    // non-empty, which happens only after at least one
                                                    // document link was found. So SbrDocLinks[0] exists
                                                    // here, and this id is the one the payload was read
                                                    // from.
                                                    var payEvntId = SbrDocLinks[0].SbrDocumentId;

                                                    logReader("Sending message to ATO");

                                                    // Fills fixed BMS values, retry values, the working
                                                    // directory, the key XML and the Ebms3 fields before
                                                    // the sender is initialised.
                                                    retrieveBmsInfoFromDB(SbrType, ref serviceParams);

                                                    // The working directory is combined with the linked
                                                    // document id, not with the header id.
                                                    sbr.InitialiseWorkingDirectory(serviceParams.workingDirectory, payEvntId.ToString());

                                                    // The key XML comes from the key store file, and the
                                                    // id and password come from ServiceParameters.
                                                    sbr.InitialiseAusKey(serviceParams.AusKeyXml,
                                                        serviceParams.AusKeyId,
                                                        serviceParams.AusKeyPassword);

                                                    // The retry settings passed here are the fixed
                                                    // values from retrieveBmsInfoFromDB.
                                                    sbr.InitialisePayloadInformation(serviceParams.BmsId,
                                                        serviceParams.BmsVendor,
                                                        serviceParams.BmsName,
                                                        serviceParams.BmsVersion,
                                                        serviceParams.Ebms3ServiceName,
                                                        serviceParams.Ebms3Action,
                                                        serviceParams.Ebms3Type,
                                                        serviceParams.RetrySeconds,
                                                        serviceParams.RetryCount
                                                    );

                                                    // The same "PAYEVNT" and "PAYEVNTEMP" labels as the
                                                    // Valbedor branch, keyed by the linked document id.
                                                    sbr.CreatePayloads(payEvntId.ToString(), "PAYEVNT", allPayloads,
                                                        "PAYEVNTEMP", attachmentPayloads);

                                                    // The result code is mapped exactly as in the
                                                    // Valbedor branch.
                                                    int res = sbr.SendPayload();


                                                    // 0 gives Complete, 17 gives InError with a parsed
                                                    // response, and anything else gives ConnectionIssue.
                                                    if (res == 0)
                                                    {
                                                        newSbrConnection.ConnectionStatus = (int)SbrConnectionStatusEnum.Complete;
                                                    }
                                                    else if (res == 17)
                                                    {
                                                        newSbrConnection.ConnectionStatus = (int)SbrConnectionStatusEnum.InError;
                                                        // Counts pay-event-level and employee-level errors
                                                        // from the response XML.
                                                        newSbrConnection.Response = GetBasicResponseFromResponseText(sbr.ResponseString, payEvntId);
                                                        // The FenteVik context is passed and the Valbedor
                                                        // context is null, so employee lookups use the
                                                        // FenteVik employee controller.
                                                        newSbrConnection.DetailedResponse = GetErrorJSONFromResponseText(sbr.ResponseString, null, fenteVikSbrController.fenteVikDbContext, payEvntId);
                                                        logReader("Error: " + newSbrConnection.Response);
                                                    }
                                                    else
                                                    {
                                                        // Every result other than 0 and 17 is treated as a
                                                        // connection problem and is subject to the
                                                        // MaxRetries check below.
                                                        newSbrConnection.ConnectionStatus = (int)SbrConnectionStatusEnum.ConnectionIssue;
                                                        if (res == 7)
                                                        {
                                                            newSbrConnection.Response = "Network Connection issue";
                                                        }
                                                        else
                                                        {
                                                            newSbrConnection.Response = "ATO Connection issue";
                                                        }
                                                    }

                                                    break;
                                                }

                                            default:
                                                {
                                                    break;
                                                }
                                        }

                                    }
                                    catch (Exception e)
                                    {
                                        // The header will become PostPossible, not a retried
                                        // connection issue.
                                        newSbrConnection.ConnectionStatus = (int)SbrConnectionStatusEnum.InError;
                                        newSbrConnection.Response = "Error in sending: " + e.Message;


                                    }

                                    // Same status mapping as the Valbedor branch. Both branches
                                    // must be kept in step when changed.
                                    if (newSbrConnection.ConnectionStatus == (int)SbrConnectionStatusEnum.ConnectionIssue)
                                    {
                                        // Compares the attempt count already incremented by
                                        // setSbrInProgress against the database's MaxRetries.
                                        // Reaching the limit turns the header InError.
                                        if (OutstandingHeader.AttemptCount >= Db.SbrConfig.MaxRetries)
                                        {
                                            OutstandingHeader.Status = (int)SbrStatusEnum.InError;
                                            OutstandingHeader.Response = "Too many connection attempts: " + newSbrConnection.Response;
                                        }
                                        else
                                        {
                                            OutstandingHeader.Status = (int)SbrStatusEnum.ConnectionIssue;
                                            OutstandingHeader.Response = newSbrConnection.Response;

                                        }
                                    }
                                    else if (newSbrConnection.ConnectionStatus == (int)SbrConnectionStatusEnum.InError)
                                    {
                                        // Rejected and failed sends wait in PostPossible and are
                                        // not counted toward the retry limit here.
                                        OutstandingHeader.Status = (int)SbrStatusEnum.PostPossible;
                                    }
                                    else if (newSbrConnection.ConnectionStatus == (int)SbrConnectionStatusEnum.Complete)
                                    {
                                        OutstandingHeader.Status = (int)SbrStatusEnum.Complete;
                                    }

                                    // Copied after the status mapping. DetailedResponse is set in
                                    // this method only on the 17 path.
                                    OutstandingHeader.Response = newSbrConnection.Response;
                                    OutstandingHeader.DetailedResponse = newSbrConnection.DetailedResponse;
                                    // The outcome time is written to the header before the second
                                    // post.
                                    OutstandingHeader.StatusDate = DateTime.Now;

                                    // post the connection, so it's recorded.
                                    fenteVikSbrController.PostSbrConnection(OutstandingHeader, newSbrConnection);
                                }

                            }

                        }
                    }

                }
            }

        }


        /// <summary>
        /// Fills the sender parameters shared by every SBR send. The BMS identity fields,
        /// RetryCount 4 and RetrySeconds 25 are fixed text and numbers, so no database value
        /// reaches them. serviceParams must already be non-null. For service types other than
        /// Pe002Submit and Pe002Update, the Ebms3 fields keep whatever the header's JSON supplied.
        /// </summary>
        private void retrieveBmsInfoFromDB(SbrServiceTypes serviceType, ref PayEventParams serviceParams)
        {
            serviceParams.BmsId = "BMS_ID_PLACEHOLDER";
            serviceParams.BmsVendor = "Sample Vendor Company";
            serviceParams.BmsName = "Sample Vendor Sender";
            serviceParams.BmsVersion = "0.1";
            serviceParams.RetryCount = 4;
            serviceParams.RetrySeconds = 25;

            // The working directory is the machine's common documents folder plus a fixed
            // subfolder, ending with a backslash. The sender then receives this together with the
            // document id.
            serviceParams.workingDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments) + "\\Galnomex\\";
            // Reads the key store XML from the ebms3 folder under the application base directory
            // each time it is called. File.ReadAllText throws if the file is missing, and in the
            // calling flow that becomes an InError connection with the exception message.
            serviceParams.AusKeyXml = File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "ebms3\\KeyStore_ebms3.xml");
            
            // Both pay event service types share the service name and the "bulk" type. Only the
            // action differs.
            if (serviceType == SbrServiceTypes.Pe002Submit || serviceType == SbrServiceTypes.Pe002Update)
            {
                serviceParams.Ebms3ServiceName = "http://sbr.gov.au/ato/payevnt/2017";
                // Pe002Submit gives "Submit.002.00". Pe002Update, which is the only other type
                // that passes the test above, gives "Update.002.00".
                serviceParams.Ebms3Action = serviceType == SbrServiceTypes.Pe002Submit ? "Submit.002.00" : "Update.002.00";
                serviceParams.Ebms3Type = "bulk";
            }
        }

        /// <summary>
        /// Returns the same key store file contents that retrieveBmsInfoFromDB reads into
        /// AusKeyXml.
        /// </summary>
        private string getAusKeyXMLFromDB(int PayrollCompany)
        {
            return File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "ebms3\\KeyStore_ebms3.xml");

        }

        /// <summary>
        /// Builds a one-line error summary from the sender's Event XML response. An empty string
        /// returns a fixed message without parsing. A response whose items produce no counts
        /// returns an empty string.
        /// </summary>
        private string GetBasicResponseFromResponseText(string ResponseText, int payEvntId)
        {
            if (ResponseText == "")
            {
                return "No error text found";
            }

            Event returnResponse;
            using (TextReader reader = new StringReader(ResponseText))
            {
                // The response must deserialize as the Event view model. Malformed XML makes
                // Deserialize throw, and in the calling flow that is caught and reported as "Error
                // in sending".
                XmlSerializer serializer = new XmlSerializer(typeof(Event));
                returnResponse = (Event)serializer.Deserialize(reader);
            }

            int errorCount = 0;
            int employeeErrorCount = 0;

            // Each event item must have at least one location, because only Locations[0] is
            // inspected to classify the item.
            foreach (var entry in returnResponse.EventItems)
            {
                // The location instance identifier "1" marks an error on the pay event itself. Any
                // other identifier is counted as an employee error.
                if (entry.Locations[0].LocationInstanceIdentifier == "1")
                {
                    errorCount++;
                }
                else
                {
                    employeeErrorCount++;
                }
            }

            // Each part appears only when its count is above zero. For example, 0 pay event errors
            // and 2 employee errors give "2 error(s) in Employees", and 2 and 0 give "2 error(s)
            // in Pay Event. " with a trailing space.
            return (errorCount > 0 ? $"{errorCount} error(s) in Pay Event. " : "")
                + (employeeErrorCount > 0 ? $"{employeeErrorCount} error(s) in Employees" : "");

        }
        /// <summary>
        /// Rewrites each error location from a numeric file position into a readable label, then
        /// returns the items as JSON for DetailedResponse. Exactly one of the two contexts is
        /// expected to be non-null. The Valbedor context is tried first.
        /// </summary>
        private string GetErrorJSONFromResponseText(string ResponseText, ValbedorDbContext context, FenteVikDbContext weContext, int payEvntId)
        {
            // An empty response returns a plain message instead of JSON, so the DetailedResponse
            // field can hold either format.
            if (ResponseText == "")
            {
                return "No error text found";
            }

            // The response is parsed the same way as in GetBasicResponseFromResponseText. Each
            // call deserializes its own copy, so the rewrites below do not affect the summary.
            Event returnResponse;
            using (TextReader reader = new StringReader(ResponseText))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Event));
                returnResponse = (Event)serializer.Deserialize(reader);
            }

            foreach (var entry in returnResponse.EventItems)
            {

                // Identifier "1" is relabelled "PayEvent" without a database lookup. Any other
                // identifier must be an integer text, because Convert.ToInt32 is applied to it,
                // and a non-numeric value throws.
                if (entry.Locations[0].LocationInstanceIdentifier == "1")
                {
                    entry.Locations[0].LocationInstanceIdentifier = "PayEvent";
                }
                else if ( context != null)
                {

                    // One employee controller is created and disposed for each event item. A
                    // response with many employee errors therefore opens that many controllers.
                    using (PayEvnt0002EmpController ctrler = new PayEvnt0002EmpController(context))
                    {
                        // Looks up the employee by pay event id and by the numeric location id
                        // from the response. The label then becomes "Employee (payroll id) family
                        // name, first name".
                        var result = ctrler.GetPayEvnt0002EmpByLocation(payEvntId, Convert.ToInt32(entry.Locations[0].LocationInstanceIdentifier));

                        if (result != null)
                        {
                            entry.Locations[0].LocationInstanceIdentifier =
                                "Employee (" +
                                result.PayeePayrollID + ") " +
                                result.PayeeFamilyName + ", " + result.PayeeFirstName;
                        }
                        else
                        {
                            // When no employee matches, the original numeric id is kept after a
                            // fixed prefix. For example, "12" becomes "Employee Unknown - File Id
                            // - 12".
                            entry.Locations[0].LocationInstanceIdentifier = "Employee Unknown - File Id - " + entry.Locations[0].LocationInstanceIdentifier;
                        }
                    }
                }
                else if (weContext != null)
                {

                    // The FenteVik lookup is used only when the Valbedor context is null. It
                    // builds the same label format from the WePayEvnt0002 employee record.
                    using (var ctrler = new WePayEvnt0002EmpController(weContext))
                    {
                        var result = ctrler.GetWePayEvnt0002EmpByLocation(payEvntId, Convert.ToInt32(entry.Locations[0].LocationInstanceIdentifier));

                        if (result != null)
                        {
                            entry.Locations[0].LocationInstanceIdentifier =
                                "Employee (" +
                                result.PayeePayrollID + ") " +
                                result.PayeeFamilyName + ", " + result.PayeeFirstName;
                        }
                        else
                        {
                            entry.Locations[0].LocationInstanceIdentifier = "Employee Unknown - File Id - " + entry.Locations[0].LocationInstanceIdentifier;
                        }
                    }
                }
                else
                {
                    // Reached only for employee-level items when both contexts are null. Items
                    // with identifier "1" never reach this check.
                    throw new Exception("No DB context setup");
                }

                // Location paths are shortened and spaced for display. A path of four characters
                // or fewer becomes empty.
                if (entry.Locations[0].LocationPathText != null)
                {
                    entry.Locations[0].LocationPathText = StripErrorMessage(entry.Locations[0].LocationPathText);
                }
            }


            // Serializes only the rewritten EventItems list, not the whole Event, so the stored
            // JSON is an array of items.
            return JsonConvert.SerializeObject(returnResponse.EventItems);

        }


        /// <summary>
        /// Turns a tns-prefixed location path into a readable breadcrumb. For example,
        /// "/tns:PAYEVNTEMP/tns:Payee/tns:EmployerConditions" becomes
        /// "Payee/tns:EmployerConditions", then "Payee &gt; EmployerConditions", and finally "Payee
        /// &gt; Employer Conditions".
        /// </summary>
        private string StripErrorMessage(string fullError)
        {
            // Strings of length 4 or less return an empty string. Longer strings always go through
            // both replacements, even when they contain no tns prefix.
            if (fullError.Length > 4)
            {
                // Removes every occurrence of the employee payload root prefix, not just a leading
                // one, before the remaining separators are replaced.
                fullError = fullError.Replace("/tns:PAYEVNTEMP/tns:", "");

                return AddSpacesToSentence(fullError.Replace("/tns:", " > "), true);
            }

            return "";
        }

        /// <summary>
        /// Inserts a space before an upper-case letter that follows a letter which is neither a
        /// space nor upper case. With preserveAcronyms set, it also inserts one before the last
        /// capital of a run that is followed by a lower-case letter. For example, "ABNValue" gives
        /// "ABN Value" and "PayeeFamilyName" gives "Payee Family Name".
        /// </summary>
        private string AddSpacesToSentence(string text, bool preserveAcronyms)
        {
            if (string.IsNullOrWhiteSpace(text))
                return string.Empty;
            // Each character adds at most one space, so twice the input length is enough capacity.
            // The first character is copied as is, because it has no predecessor to compare with.
            StringBuilder newText = new StringBuilder(text.Length * 2);
            newText.Append(text[0]);
            for (int i = 1; i < text.Length; i++)
            {
                // The acronym test needs i < text.Length - 1 before it reads text[i + 1]. A
                // capital letter at the end of a capital run therefore never gets a space from the
                // second rule. For example, "ABC" stays "ABC".
                if (char.IsUpper(text[i]))
                    if ((text[i - 1] != ' ' && !char.IsUpper(text[i - 1])) ||
                        (preserveAcronyms && char.IsUpper(text[i - 1]) &&
                         i < text.Length - 1 && !char.IsUpper(text[i + 1])))
                        newText.Append(' ');
                newText.Append(text[i]);
            }
            return newText.ToString();
        }

        /// <summary>
        /// Serializes a model into an XmlDocument by way of an in-memory stream, using the prefix
        /// set from getNamespaces for the given type.
        /// </summary>
        private XmlDocument serialiseToXml(object obj, Type type)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlSerializer serializer = new XmlSerializer(type);
            using (MemoryStream stream = new MemoryStream())
            {
                XmlSerializerNamespaces namespaces = getNamespaces(type);
                serializer.Serialize(stream, obj, namespaces);
                stream.Flush();
                // Serialize leaves the stream positioned at its end, so it is rewound before Load
                // reads it. Without the rewind, Load would see no content.
                stream.Seek(0, SeekOrigin.Begin);
                xmlDoc.Load(stream);
            }
            return xmlDoc;
        }

        /// <summary>
        /// Builds the prefix-to-namespace map the serializer uses for element prefixes. The map is
        /// filled only for TFND0003. Any other type gets an empty collection.
        /// </summary>
        private XmlSerializerNamespaces getNamespaces(Type type)
        {
            XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();
            // The exact type is compared, so a subclass of TFND0003 receives the empty collection.
            if (type == typeof(WebApiViewModels.ATO.Tfnd.TFND0003))
            {
                namespaces.Add("edte.02.02", "http://sbr.gov.au/icls/ed/edte/edte.02.02.data");
                namespaces.Add("tfnd.0003.lodge.req.02.00", "http://sbr.gov.au/rprt/ato/tfnd/tfnd.0003.lodge.request.02.00.report");
                namespaces.Add("orgname1.02.00", "http://sbr.gov.au/comnmdle/comnmdle.organisationname1.02.00.module");
                namespaces.Add("declaration1.02.01", "http://sbr.gov.au/comnmdle/comnmdle.declaration1.02.01.module");
                namespaces.Add("fax1.02.00", "http://sbr.gov.au/comnmdle/comnmdle.electroniccontactfacsimile1.02.00.module");
                namespaces.Add("ref", "http://www.xbrl.org/2006/ref");
                namespaces.Add("xbrldt", "http://xbrl.org/2005/xbrldt");
                namespaces.Add("pylk.02.00", "http://sbr.gov.au/icls/py/pylk/pylk.02.00.data");
                namespaces.Add("dtyp.02.00", "http://sbr.gov.au/fdtn/sbr.02.00.dtyp");
                namespaces.Add("prsnunstrcnm1.02.01", "http://sbr.gov.au/comnmdle/comnmdle.personunstructuredname1.02.01.module");
                namespaces.Add("pyin.02.00", "http://sbr.gov.au/icls/py/pyin/pyin.02.00.data");
                namespaces.Add("pyin.02.03", "http://sbr.gov.au/icls/py/pyin/pyin.02.03.data");
                namespaces.Add("email1.02.00", "http://sbr.gov.au/comnmdle/comnmdle.electroniccontactelectronicmail1.02.00.module");
                namespaces.Add("tfnd.0003.02.00.prv", "http://sbr.gov.au/rprt/ato/tfnd/tfnd.0003.private.02.00.module");
                namespaces.Add("pyid.02.00", "http://sbr.gov.au/icls/py/pyid/pyid.02.00.data");
                namespaces.Add("pyid.02.05", "http://sbr.gov.au/icls/py/pyid/pyid.02.05.data");
                namespaces.Add("RprtPyType.02.12", "http://sbr.gov.au/dims/RprtPyType.02.12.dims");
                namespaces.Add("lrla.02.00", "http://sbr.gov.au/icls/lr/lrla/lrla.02.00.data");
                namespaces.Add("link", "http://www.xbrl.org/2003/linkbase");
                namespaces.Add("address1.02.02", "http://sbr.gov.au/comnmdle/comnmdle.addressdetails1.02.02.module");
                namespaces.Add("xlink", "http://www.w3.org/1999/xlink");
                namespaces.Add("phone1.02.00", "http://sbr.gov.au/comnmdle/comnmdle.electroniccontacttelephone1.02.00.module");
                namespaces.Add("iso4217", "http://www.xbrl.org/2003/iso4217");
                namespaces.Add("pyde.02.00", "http://sbr.gov.au/icls/py/pyde/pyde.02.00.data");
                namespaces.Add("pyde.02.05", "http://sbr.gov.au/icls/py/pyde/pyde.02.05.data");
                namespaces.Add("pyde.02.08", "http://sbr.gov.au/icls/py/pyde/pyde.02.08.data");
                namespaces.Add("pyde.02.25", "http://sbr.gov.au/icls/py/pyde/pyde.02.25.data");
                namespaces.Add("tech_01.02", "http://sbr.gov.au/fdtn/sbr.01.02.tech");
                namespaces.Add("xbrldi", "http://xbrl.org/2006/xbrldi");
                namespaces.Add("prsnstrcnm2.02.00", "http://sbr.gov.au/comnmdle/comnmdle.personstructuredname2.02.00.module");
                namespaces.Add("edte.02.00", "http://sbr.gov.au/icls/ed/edte/edte.02.00.data");
                namespaces.Add("edte.02.01", "http://sbr.gov.au/icls/ed/edte/edte.02.01.data");
                namespaces.Add("edte.02.03", "http://sbr.gov.au/icls/ed/edte/edte.02.03.data");
                namespaces.Add("xbrli", "http://www.xbrl.org/2003/instance");
                namespaces.Add("gfati.02.00", "http://sbr.gov.au/icls/gfa/gfati/gfati.02.00.data");
                namespaces.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
                namespaces.Add("pyde.02.01", "http://sbr.gov.au/icls/py/pyde/pyde.02.01.data");
                namespaces.Add("OpenCloseBalance.02.00", "http://sbr.gov.au/dims/OpenCloseBalance.02.00.dims");
            }
            return namespaces;
        }

        /// <summary>
        /// Marks a header and its new connection record as InProgress and links them. The
        /// connection's Attempt is the header's count after the increment. For example, a header
        /// that had made 2 attempts records attempt 3.
        /// </summary>
        private void setSbrInProgress(WebApiViewModels.PayrollViewModels.SbrHeader outstandingHeader, WebApiViewModels.PayrollViewModels.SbrConnection newSbrConnection)
        {
            outstandingHeader.Status = (int)SbrStatusEnum.InProgress;
            // The increment happens before the send, so a failed or interrupted send still counts
            // toward MaxRetries.
            outstandingHeader.AttemptCount++;
            outstandingHeader.StatusDate = DateTime.Now;
            // Copied after the increment so that the connection and the header agree on the
            // attempt number.
            newSbrConnection.Attempt = outstandingHeader.AttemptCount;
            newSbrConnection.ConnectionStatus = (int)SbrConnectionStatusEnum.InProgress;
            newSbrConnection.ConnectionTime = DateTime.Now;
            newSbrConnection.SbrHeaderId = outstandingHeader.idSbrHeader;
        }

        #region create Payloads

        /// <summary>
        /// Shorthand used throughout the TFND builder to leave out optional elements whose source
        /// text is null or empty.
        /// </summary>
        private bool inoe(string str)
        {
            return string.IsNullOrEmpty(str);
        }

        /// <summary>
        /// Produces lower-case "true" or "false", the boolean form used in the XBRL facts, instead
        /// of the "True" or "False" that bool.ToString returns.
        /// </summary>
        private string trueOrFalseStringLc(bool value)
        {
            if (value == false) return "false"; else return "true";
        }

        /// <summary>
        /// Builds a TFND0003 XBRL model for one TFN declaration. The declaration is found by the
        /// link's SbrDocumentId, and the company details are found by the declaration's
        /// PayrollCompanyID. Items are added in a fixed order: schema reference, context, company
        /// facts, payee, and then the company declaration. That order is also the order of
        /// serialization. Optional values are omitted by leaving their element null.
        /// </summary>
        private WebApiViewModels.ATO.Tfnd.TFND0003 getSingleAtoTfndModel(WebApiViewModels.PayrollViewModels.SbrDocumentLink doclink, ValbedorDbContext dbContext)
        {
            int TfnDecId = doclink.SbrDocumentId;

            // A new declaration controller is created on the given context for this single lookup
            // and is not disposed here.
            Tfnd0003TfnDecView tfnDeclaration = (new Tfnd0003TfnDecController(dbContext)).GetTfnd003TfnDecDetails(TfnDecId);

            // Stops the build with an exception when no declaration exists for the id. Company
            // details fetched below are not checked for null, so a missing company record fails on
            // first use.
            if (tfnDeclaration == null)
            {
                throw new Exception("TFN Declaration details not found - has this test been configured for your database?");

            }
            // The company id always comes from the declaration record, never from the link.
            int companyId = tfnDeclaration.PayrollCompanyID;

            Tfnd0003PayrollCompanyView pCoDetails = (new Tfnd0003PayrollCompanyController(dbContext)).GetTfnd003PayrollCompanyDetails(companyId);


            WebApiViewModels.ATO.Tfnd.TFND0003 TfndXml = new WebApiViewModels.ATO.Tfnd.TFND0003();

            // Collected as a list of mixed model types and converted to the Items array at the
            // end. The position of each item determines where it appears in the serialized XML.
            var objItems = new List<object>();

            // The schema reference always comes first and points at the fixed TFND0003 lodge
            // request schema, with a simple link type.
            objItems.Add(new WebApiViewModels.ATO.Tfnd.schemaRef()
            {
                type = "simple",
                href = @"http://sbr.gov.au/taxonomy/sbr_au_reports/ato/tfnd/tfnd_0003/tfnd.0003.lodge.request.02.00.report.xsd"
            });

            // The single XBRL context. Every fact below uses contextRef "RP", so the Context id
            // taken from the company details has to equal that text for the references to resolve.
            objItems.Add(new WebApiViewModels.ATO.Tfnd.xbrlContext
            {
                id = pCoDetails.Context,
                entity = new WebApiViewModels.ATO.Tfnd.xbrlContextEntity[] {
                new WebApiViewModels.ATO.Tfnd.xbrlContextEntity {
                    identifier = new WebApiViewModels.ATO.Tfnd.xbrlContextEntityIdentifier[] {
                    new WebApiViewModels.ATO.Tfnd.xbrlContextEntityIdentifier {
                        scheme = pCoDetails.IdentifierScheme,
                        Value = pCoDetails.IdentifierValue
                    }},
                    segment = new WebApiViewModels.ATO.Tfnd.xbrlContextEntitySegment[] {
                        new WebApiViewModels.ATO.Tfnd.xbrlContextEntitySegment {
                            // The segment always marks the context as the reporting party, using
                            // fixed dimension and member names from the RprtPyType.02.12 prefix
                            // registered in getNamespaces.
                            explicitMember = new WebApiViewModels.ATO.Tfnd.explicitMember {
                                dimension = "RprtPyType.02.12:ReportPartyTypeDimension",
                                Value = "RprtPyType.02.12:ReportingParty"
                            }
                        }
                    }}},
                period = new WebApiViewModels.ATO.Tfnd.xbrlContextPeriod[] {
                    new WebApiViewModels.ATO.Tfnd.xbrlContextPeriod {
                        // The period uses the company details' start and end dates as they are,
                        // with no reformatting here.
                        startDate = pCoDetails.StartDate,
                        endDate = pCoDetails.EndDate
                    }}
            });

            // The branch code element is added only when the nullable value is present. Its number
            // is written with ToString.
            if (pCoDetails.OrganisationDetailsOrganisationBranchCode.HasValue)
                objItems.Add(new WebApiViewModels.ATO.Tfnd.OrganisationDetailsOrganisationBranchCode
                    {
                        contextRef = "RP",
                        Value = pCoDetails.OrganisationDetailsOrganisationBranchCode.ToString()
                    });

            // The legal organisation name is always added. Its type code and text are both copied
            // from the company details.
            objItems.Add(new WebApiViewModels.ATO.Tfnd.OrganisationNameDetails
            {
                OrganisationNameDetailsOrganisationalNameTypeCode = new WebApiViewModels.ATO.Tfnd.OrganisationNameDetailsOrganisationalNameTypeCode
                {
                    contextRef = "RP",
                    Value = pCoDetails.OrganisationNameDetailsOrganisationalNameTypeCode
                },
                OrganisationNameDetailsOrganisationalNameText = new WebApiViewModels.ATO.Tfnd.OrganisationNameDetailsOrganisationalNameText
                {
                    contextRef = "RP",
                    Value = pCoDetails.OrganisationNameDetailsOrganisationalNameText
                }
            });

            // A second name block, using the trading name's type code, is added only when the
            // trading name text is non-empty.
            if (!inoe(pCoDetails.TradingOrgOrganisationNameDetailsOrganisationalNameText))
                objItems.Add(new WebApiViewModels.ATO.Tfnd.OrganisationNameDetails
                {
                    OrganisationNameDetailsOrganisationalNameTypeCode = new WebApiViewModels.ATO.Tfnd.OrganisationNameDetailsOrganisationalNameTypeCode
                    {
                        contextRef = "RP",
                        Value = pCoDetails.TradingOrgOrganisationNameDetailsOrganisationalNameTypeCode
                    },
                    OrganisationNameDetailsOrganisationalNameText = new WebApiViewModels.ATO.Tfnd.OrganisationNameDetailsOrganisationalNameText
                    {
                        contextRef = "RP",
                        Value = pCoDetails.TradingOrgOrganisationNameDetailsOrganisationalNameText
                    }
                });

            objItems.Add(new WebApiViewModels.ATO.Tfnd.AddressDetails
            {
                AddressDetailsOverseasAddressIndicator = !pCoDetails.AddressDetailsOverseasAddressIndicator.HasValue ? null
                : new WebApiViewModels.ATO.Tfnd.AddressDetailsOverseasAddressIndicator
                {
                    contextRef = "RP",
                    Value = trueOrFalseStringLc(pCoDetails.AddressDetailsOverseasAddressIndicator.GetValueOrDefault(false))
                },

                AddressDetailsUsageCode = new WebApiViewModels.ATO.Tfnd.AddressDetailsUsageCode
                {
                    contextRef = "RP",
                    Value = pCoDetails.AddressDetailsUsageCode
                },
                AddressDetailsAttentionToText = inoe(pCoDetails.AddressDetailsAttentionToText) ? null
                : new WebApiViewModels.ATO.Tfnd.AddressDetailsAttentionToText
                {
                    contextRef = "RP",
                    Value = pCoDetails.AddressDetailsAttentionToText
                },
                AddressDetailsLine1Text = new WebApiViewModels.ATO.Tfnd.AddressDetailsLine1Text
                {
                    contextRef = "RP",
                    Value = pCoDetails.AddressDetailsLine1Text
                },
                AddressDetailsLine2Text = inoe(pCoDetails.AddressDetailsLine2Text) ? null
                : new WebApiViewModels.ATO.Tfnd.AddressDetailsLine2Text
                {
                    contextRef = "RP",
                    Value = pCoDetails.AddressDetailsLine2Text
                },
                AddressDetailsLine3Text = inoe(pCoDetails.AddressDetailsLine3Text) ? null
                : new WebApiViewModels.ATO.Tfnd.AddressDetailsLine3Text
                {
                    contextRef = "RP",
                    Value = pCoDetails.AddressDetailsLine3Text
                },
                AddressDetailsLine4Text = inoe(pCoDetails.AddressDetailsLine4Text) ? null
                : new WebApiViewModels.ATO.Tfnd.AddressDetailsLine4Text
                {
                    contextRef = "RP",
                    Value = pCoDetails.AddressDetailsLine4Text
                },
                AddressDetailsLocalityNameText = inoe(pCoDetails.AddressDetailsLocalityNameText) ? null
                : new WebApiViewModels.ATO.Tfnd.AddressDetailsLocalityNameText
                {
                    contextRef = "RP",
                    Value = pCoDetails.AddressDetailsLocalityNameText
                },
                AddressDetailsPostcodeText = inoe(pCoDetails.AddressDetailsPostcodeText) ? null
                : new WebApiViewModels.ATO.Tfnd.AddressDetailsPostcodeText
                {
                    contextRef = "RP",
                    Value = pCoDetails.AddressDetailsPostcodeText
                },
                AddressDetailsStateOrTerritoryCode = inoe(pCoDetails.AddressDetailsStateOrTerritoryCode) ? null
                : new WebApiViewModels.ATO.Tfnd.AddressDetailsStateOrTerritoryCode
                {
                    contextRef = "RP",
                    Value = pCoDetails.AddressDetailsStateOrTerritoryCode
                },
                AddressDetailsCountryNameText = inoe(pCoDetails.AddressDetailsCountryNameText) ? null
                : new WebApiViewModels.ATO.Tfnd.AddressDetailsCountryNameText
                {
                    contextRef = "RP",
                    Value = pCoDetails.AddressDetailsCountryNameText.ToUpper()
                },
                AddressDetailsCountryCode = inoe(pCoDetails.AddressDetailsCountryCode) ? null
                : new WebApiViewModels.ATO.Tfnd.AddressDetailsCountryCode
                {
                    contextRef = "RP",
                    Value = pCoDetails.AddressDetailsCountryCode.ToLower()
                },
            });

            // The contact person block is added only when a full name exists. Its usage code is
            // written without its own empty check.
            if (!inoe(pCoDetails.PersonUnstructuredNameFullNameText))
                objItems.Add(new WebApiViewModels.ATO.Tfnd.PersonUnstructuredName
                {
                    PersonUnstructuredNameUsageCode = new WebApiViewModels.ATO.Tfnd.PersonUnstructuredNameUsageCode
                    {
                        contextRef = "RP",
                        Value = pCoDetails.PersonUnstructuredNameUsageCode
                    },
                    PersonUnstructuredNameFullNameText = new WebApiViewModels.ATO.Tfnd.PersonUnstructuredNameFullNameText
                    {
                        contextRef = "RP",
                        Value = pCoDetails.PersonUnstructuredNameFullNameText
                    }
                });

            // The phone block depends on the minimal number only. The area code is optional inside
            // it, while the usage and service line codes are always written once the block exists.
            if (!inoe(pCoDetails.ElectronicContactTelephoneMinimalNumber))
                objItems.Add(new WebApiViewModels.ATO.Tfnd.ElectronicContactTelephone
                {
                    ElectronicContactTelephoneUsageCode = new WebApiViewModels.ATO.Tfnd.ElectronicContactTelephoneUsageCode
                    {
                        contextRef = "RP",
                        Value = pCoDetails.ElectronicContactTelephoneUsageCode
                    },
                    ElectronicContactTelephoneServiceLineCode = new WebApiViewModels.ATO.Tfnd.ElectronicContactTelephoneServiceLineCode
                    {
                        contextRef = "RP",
                        Value = pCoDetails.ElectronicContactTelephoneServiceLineCode
                    },
                    ElectronicContactTelephoneAreaCode = inoe(pCoDetails.ElectronicContactTelephoneAreaCode) ? null
                    : new WebApiViewModels.ATO.Tfnd.ElectronicContactTelephoneAreaCode
                    {
                        contextRef = "RP",
                        Value = pCoDetails.ElectronicContactTelephoneAreaCode
                    },
                    ElectronicContactTelephoneMinimalNumber = new WebApiViewModels.ATO.Tfnd.ElectronicContactTelephoneMinimalNumber
                    {
                        contextRef = "RP",
                        Value = pCoDetails.ElectronicContactTelephoneMinimalNumber
                    }
                });

            // The fax block follows the same rule as the phone block: it is present only with a
            // number, and the area code is optional.
            if (!inoe(pCoDetails.ElectronicContactFacsimileMinimalNumber))
                objItems.Add(new WebApiViewModels.ATO.Tfnd.ElectronicContactFacsimile
                {
                    ElectronicContactFacsimileUsageCode = new WebApiViewModels.ATO.Tfnd.ElectronicContactFacsimileUsageCode
                    {
                        contextRef = "RP",
                        Value = pCoDetails.ElectronicContactFacsimileUsageCode
                    },
                    ElectronicContactFacsimileAreaCode = inoe(pCoDetails.ElectronicContactFacsimileAreaCode) ? null
                    : new WebApiViewModels.ATO.Tfnd.ElectronicContactFacsimileAreaCode
                    {
                        contextRef = "RP",
                        Value = pCoDetails.ElectronicContactFacsimileAreaCode
                    },
                    ElectronicContactFacsimileMinimalNumber = new WebApiViewModels.ATO.Tfnd.ElectronicContactFacsimileMinimalNumber
                    {
                        contextRef = "RP",
                        Value = pCoDetails.ElectronicContactFacsimileMinimalNumber
                    }
                });

            // The email block is added only when an address text exists, together with its usage
            // code.
            if (!inoe(pCoDetails.ElectronicContactElectronicMailAddressText))
                objItems.Add(new WebApiViewModels.ATO.Tfnd.ElectronicContactElectronicMail
                {
                    ElectronicContactElectronicMailUsageCode = new WebApiViewModels.ATO.Tfnd.ElectronicContactElectronicMailUsageCode
                    {
                        contextRef = "RP",
                        Value = pCoDetails.ElectronicContactElectronicMailUsageCode
                    },
                    ElectronicContactElectronicMailAddressText = new WebApiViewModels.ATO.Tfnd.ElectronicContactElectronicMailAddressText
                    {
                        contextRef = "RP",
                        Value = pCoDetails.ElectronicContactElectronicMailAddressText
                    }
                });

            // Payee facts come from the TFN declaration. Each nullable value is written only when
            // present. Booleans become lower-case text, dates become yyyy-MM-dd, and numeric codes
            // are written with ToString.
            var payee = new WebApiViewModels.ATO.Tfnd.Payee()
            {
                IdentifiersTaxFileNumberIdentifier = inoe(tfnDeclaration.IdentifiersTaxFileNumberIdentifier) ? null
                : new WebApiViewModels.ATO.Tfnd.IdentifiersTaxFileNumberIdentifier
                {
                    contextRef = "RP",
                    Value = tfnDeclaration.IdentifiersTaxFileNumberIdentifier
                },
                IdentificationExemptionDetailsTFNExemptionTypeCode =
                !tfnDeclaration.IdentificationExemptionDetailsTFNExemptionTypeCode.HasValue ? null
                    : new WebApiViewModels.ATO.Tfnd.IdentificationExemptionDetailsTFNExemptionTypeCode
                    {
                        contextRef = "RP",
                        Value = tfnDeclaration.IdentificationExemptionDetailsTFNExemptionTypeCode.ToString()
                    },
                PersonDemographicDetailsBirthDate =
                    !tfnDeclaration.PersonDemographicDetailsBirthDate.HasValue ? null
                    : new WebApiViewModels.ATO.Tfnd.PersonDemographicDetailsBirthDate
                    {
                        contextRef = "RP",
                        Value = tfnDeclaration.PersonDemographicDetailsBirthDate.Value.ToString("yyyy-MM-dd")
                    },
                IdentifiersEmploymentPayrollNumberIdentifier =
                    !tfnDeclaration.IdentifiersEmploymentPayrollNumberIdentifier.HasValue ? null
                    : new WebApiViewModels.ATO.Tfnd.IdentifiersEmploymentPayrollNumberIdentifier
                    {
                        contextRef = "RP",
                        Value = tfnDeclaration.IdentifiersEmploymentPayrollNumberIdentifier.ToString()
                    },
                PaymentArrangementTerminationCode = inoe(tfnDeclaration.PaymentArrangementTerminationCode) ? null
                : new WebApiViewModels.ATO.Tfnd.PaymentArrangementTerminationCode
                {
                    contextRef = "RP",
                    Value = tfnDeclaration.PaymentArrangementTerminationCode
                },
                ResidencyTaxPurposesPersonStatusIndicator = !tfnDeclaration.ResidencyTaxPurposesPersonStatusIndicator.HasValue ? null
                : new WebApiViewModels.ATO.Tfnd.ResidencyTaxPurposesPersonStatusIndicator
                {
                    contextRef = "RP",
                    Value = trueOrFalseStringLc(tfnDeclaration.ResidencyTaxPurposesPersonStatusIndicator.GetValueOrDefault(false))
                },
                PaymentArrangementPaymentBasisCode = inoe(tfnDeclaration.PaymentArrangementPaymentBasisCode) ? null
                : new WebApiViewModels.ATO.Tfnd.PaymentArrangementPaymentBasisCode
                {
                    contextRef = "RP",
                    Value = tfnDeclaration.PaymentArrangementPaymentBasisCode
                },
                TaxOffsetClaimTaxFreeThresholdIndicator = !tfnDeclaration.TaxOffsetClaimTaxFreeThresholdIndicator.HasValue ? null
                : new WebApiViewModels.ATO.Tfnd.TaxOffsetClaimTaxFreeThresholdIndicator
                {
                    contextRef = "RP",
                    Value = trueOrFalseStringLc(tfnDeclaration.TaxOffsetClaimTaxFreeThresholdIndicator.GetValueOrDefault(false))
                },
                TaxOffsetClaimSeniorAustraliansTaxOffsetIndicator = !tfnDeclaration.TaxOffsetClaimSeniorAustraliansTaxOffsetIndicator.HasValue ? null
                : new WebApiViewModels.ATO.Tfnd.TaxOffsetClaimSeniorAustraliansTaxOffsetIndicator
                {
                    contextRef = "RP",
                    Value = trueOrFalseStringLc(tfnDeclaration.TaxOffsetClaimSeniorAustraliansTaxOffsetIndicator.GetValueOrDefault(false))
                },
                TaxOffsetClaimZoneIndicator = !tfnDeclaration.TaxOffsetClaimZoneIndicator.HasValue ? null
                : new WebApiViewModels.ATO.Tfnd.TaxOffsetClaimZoneIndicator
                {
                    contextRef = "RP",
                    Value = trueOrFalseStringLc(tfnDeclaration.TaxOffsetClaimZoneIndicator.GetValueOrDefault(false))
                },
                TaxOffsetClaimOverseasForcesIndicator = !tfnDeclaration.TaxOffsetClaimOverseasForcesIndicator.HasValue ? null
                : new WebApiViewModels.ATO.Tfnd.TaxOffsetClaimOverseasForcesIndicator
                {
                    contextRef = "RP",
                    Value = trueOrFalseStringLc(tfnDeclaration.TaxOffsetClaimOverseasForcesIndicator.GetValueOrDefault(false))
                },
                TaxOffsetClaimDependantSpouseIndicator = !tfnDeclaration.TaxOffsetClaimDependantSpouseIndicator.HasValue ? null
                : new WebApiViewModels.ATO.Tfnd.TaxOffsetClaimDependantSpouseIndicator
                {
                    contextRef = "RP",
                    Value = trueOrFalseStringLc(tfnDeclaration.TaxOffsetClaimDependantSpouseIndicator.GetValueOrDefault(false))
                },
                TaxOffsetClaimParentSpouseOrInvalidRelativeIndicator = !tfnDeclaration.TaxOffsetClaimParentSpouseOrInvalidRelativeIndicator.HasValue ? null
                : new WebApiViewModels.ATO.Tfnd.TaxOffsetClaimParentSpouseOrInvalidRelativeIndicator
                {
                    contextRef = "RP",
                    Value = trueOrFalseStringLc(tfnDeclaration.TaxOffsetClaimParentSpouseOrInvalidRelativeIndicator.GetValueOrDefault(false))
                },
                StudentLoanHigherEducationLoanProgrammeIndicator = !tfnDeclaration.StudentLoanHigherEducationLoanProgrammeIndicator.HasValue ? null
                : new WebApiViewModels.ATO.Tfnd.StudentLoanHigherEducationLoanProgrammeIndicator
                {
                    contextRef = "RP",
                    Value = trueOrFalseStringLc(tfnDeclaration.StudentLoanHigherEducationLoanProgrammeIndicator.GetValueOrDefault(false))
                },
                StudentLoanTradeSupportIndicator = !tfnDeclaration.StudentLoanStudentFinancialSupplementSchemeIndicator.HasValue ? null
                : new WebApiViewModels.ATO.Tfnd.StudentLoanTradeSupportIndicator
                {
                    contextRef = "RP",
                    Value = trueOrFalseStringLc(tfnDeclaration.StudentLoanStudentFinancialSupplementSchemeIndicator.GetValueOrDefault(false))
                },
                StudentLoanStudentStartupLoanIndicator = !tfnDeclaration.StudentLoanStudentStartupLoanIndicator.HasValue ? null
                : new WebApiViewModels.ATO.Tfnd.StudentLoanStudentStartupLoanIndicator
                {
                    contextRef = "RP",
                    Value = trueOrFalseStringLc(tfnDeclaration.StudentLoanStudentStartupLoanIndicator.GetValueOrDefault(false))
                },
                StudentLoanStudentStartupLoanAbstudyIndicator = !tfnDeclaration.StudentLoanStudentStartupLoanAbstudyIndicator.HasValue ? null
                : new WebApiViewModels.ATO.Tfnd.StudentLoanStudentStartupLoanAbstudyIndicator
                {
                    contextRef = "RP",
                    Value = trueOrFalseStringLc(tfnDeclaration.StudentLoanStudentStartupLoanAbstudyIndicator.GetValueOrDefault(false))
                },
                StudentLoanStudentFinancialSupplementSchemeIndicator = !tfnDeclaration.StudentLoanStudentFinancialSupplementSchemeIndicator.HasValue ? null
                : new WebApiViewModels.ATO.Tfnd.StudentLoanStudentFinancialSupplementSchemeIndicator
                {
                    contextRef = "RP",
                    Value = trueOrFalseStringLc(tfnDeclaration.StudentLoanStudentFinancialSupplementSchemeIndicator.GetValueOrDefault(false))
                },
                PersonNameDetails = new WebApiViewModels.ATO.Tfnd.PersonNameDetail[]
                {
                    new WebApiViewModels.ATO.Tfnd.PersonNameDetail
                    {
                        // The first name entry, the current name, always has its type code,
                        // currency code and family name, and its given names are optional. A
                        // second entry for the previous name is built only when a previous family
                        // name exists; otherwise that array slot is null.
                        PersonNameDetailsPersonNameTypeCode = new WebApiViewModels.ATO.Tfnd.PersonNameDetailsPersonNameTypeCode
                        {
                            contextRef = "RP",
                            Value = tfnDeclaration.CurrentPersonNameDetailsPersonNameTypeCode
                        },
                        PersonNameDetailsCurrencyCode = new WebApiViewModels.ATO.Tfnd.PersonNameDetailsCurrencyCode
                        {
                            contextRef = "RP",
                            Value = tfnDeclaration.CurrentPersonNameDetailsCurrencyCode
                        },
                        PersonNameDetailsFamilyNameText = new WebApiViewModels.ATO.Tfnd.PersonNameDetailsFamilyNameText
                        {
                            contextRef = "RP",
                            Value = tfnDeclaration.CurrentPersonNameDetailsFamilyNameText
                        },
                        PersonNameDetailsGivenNameText = inoe(tfnDeclaration.CurrentPersonNameDetailsGivenNameText) ? null
                        : new WebApiViewModels.ATO.Tfnd.PersonNameDetailsGivenNameText
                        {
                            contextRef = "RP",
                            Value = tfnDeclaration.CurrentPersonNameDetailsGivenNameText
                        },
                        PersonNameDetailsOtherGivenNameText = inoe(tfnDeclaration.CurrentPersonNameDetailsOtherGivenNameText) ? null
                        : new WebApiViewModels.ATO.Tfnd.PersonNameDetailsOtherGivenNameText
                        {
                            contextRef = "RP",
                            Value = tfnDeclaration.CurrentPersonNameDetailsOtherGivenNameText
                        }
                    },
                    !inoe(tfnDeclaration.PreviousPersonNameDetailsFamilyNameText) ?
                    new WebApiViewModels.ATO.Tfnd.PersonNameDetail
                    {
                        PersonNameDetailsPersonNameTypeCode = new WebApiViewModels.ATO.Tfnd.PersonNameDetailsPersonNameTypeCode
                        {
                            contextRef = "RP",
                            Value = tfnDeclaration.PreviousPersonNameDetailsPersonNameTypeCode
                        },
                        PersonNameDetailsCurrencyCode = new WebApiViewModels.ATO.Tfnd.PersonNameDetailsCurrencyCode
                        {
                            contextRef = "RP",
                            Value = tfnDeclaration.PreviousPersonNameDetailsCurrencyCode
                        },
                        PersonNameDetailsFamilyNameText = new WebApiViewModels.ATO.Tfnd.PersonNameDetailsFamilyNameText
                        {
                            contextRef = "RP",
                            Value = tfnDeclaration.PreviousPersonNameDetailsFamilyNameText
                        },
                        PersonNameDetailsGivenNameText = inoe(tfnDeclaration.PreviousPersonNameDetailsGivenNameText) ? null
                        : new WebApiViewModels.ATO.Tfnd.PersonNameDetailsGivenNameText
                        {
                            contextRef = "RP",
                            Value = tfnDeclaration.PreviousPersonNameDetailsGivenNameText
                        },
                        PersonNameDetailsOtherGivenNameText = inoe(tfnDeclaration.PreviousPersonNameDetailsOtherGivenNameText) ? null
                                : new WebApiViewModels.ATO.Tfnd.PersonNameDetailsOtherGivenNameText
                                {
                                    contextRef = "RP",
                                    Value = tfnDeclaration.PreviousPersonNameDetailsOtherGivenNameText
                                }
                    } : null

                }
            };

            if (!inoe(tfnDeclaration.AddressDetailsLine1Text))
            {
                payee.AddressDetails = new WebApiViewModels.ATO.Tfnd.AddressDetails()
                {
                    AddressDetailsOverseasAddressIndicator = !tfnDeclaration.AddressDetailsOverseasAddressIndicator.HasValue ? null
                        : new WebApiViewModels.ATO.Tfnd.AddressDetailsOverseasAddressIndicator
                        {
                            contextRef = "RP",
                            Value = trueOrFalseStringLc(tfnDeclaration.AddressDetailsOverseasAddressIndicator.GetValueOrDefault(false))
                        },
                    AddressDetailsUsageCode = inoe(tfnDeclaration.AddressDetailsUsageCode) ? null
                        : new WebApiViewModels.ATO.Tfnd.AddressDetailsUsageCode
                        {
                            contextRef = "RP",
                            Value = tfnDeclaration.AddressDetailsUsageCode
                        },
                    AddressDetailsAttentionToText = inoe(tfnDeclaration.AddressDetailsAttentionToText) ? null
                        : new WebApiViewModels.ATO.Tfnd.AddressDetailsAttentionToText
                        {
                            contextRef = "RP",
                            Value = tfnDeclaration.AddressDetailsAttentionToText
                        },
                    AddressDetailsLine1Text = inoe(tfnDeclaration.AddressDetailsLine1Text) ? null
                        : new WebApiViewModels.ATO.Tfnd.AddressDetailsLine1Text
                        {
                            contextRef = "RP",
                            Value = tfnDeclaration.AddressDetailsLine1Text
                        },
                    AddressDetailsLine2Text = inoe(tfnDeclaration.AddressDetailsLine2Text) ? null
                        : new WebApiViewModels.ATO.Tfnd.AddressDetailsLine2Text
                        {
                            contextRef = "RP",
                            Value = tfnDeclaration.AddressDetailsLine2Text
                        },
                    AddressDetailsLine3Text = inoe(tfnDeclaration.AddressDetailsLine3Text) ? null
                        : new WebApiViewModels.ATO.Tfnd.AddressDetailsLine3Text
                        {
                            contextRef = "RP",
                            Value = tfnDeclaration.AddressDetailsLine3Text
                        },
                    AddressDetailsLine4Text = inoe(tfnDeclaration.AddressDetailsLine4Text) ? null
                        : new WebApiViewModels.ATO.Tfnd.AddressDetailsLine4Text
                        {
                            contextRef = "RP",
                            Value = tfnDeclaration.AddressDetailsLine4Text
                        },
                    AddressDetailsLocalityNameText = inoe(tfnDeclaration.AddressDetailsLocalityNameText) ? null
                        : new WebApiViewModels.ATO.Tfnd.AddressDetailsLocalityNameText
                        {
                            contextRef = "RP",
                            Value = tfnDeclaration.AddressDetailsLocalityNameText
                        },
                    AddressDetailsPostcodeText = inoe(tfnDeclaration.AddressDetailsPostcodeText) ? null
                        : new WebApiViewModels.ATO.Tfnd.AddressDetailsPostcodeText
                        {
                            contextRef = "RP",
                            Value = tfnDeclaration.AddressDetailsPostcodeText
                        },
                    AddressDetailsStateOrTerritoryCode = inoe(tfnDeclaration.AddressDetailsStateOrTerritoryCode) ? null
                        : new WebApiViewModels.ATO.Tfnd.AddressDetailsStateOrTerritoryCode
                        {
                            contextRef = "RP",
                            Value = tfnDeclaration.AddressDetailsStateOrTerritoryCode
                        }

                };
            }

            // The payee's own declaration. The type code and accepted indicator are always
            // written, and the signatory and signature date only when present, with the date as
            // yyyy-MM-dd.
            payee.Declaration = new WebApiViewModels.ATO.Tfnd.Declaration
            {
                DeclarationStatementTypeCode = new WebApiViewModels.ATO.Tfnd.DeclarationStatementTypeCode
                {
                    contextRef = "RP",
                    Value = tfnDeclaration.DeclarationStatementTypeCode
                },
                DeclarationStatementAcceptedIndicator = new WebApiViewModels.ATO.Tfnd.DeclarationStatementAcceptedIndicator
                {
                    contextRef = "RP",
                    Value = tfnDeclaration.DeclarationStatementAcceptedIndicator
                },
                DeclarationSignatoryIdentifierText = inoe(tfnDeclaration.DeclarationSignatoryIdentifierText) ? null
                : new WebApiViewModels.ATO.Tfnd.DeclarationSignatoryIdentifierText
                {
                    contextRef = "RP",
                    Value = tfnDeclaration.DeclarationSignatoryIdentifierText
                },
                DeclarationSignatureDate = !tfnDeclaration.DeclarationSignatureDate.HasValue ? null
                : new WebApiViewModels.ATO.Tfnd.DeclarationSignatureDate
                {
                    contextRef = "RP",
                    Value = tfnDeclaration.DeclarationSignatureDate.Value.ToString("yyyy-MM-dd")
                }
            };

            objItems.Add(payee);

            // A second declaration block taken from the company details is added after the payee.
            // It uses the same rules for which parts are optional.
            objItems.Add(new WebApiViewModels.ATO.Tfnd.Declaration
            {
                DeclarationStatementTypeCode = new WebApiViewModels.ATO.Tfnd.DeclarationStatementTypeCode
                {
                    contextRef = "RP",
                    Value = pCoDetails.DeclarationStatementTypeCode
                },
                DeclarationStatementAcceptedIndicator = new WebApiViewModels.ATO.Tfnd.DeclarationStatementAcceptedIndicator
                {
                    contextRef = "RP",
                    Value = pCoDetails.DeclarationStatementAcceptedIndicator
                },
                DeclarationSignatoryIdentifierText = inoe(pCoDetails.DeclarationSignatoryIdentifierText) ? null
                : new WebApiViewModels.ATO.Tfnd.DeclarationSignatoryIdentifierText
                {
                    contextRef = "RP",
                    Value = pCoDetails.DeclarationSignatoryIdentifierText
                },

                DeclarationSignatureDate = !pCoDetails.DeclarationSignatureDate.HasValue ? null
                    : new WebApiViewModels.ATO.Tfnd.DeclarationSignatureDate
                    {
                        contextRef = "RP",
                        Value = pCoDetails.DeclarationSignatureDate.Value.ToString("yyyy-MM-dd")
                    }
            });


            // Fixes the item order of the serialized document to the order in which the items were
            // added above.
            TfndXml.Items = objItems.ToArray();

            return TfndXml;
        }


        #endregion create Payloads

        public void SbrWriteResponse()
        {
        }
    }

}
