namespace Dradatix.Core.Services.Requester
{
    using System;
    using System.ServiceModel;

    /// <summary>
    /// The call to the core services did not complete within the binding's send or receive timeout.
    /// </summary>
    public class SBRTimeoutException : SBRException
    {
        internal SBRTimeoutException(string message, TimeoutException inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Receiver fault with sub-code SBR.GEN.FAULT.UNAVAILABLE: the service is not available now.
    /// </summary>
    public class SBRUnavailableException : SBRCoreException
    {
        internal SBRUnavailableException(string message, FaultException inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Any other receiver fault: the core services failed to process a well formed request.
    /// </summary>
    public class SBRReceiverException : SBRCoreException
    {
        internal SBRReceiverException(string message, FaultException inner) : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Sender fault: the core services rejected the request itself.
    /// </summary>
    public class SBRSenderException : SBRCoreException
    {
        internal SBRSenderException(string message, FaultException inner) : base(message, inner)
        {
        }
    }
}
