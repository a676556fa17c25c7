using System;

namespace Dradatix.Core.Util
{
    /// <summary>
    /// Each option is its own power of two, so options combine with bitwise OR. For example
    /// SchemaValidation | Security | MtomEncoding = 1 + 8 + 16 = 25. Bits 2, 4 and 32 belong to
    /// members marked obsolete as errors, so any use fails to compile. Keep those bits unassigned.
    /// </summary>
    [Flags]
    internal enum RequestFlagsType
    {
        /// <summary>
        /// No options.
        /// </summary>
        None = 0,
            /// <summary>
            /// Validate Request against the ISO specified XML schemas if this option is set.
            /// </summary>
            SchemaValidation = 1,
        /// <summary>
        /// Validate Request against the ISO specified schematron schemas if this option is set.
        /// </summary>
        [Obsolete("No current intention to implement this option, so marked as deprecated.", true)]
        SchematronValidation = 2,
        /// <summary>
        /// Validate Request against the client taxonomy package if this option is set.
        /// </summary>
        [Obsolete("No current intention to implement this option, so marked as deprecated.", true)]
        XbrlValidation = 4,
        /// <summary>
        /// Establish the Business entity's Security Token for the current request.
        /// </summary>
        Security = 8,
        /// <summary>
        /// With this option, the request and response will be transmitted using the MTOM protocol.
        /// </summary>
        MtomEncoding = 16,
        /// <summary>
        /// When this option is set the DRADATIX client asserts that all message documents within the current request 
        /// belong to a registered dradatix-prescribed-message-type for the relevant service.
        /// </summary>
        [Obsolete("No current intention to implement this option, so marked as deprecated.", true)]
        MessageTypeValidation = 32,
    }
}
