// Stand-in for the ATO's ebMS3 sender (the SBR2 messaging and its signing, which no registry
// serves and no gateway here answers): it writes the payloads it is given into the working
// directory, then answers as a sender with no reachable gateway, the network-failure code 7.
using System;
using System.Collections.Generic;
using System.IO;

namespace WebApiViewModels.SbrViewModels
{
    public class LayerSecuritySender : Iebms3Sender
    {
        /// <summary>
        /// The send result for a message that could not reach the gateway.
        /// </summary>
        public const int NetworkFailure = 7;

        public progressLogsHandler progLogs;
        public event resultMessagesHandler resultMessages;

        event progressLogsHandler Iebms3Sender.progressLogs
        {
            add { progLogs += value; }
            remove { progLogs -= value; }
        }

        /// <summary>
        /// The gateway's answer; empty, since no gateway is reached.
        /// </summary>
        public string ResponseString { get; private set; } = "";

        private string workingFolder;
        private string action;
        private readonly List<string> payloadFiles = new List<string>();

        public void InitialiseWorkingDirectory(string workingFolderName, string dbIdentifier)
        {
            workingFolder = Path.Combine(workingFolderName, dbIdentifier);
            Directory.CreateDirectory(workingFolder);
        }

        public void InitialiseAusKey(string ausKeyXml, string ausKeyId, string ausKeyPassword)
        {
            // Nothing is signed here, so the key store is not opened.
            progLogs?.Invoke("Key store entry " + ausKeyId);
        }

        public void InitialisePayloadInformation(string bmsProductId, string bmsVendor, string bmsName, string bmsVersion,
                string ebms3ServiceName, string ebms3Action, string ebms3Type, int retrySeconds, int retryCount)
        {
            action = ebms3ServiceName + " " + ebms3Action + " (" + ebms3Type + ")";
        }

        public void CreatePayloads(string uniqueFileIdentifier, string parentName, string parentPayload, string childName,
                List<string> childPayloads)
        {
            payloadFiles.Add(WritePayload(parentName + "_" + uniqueFileIdentifier + ".xml", parentPayload));
            for (var i = 0; i < childPayloads.Count; i++)
            {
                payloadFiles.Add(WritePayload(childName + "_" + uniqueFileIdentifier + "_" + (i + 1) + ".xml", childPayloads[i]));
            }
        }

        private string WritePayload(string fileName, string payload)
        {
            var path = Path.Combine(workingFolder, fileName);
            File.WriteAllText(path, payload);
            return path;
        }

        public int SendPayload()
        {
            progLogs?.Invoke("No ebMS3 gateway is reachable for " + action + "; " + payloadFiles.Count + " payload(s) kept in " + workingFolder);
            resultMessages?.Invoke(ResponseString);
            return NetworkFailure;
        }
    }
}
