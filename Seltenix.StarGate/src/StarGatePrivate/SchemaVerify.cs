using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace Seltenix.StarGate.StarGatePrivate
{
    /// <summary>
    /// Validates xml packets against their embedded schemas.
    /// </summary>
    public static class SchemaVerify
    {
        /// <summary>
        /// Validates <paramref name="xml"/> against the schema of <paramref name="packetType"/>.
        /// </summary>
        /// <param name="throwOnError">true to throw XmlValidationException when the xml is not valid</param>
        /// <returns>true when the xml is valid</returns>
        public static bool VerifyXml(StarGateXmlSchema packetType, string xml, bool throwOnError)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.ValidationType = ValidationType.Schema;
            // The resource name comes from the enum member name, e.g. StarGateXmlSchema.patch
            // gives "Seltenix.StarGate.Schemas.patch.xsd". A missing resource yields a null
            // stream, and XmlReader.Create then throws.
            using (Stream xsd = typeof(SchemaVerify).Assembly.GetManifestResourceStream("Seltenix.StarGate.Schemas." + packetType + ".xsd"))
            {
                // The schema set reads the schema immediately, so disposing the stream afterwards
                // does not affect validation.
                settings.Schemas.Add(null, XmlReader.Create(xsd));
            }

            try
            {
                using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
                {
                    // Reading to the end is what drives validation. With no ValidationEventHandler
                    // set, every schema error surfaces as an XmlSchemaValidationException.
                    while (reader.Read())
                    {
                    }
                }
            }
            catch (XmlException ex)
            {
                // With throwOnError false, both well-formedness and schema errors return false
                // instead of throwing.
                if (throwOnError)
                    throw new XmlValidationException("The " + packetType + " packet is not well formed: " + ex.Message, ex);
                return false;
            }
            catch (XmlSchemaValidationException ex)
            {
                if (throwOnError)
                    throw new XmlValidationException("The " + packetType + " packet does not match its schema: " + ex.Message, ex);
                return false;
            }
            return true;
        }
    }
}
