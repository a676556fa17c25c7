/*
 * Declares a sender contract with two events, each passing a single string, four setup methods,
 * and SendPayload, which returns an int. Implementations report progress text and result XML
 * through the progressLogs and resultMessages events.
 */
using System;
using System.Collections.Generic;

namespace WebApiViewModels.SbrViewModels
{
    public delegate void progressLogsHandler(String progressLog);
    public delegate void resultMessagesHandler(String resultMessageXml);
    public interface Iebms3Sender
    {
        event progressLogsHandler progressLogs;
        event resultMessagesHandler resultMessages;
        void InitialiseWorkingDirectory(String workingFolderName, String dbIdentifier);
        void InitialiseAusKey(String ausKeyXml, String ausKeyId, String ausKeyPassword);
        void CreatePayloads(String uniqueFileIdentifier, String parentName, String parentPayload, String childName,
                List<String> childPayloads);
        void InitialisePayloadInformation(String bmsProductId, String bmsVendor, String bmsName, String bmsVersion,
                String ebms3ServiceName, String ebms3Action, String ebms3Type, int retrySeconds, int retryCount);
        /// <summary>
        /// The returned int's meaning is left to each implementation.
        /// </summary>
        int SendPayload();
    }
}
