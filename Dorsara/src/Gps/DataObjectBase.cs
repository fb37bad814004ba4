/*
 * Gives derived data objects typed readers that fetch one node's text by XPath and convert it with
 * invariant culture. It also provides a writer that appends a child element with text or CDATA
 * content, and a hex formatter for byte arrays. The readers share one chain: ReadXMLNodeAsString
 * returns the node text or an empty string, ReadXMLNodeAsValue turns an empty string into null,
 * and each typed reader hands that to Convert. So a missing or empty node reads as 0 or false,
 * while malformed text throws.
 */
using System; 
using System.Xml; 

namespace Dorsara.Gps
{
    public abstract class DataObjectBase
    { 
        /// <summary>
        /// Internal, so only types in this assembly can derive from this class.
        /// </summary>
        internal DataObjectBase()
        {
        } 
 
        #region "XML helper functions"

        /// <summary>
        /// Convert of null gives 0, so a missing node reads as 0. As in each reader below, format
        /// or overflow errors from Convert are not caught and reach the caller.
        /// </summary>
        internal double ReadXMLNodeAsDouble(XmlDocument objDocument, string strXpath)
        {
            double result = 0;
            try
            {
                result = Convert.ToDouble(ReadXMLNodeAsValue(objDocument, strXpath), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (NullReferenceException)
            {
                // do nothing
            }
            return result;
        }


        /// <summary>
        /// For example, the text 40000 is above the short maximum of 32767 and throws
        /// OverflowException.
        /// </summary>
        internal short ReadXMLNodeAsShort(XmlDocument objDocument, string strXpath)
        {
            short result = 0;
            try
            {
                result = Convert.ToInt16(ReadXMLNodeAsValue(objDocument, strXpath), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (NullReferenceException)
            {
                // do nothing
            }
            return result;
        }


        /// <summary>
        /// Only 0 to 255 fit; text such as -1 throws OverflowException.
        /// </summary>
        internal byte ReadXMLNodeAsByte(XmlDocument objDocument, string strXpath)
        {
            byte result = 0;
            try
            {
                result = Convert.ToByte(ReadXMLNodeAsValue(objDocument, strXpath), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (NullReferenceException)
            {
                // do nothing
            }
            return result;
        }


        internal int ReadXMLNodeAsInteger(XmlDocument objDocument, string strXpath)
        {
            int result = 0;
            try
            {
                result = Convert.ToInt32(ReadXMLNodeAsValue(objDocument, strXpath), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (NullReferenceException)
            {
                // do nothing
            }
            return result;
        }


        internal float ReadXMLNodeAsSingle(XmlDocument objDocument, string strXpath)
        {
            float result = 0;
            try
            {
                result = Convert.ToSingle(ReadXMLNodeAsValue(objDocument, strXpath), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (NullReferenceException)
            {
                // do nothing
            }
            return result;
        }


        /// <summary>
        /// Accepts True or False in any letter case. Text such as 1 throws FormatException, and a
        /// missing node reads as false.
        /// </summary>
        internal bool ReadXMLNodeAsBoolean(XmlDocument objDocument, string strXpath)
        {
            bool result = false;
            try
            {
                result = Convert.ToBoolean(ReadXMLNodeAsValue(objDocument, strXpath), System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (NullReferenceException)
            {
                // do nothing
            }
            return result;
        }


        /// <summary>
        /// The node's text for the number and boolean readers: null when the node is missing or
        /// empty, which Convert turns into the default (0 or false).
        /// </summary>
        private string ReadXMLNodeAsValue(XmlDocument objDocument, string strXpath)
        {
            string strValue = ReadXMLNodeAsString(objDocument, strXpath);
            // strValue is never null here, because ReadXMLNodeAsString replaces null with an empty
            // string.
            return strValue.Length > 0 ? strValue : null;
        }


        internal string ReadXMLNodeAsString(XmlDocument objDocument, string strXpath)
        {
            XmlNode objNode = null;
            string strReturn = "";
            try
            {
                // An XPath that does not parse throws XPathException, which the
                // NullReferenceException catch does not cover.
                objNode = objDocument.SelectSingleNode(strXpath);
                if (objNode != null)
                {
                    // InnerText joins the text of all descendants, so an element with child
                    // elements yields their texts run together.
                    strReturn = objNode.InnerText;
                }
            }
            catch (NullReferenceException)
            {
                // do nothing
            }
            if (strReturn == null)
            {
                strReturn = "";
            }
            return strReturn; 
        }


        /// <summary>
        /// Creates the element through the parent's OwnerDocument, so it belongs to the same
        /// document. An empty value leaves the element without content, which the readers then load
        /// as 0; a null value throws NullReferenceException at the Length check.
        /// </summary>
        internal XmlElement AddXMLNode(XmlElement objParentNode, string strName, string strValue, bool blnCData)
        {
            XmlNode objNode = null; 
            XmlText objTxt = null;
            XmlCDataSection objCDataSection = null;

            objNode = objParentNode.OwnerDocument.CreateElement(strName);
            if (strValue.Length > 0)
            {
                if (blnCData)
                {
                    objCDataSection = objParentNode.OwnerDocument.CreateCDataSection(strValue);
                    objNode.AppendChild(objCDataSection);
                }
                else
                {
                    objTxt = objParentNode.OwnerDocument.CreateTextNode(strValue);
                    objNode.AppendChild(objTxt);
                }
            }
            objParentNode.AppendChild(objNode);
            objCDataSection = null;
            objTxt = null;

            return (XmlElement)objNode;
        }

        /// <summary>
        /// Two uppercase hex digits per byte, separated by spaces. For example, {0x0A, 0xFF} gives
        /// A, padded to 0A, then FF, building " 0A FF" and trimming it to "0A FF". A null or empty
        /// array gives an empty string.
        /// </summary>
        internal static string ByteToHex(byte[] ByteData)
        {
            string strTemp = "";
            string strResult = "";

            if (ByteData != null)
            {

                for (int i = 0; i <= ByteData.Length - 1; i++)
                {
                    strTemp = ByteData[i].ToString("X");
                    if (strTemp.Length < 2)
                    {
                        strTemp = "0" + strTemp;
                    }
                    strResult = strResult + " " + strTemp;
                }
                return strResult.Trim();
            }
            else
            {
                return "";
            }
        }

        #endregion
    }
}
