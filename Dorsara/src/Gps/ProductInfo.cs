using System;
using System.Globalization;

namespace Dorsara.Gps
{
    /// <summary>
    /// Represents product information.
    /// </summary>
    public class ProductInfo : DataObjectBase
    {
        /// <summary>
        /// A cached hash of -1 or 0 means not yet computed, so a computed hash of 0 or below is
        /// worked out again on each call.
        /// </summary>
        private int m_hashCode = -1;

        /// <summary>
        /// Gets or sets the product software version.
        /// </summary>
        /// <value>The product software version.

        /// </value>
        public string SoftwareVersion
        {
            get
            {
                return m_softwareVersion;
            }
            set
            {
                m_softwareVersion = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the product id.
        /// </summary>
        /// <value>The product id.

        /// </value>
        public int ProductId
        {
            get
            {
                return m_productID;
            }
            set
            {
                m_productID = value;
            }
        }

        /// <summary>
        /// Gets or sets the product description.
        /// </summary>
        /// <value>The product description.

        /// </value>
        public string ProductDescription
        {
            get
            {
                return m_productDescription;
            }
            set
            {
                m_productDescription = value;
                m_hashCode = -1;
            }
        }

        /// <summary>
        /// Gets or sets the protocol capability.
        /// </summary>
        /// <value>The protocol capability.

        /// </value>
        public bool ProtocolCapability
        {
            get
            {
                return m_protocolCapability;
            }
            set
            {
                m_protocolCapability = value;
            }
        }

        /// <summary>
        /// Gets or sets the protocol table.
        /// </summary>
        /// <value>The protocol table.

        /// </value>
        public string ProtocolTable
        {
            get
            {
                return m_protocolTable;
            }
            set
            {
                m_protocolTable = value;
            }
        }

        /// <summary>
        /// Gets or sets the product name.
        /// </summary>
        /// <value>The product name.
        /// 
        /// <p class="note">A product name identifies the make and model of a GPS unit.</p>
        /// 
        /// </value>
        public string ProductName
        {
            get
            {
                return m_productName;
            }
            set
            {
                m_productName = value;
                m_hashCode = -1;
            }
        }

        /// <summary>
        /// The garmin symbol set supported by the GPS. 
        /// </summary>
        /// <value>The symbol set supported by the GPS.

        /// </value>
        public int SymbolSet
        {
            get
            {
                return m_symbolSet;
            }
            set
            {
                m_symbolSet= value;
            }
        }


        internal int GetSoftwareVersionAsInteger()
        {
            try
            {
                // A version string with a dot or letters, such as "3.2", throws FormatException,
                // and a null version converts to 0.
                return Convert.ToInt32(SoftwareVersion, CultureInfo.InvariantCulture);
            }
            catch 
            {
                throw;
            }
        }

        #region "Methods"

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

                ProductInfo curProductInfo = (ProductInfo)obj;

                // SymbolSet does not take part in equality, so two objects that differ only in
                // symbol set are equal.
                if (curProductInfo.ProductDescription != this.ProductDescription)
                {
                    return false;
                }

                if (curProductInfo.ProductId != this.ProductId)
                {
                    return false;
                }

                if (curProductInfo.ProductName != this.ProductName)
                {
                    return false;
                }

                if (curProductInfo.ProtocolCapability != this.ProtocolCapability)
                {
                    return false;
                }

                if (curProductInfo.ProtocolTable != this.ProtocolTable)
                {
                    return false;
                }

                if (curProductInfo.SoftwareVersion != this.SoftwareVersion)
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
                // Description and name start as null, which hashes as an empty string. Their
                // setters clear the cached value.
                m_hashCode = (this.ProductDescription ?? "").GetHashCode() ^ (this.ProductName ?? "").GetHashCode();
            }
            return m_hashCode;
        }

        #endregion
        #region "Variables"

        private string m_softwareVersion = null;
        private int m_productID = 0;
        private string m_productDescription = null;
        private bool m_protocolCapability = false;
        private string m_protocolTable = null;
        private string m_productName = null;
        /// <summary>
        /// A symbol set of -1 means no value has been set.
        /// </summary>
        private int m_symbolSet = -1;   // -1 refers to unset state
        private int m_symbolMax = 0;

        #endregion


    }
}
