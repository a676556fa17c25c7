namespace Dradatix.Core.Validation.Schema
{
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using Dradatix.Core.Services;

    /// <summary>
    /// The schema of the standard business document message, exported from the message classes.
    /// </summary>
    public class SchemaFactory
    {
        public static readonly SchemaFactory Instance = new SchemaFactory();

        public const string SBDM_NS = "http://sbr.gov.au/comn/sbdm.02.data";

        private SchemaFactory()
        {
            var schemas = new XmlSchemas();
            var exporter = new XmlSchemaExporter(schemas);
            var root = new XmlRootAttribute("StandardBusinessDocumentMessage") { Namespace = SBDM_NS };
            exporter.ExportTypeMapping(new XmlReflectionImporter().ImportTypeMapping(typeof(StandardBusinessDocumentMessageType), root));

            Schemas = new XmlSchemaSet();
            foreach (XmlSchema schema in schemas)
                Schemas.Add(schema);
            Schemas.Compile();
        }

        public XmlSchemaSet Schemas { get; private set; }
    }
}
