namespace Dradatix.Core.Services.Requester
{
    using System;
    using System.Security.Permissions;
    using System.Runtime.Serialization;

    /// <summary>
    /// A general exception thrown by the core services. Allows the fault code and other details
    /// to be readily accessible without using the underlying framework.
    /// </summary>
    [Serializable]
    public class SBRException : Exception, ISerializable
    {
        /// <summary>
        /// The required serialisation constructor.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected SBRException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// This constructor leaves underlyingException unset, so some overridden members below that
        /// read it throw a null reference exception.
        /// </summary>
        internal SBRException()
            : base()
        {
        }

        internal SBRException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Only this constructor sets underlyingException; several overrides below forward to it, so
        /// the inner exception passed here decides what callers see.
        /// </summary>
        internal SBRException(string message, Exception inner)
            : base(message, inner)
        {
            // Stored separately from InnerException so derived classes can reach the original
            // framework error through a protected member.
            this.underlyingException = inner;
        }

        /// <summary>
        /// Gets key value pairs containing details about the exception
        /// </summary>
        public override System.Collections.IDictionary Data
        {
            // Returns the inner exception's dictionary when there is one, so entries added here land
            // on the inner exception.
            get
            {
                return underlyingException != null ? underlyingException.Data : base.Data;
            }
        }

        /// <summary>
        /// Returns the root cause of the underlying exception.
        /// </summary>
        /// <returns>
        /// The first exception thrown in the chain of the underlying exception.
        /// </returns>
        public override Exception GetBaseException()
        {
            // Skips this wrapper and returns the root of the inner chain, never this instance.
            return underlyingException.GetBaseException();
        }

        /// <summary>
        /// When overridden in a derived class, sets the System.Runtime.Serialization.SerializationInfo with information about
        ///  the exception. This method is read-only.
        /// </summary>
        /// <param name="info">The System.Runtime.Serialization.SerializationInfo that holds the serialised object data
        /// about the exception being thrown.</param>
        /// <param name="context">
        /// The System.Runtime.Serialization.StreamingContext that contains contextual information
        /// about the source or destination.</param>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Serialises this exception's state, including its inner exception.
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Gets or sets a link to the help file associated with this exception.
        /// </summary>
        public override string HelpLink
        {
            get
            {
                // HelpLink is read from and written to the inner exception, so this wrapper never
                // keeps its own value.
                return underlyingException.HelpLink;
            }
            set
            {
                underlyingException.HelpLink = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the application or the object that causes the exception.
        /// </summary>
        public override string Source
        {
            get
            {
                return underlyingException != null ? underlyingException.Source : base.Source;
            }
            set
            {
                // The setter writes through InnerException while the getter reads
                // underlyingException; both point at the same object only when built with the
                // three-argument constructor.
                InnerException.Source = value;
            }
        }

        /// <summary>
        /// Gets a string representation of the frames on the call stack at the time the current exception was thrown.
        /// </summary>
        public override string StackTrace
        {
            get
            {
                // Reports where the inner exception was thrown when there is one, else where this
                // exception was thrown.
                return underlyingException != null ? underlyingException.StackTrace : base.StackTrace;
            }
        }

        /// <summary>
        /// Creates and returns a string representation of the current exception.
        /// </summary>
        /// <returns>A string representation of the current exception.</returns>
        public override string ToString()
        {
            // Text includes this exception's message and, when present, the inner exception.
            return base.ToString();
        }

        /// <summary>
        /// Provides access to the underlying WCF error.
        /// </summary>
        protected Exception underlyingException { get; set; }
    }
}
