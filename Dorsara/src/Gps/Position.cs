using System;
using System.Xml;
using Dorsara.Xml;
using System.Globalization;

namespace Dorsara.Gps
{
    /// <summary>
    /// Represents a geographic position.
    /// </summary>
    public class Position : DataObjectBase
    {
        private const string XML_ROOT = "gpswaypoint";
        private const string XML_LATITUDE = "latitude";
        private const string XML_LONGITUDE = "longitude";
        /// <summary>
        /// A cached hash of -1 or 0 means not yet computed, so a position whose real hash is 0 or
        /// negative is recomputed on every call.
        /// </summary>
        private int m_hashCode = -1;

        #region "Properties"

        /// <summary>
        /// Gets or sets the latitude.
        /// </summary>
        /// <value>The latitude.

        /// </value>
        public double Latitude
        {
            get
            {
                return m_latitude;
            }
            set
            {
                m_latitude = value;
                m_hashCode = -1;
            }
        }

        /// <summary>
        /// Gets or sets the longitude.
        /// </summary>
        /// <value>The longitude.

        /// </value>
        public double Longitude
        {
            get
            {
                return m_longitude;
            }
            set
            {
                m_longitude = value;
                m_hashCode = -1;
            }
        }

        #endregion

        #region "Methods"

        #region "Public"


        /// <summary>
        /// Creates an XML string representation of the instance of the class.
        /// </summary>
        /// <returns>The XML string representation of the instance of the class</returns>
        public string ToXml()
        {
            XmlDocument objDoc = new XmlDocument();
            XmlElement objXmlRoot = null;

            try
            {
                objXmlRoot = objDoc.CreateElement(XML_ROOT);
                objDoc.AppendChild(objXmlRoot);

                // The invariant culture keeps the decimal point as "." whatever the machine
                // locale, so "51.5" is written, never "51,5".
                AddXMLNode(objXmlRoot, XML_LATITUDE, Latitude.ToString(CultureInfo.InvariantCulture), false);
                AddXMLNode(objXmlRoot, XML_LONGITUDE, Longitude.ToString(CultureInfo.InvariantCulture), false);

            }
            catch (NullReferenceException ex)
            {
                throw new XmlException(ex.Message, ex);
            }
            return objDoc.OuterXml;

        }

        #endregion

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object. </param>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            try
            {
                if (obj == null || obj.GetType() != this.GetType())
                {
                    return false;
                }

                Position curPosition = (Position)obj;

                // The coordinates are compared exactly, so 51.5 and 51.500000001 are not equal.
                if (curPosition.Latitude != this.Latitude)
                {
                    return false;
                }
                if (curPosition.Longitude != this.Longitude)
                {
                    return false;
                }

            }
            catch
            {
                throw;
            }
            finally
            {
                
            }
            return true;

        }

        /// <summary>
        /// Serves as a hash function for a particular type, suitable for use in hashing algorithms and data structures like a hash table.
        /// </summary>
        /// <returns>A hash code for the current System.Object.</returns>
        public override int GetHashCode()
        {
            if (m_hashCode <= 0)
            {
                // The hash is cached on first use; the setters clear it.
                m_hashCode = Latitude.GetHashCode() ^ Longitude.GetHashCode();
            }
            return m_hashCode;
        }

        #endregion
        #region "Variables"

        private double m_latitude = 0;
        private double m_longitude = 0;

        #endregion
    }

}
