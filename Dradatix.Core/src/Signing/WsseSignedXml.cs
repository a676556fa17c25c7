using System.Security.Cryptography.Xml;
using System.Xml;

namespace Dradatix.Core.Signing
{
/// <summary>
/// Class to modify the SignedXml class to find the correct WSU attribute.
/// </summary>
    public class WsseSignedXml : SignedXml
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WsseSignedXml"/> class.
        /// </summary>
        public WsseSignedXml()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WsseSignedXml"/> class.
        /// </summary>
        /// <param name="document">The document.</param>
        public WsseSignedXml(XmlDocument document)
            : base(document)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WsseSignedXml"/> class.
        /// </summary>
        /// <param name="element">The element.</param>
        public WsseSignedXml(XmlElement element)
            : base(element)
        {
        }

        /// <summary>
        /// Gets the Xml Element for the ID.
        /// </summary>
        /// <param name="document">Xml document to look in.</param>
        /// <param name="idValue">Id value.</param>
        /// <returns>The wsu element.</returns>
        public override XmlElement GetIdElement(XmlDocument document, string idValue)
        {
            // Without a document there is nothing to search, and the reference does not resolve.
            if (document == null)
            {
                return null;
            }

            // Base SignedXml resolves only unprefixed Id-style attributes, so wsu:Id targets need
            // the lookup below.
            var elem = base.GetIdElement(document, idValue);
            // The value goes inside a double-quoted XPath literal, so an id containing a quote is
            // not looked up.
            if (elem == null && !(idValue ?? string.Empty).Contains("\""))
            {
                // The id must match exactly one element; otherwise the reference does not resolve.
                var nodes = document.SelectNodes("//*[@wsu:Id=\"" + idValue + "\"]", SbrSigningMessageInspector.NamespaceManager);
                elem = nodes != null && nodes.Count == 1 ? nodes[0] as XmlElement : null;
            }

            return elem;
        }
    }
}
