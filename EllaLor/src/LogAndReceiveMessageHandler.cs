/*
 * Callback signatures for logging text and for handling a SignalR message received on a client.
 */
using SignalRCore;
using WebApiViewModels.ViewModels;

namespace EllaLor
{
    public delegate void LogMessageHandler(string message, string application = "Application");
    public delegate void ReceiveMessageHandler(SignalRMessage message, ClientServicesSignalRClient receivedOn);
}
