using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;

namespace Dorsara.Xml
{
    /// <summary>
    /// Runs XSLT stylesheets over the XML strings that the data collections build.
    /// </summary>
    public static class Transform
    {
        #region Enums

        /// <summary>
        /// The kind of document the transform writes.
        /// </summary>
        public enum OutputType
        {
            /// <summary>
            /// An XML document, written as the stylesheet's xsl:output asks.
            /// </summary>
            Xml
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Transforms the XML with the stylesheet file named and returns the result.
        /// </summary>
        /// <param name="xml">The XML to transform.</param>
        /// <param name="xsltFilename">The path of the XSLT file.</param>
        public static string XsltTransform(string xml, string xsltFilename)
        {
            XslCompiledTransform xslt = new XslCompiledTransform();
            xslt.Load(xsltFilename);

            return XsltTransform(xml, xslt, null);
        }

        /// <summary>
        /// Transforms the XML with the stylesheet read from the stream, passing it the arguments
        /// given, and returns the result.
        /// </summary>
        /// <param name="xml">The XML to transform.</param>
        /// <param name="xslt">The stylesheet.</param>
        /// <param name="arguments">The stylesheet parameters, or null.</param>
        /// <param name="outputType">The kind of output.</param>
        public static string XsltTransform(string xml, Stream xslt, XsltArgumentList arguments, OutputType outputType)
        {
            XslCompiledTransform transform = new XslCompiledTransform();
            using (XmlReader xsltReader = XmlReader.Create(xslt))
            {
                transform.Load(xsltReader);
            }

            return XsltTransform(xml, transform, arguments);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Writes through the stylesheet's own output settings into UTF-8, so an XML declaration
        /// names the encoding the caller gets when it saves the string as UTF-8.
        /// </summary>
        private static string XsltTransform(string xml, XslCompiledTransform transform, XsltArgumentList arguments)
        {
            XmlWriterSettings settings = transform.OutputSettings.Clone();
            settings.Encoding = new UTF8Encoding(false);

            using (MemoryStream output = new MemoryStream())
            {
                using (XmlReader input = XmlReader.Create(new StringReader(xml)))
                using (XmlWriter writer = XmlWriter.Create(output, settings))
                {
                    transform.Transform(input, arguments, writer);
                }

                return Encoding.UTF8.GetString(output.ToArray());
            }
        }

        #endregion
    }
}
