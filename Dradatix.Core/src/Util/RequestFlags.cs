/*
 * Keeps three on/off options of a request (MTOM encoding, schema validation and signing) as bits
 * of one RequestFlagsType value. Each bool property reads its own bit through isSet and writes it
 * through set, and the constructor only assigns the three properties.
 */
namespace Dradatix.Core.Util
{
    /// <summary>
    /// The options of one request, kept as RequestFlagsType bits.
    /// </summary>
    internal class RequestFlags
    {
        /// <summary>
        /// Holds the default enum value (no bits) until the constructor assigns the three options.
        /// </summary>
        private RequestFlagsType flags;

        public RequestFlags(bool mtom, bool schemaValidation, bool signing)
        {
            MTOM = mtom;
            SchemaValidation = schemaValidation;
            Signing = signing;
        }

        public bool MTOM
        {
            get { return isSet(RequestFlagsType.MtomEncoding); }
            set { set(RequestFlagsType.MtomEncoding, value); }
        }

        public bool SchemaValidation
        {
            get { return isSet(RequestFlagsType.SchemaValidation); }
            set { set(RequestFlagsType.SchemaValidation, value); }
        }

        public bool Signing
        {
            get { return isSet(RequestFlagsType.Security); }
            set { set(RequestFlagsType.Security, value); }
        }

        private bool isSet(RequestFlagsType flag)
        {
            // Is true only when every bit of flag is set, which matters if a member spans several
            // bits.
            return (flags & flag) == flag;
        }

        private void set(RequestFlagsType flag, bool value)
        {
            // Setting ORs the bit in and clearing ANDs with its complement, so the other options'
            // bits are left unchanged.
            flags = value ? flags | flag : flags & ~flag;
        }
    }
}
