namespace Dradatix.Core.Services.Requester
{
    /// <summary>
    /// Object to store the SOAP fault code, including a SubCode
    /// </summary>
    public class DRADATIXCode
    {
        /// <summary>
        /// Gets the namespace of the SOAP fault code.
        /// </summary>
        public string Namespace { get; private set; }

        /// <summary>
        /// Gets the value of the SOAP fault code.
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// Value holds the fault code name as given by the SOAP fault; neither argument is checked
        /// for null.
        /// </summary>
        internal DRADATIXCode(string value, string theNamespace)
        {
            this.Value = value;
            this.Namespace = theNamespace;
        }
    }
}
