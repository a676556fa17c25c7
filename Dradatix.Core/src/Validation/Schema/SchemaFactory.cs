/*
 * Builds one XmlSchemaSet for the StandardBusinessDocumentMessage root in the SBDM namespace when
 * the type is initialized. XmlReflectionImporter maps StandardBusinessDocumentMessageType, and
 * XmlSchemaExporter writes the schemas that XML serialization follows. laxAny then relaxes the
 * xs:any wildcards in each schema's complex types before the schema is added, and the set is
 * compiled once all schemas are in. Validators read the result through Schemas.
 */
namespace Dradatix.Core.Validation.Schema
{
    using System.Linq;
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
            {
                // Only named top-level complex types are walked here; laxAny reaches anonymous
                // types nested in elements by recursion.
                foreach (var complexType in schema.Items.OfType<XmlSchemaComplexType>())
                    laxAny(complexType.Particle);
                Schemas.Add(schema);
            }
            // Runs after every wildcard has been relaxed, so the compiled set carries lax
            // processing.
            Schemas.Compile();
        }

        /// <summary>
        /// A business document instance (xs:any) follows its own taxonomy, which is not here, so
        /// its contents are checked only where declared.
        /// </summary>
        private static void laxAny(XmlSchemaParticle particle)
        {
            var sequence = particle as XmlSchemaSequence;
            // Only sequences are searched; a null particle, or a choice, all or group particle, is
            // left unchanged.
            if (sequence == null)
                return;
            foreach (var item in sequence.Items)
            {
                var element = item as XmlSchemaElement;
                if (item is XmlSchemaAny)
                    ((XmlSchemaAny)item).ProcessContents = XmlSchemaContentProcessing.Lax;
                else if (element != null && element.SchemaType is XmlSchemaComplexType)
                    laxAny(((XmlSchemaComplexType)element.SchemaType).Particle);
            }
        }

        public XmlSchemaSet Schemas { get; private set; }
    }
}
