namespace Dradatix.Core.Services.Requester
{
    using System;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Exception returned by the Base service classes.
    /// </summary>
    [Serializable]
    public class SBRCommunicationException : SBRException, ISerializable
    {
        /// <summary>
        /// Constructors are internal, so only this assembly raises this exception; callers catch it
        /// rather than create it.
        /// </summary>
        internal SBRCommunicationException() : base()
        {
        }

        internal SBRCommunicationException(string message) : base(message)
        {
        }

        /// <summary>
        /// The inner exception becomes the underlying exception that the base class forwards Data,
        /// Source and StackTrace to.
        /// </summary>
        internal SBRCommunicationException(string message, Exception inner) : base(message, inner)
        {
        }

        //If the class is sealed then it should have a private constructor; othewise it should be protected
        protected SBRCommunicationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        } 
    }
}
