/*
 * One named value of a shape's attribute row. ShapeFile makes a text column of a String attribute
 * and binds its value as a parameter; any other type becomes a numeric column whose value goes
 * into the SQL text through ToString.
 */
using System;

namespace Dorsara.Gis.Shape
{
    internal class Attribute
    {
        #region -= INTERNALS =-

        private string m_strName;
        private DataType m_enuType;
        private object m_objValue;

        /// <summary>
        /// The value kinds an attribute can hold, set by the constructor used.
        /// </summary>
        internal enum DataType
        {
            String,
            Integer,
            Double
        }

        #endregion

        #region -= CONSTRUCTOR =-

        public Attribute(string name, string value)
        {
            m_strName = name;
            m_enuType = DataType.String;
            m_objValue = value;
        }

        public Attribute(string name, int value)
        {
            m_strName = name;
            m_enuType = DataType.Integer;
            m_objValue = value;
        }

        public Attribute(string name, double value)
        {
            m_strName = name;
            m_enuType = DataType.Double;
            m_objValue = value;
        }

        #endregion

        #region -= EXTERNALS =-

        /// <summary>
        /// The column name; it goes into the SQL text as it is.
        /// </summary>
        public string Name
        { get { return m_strName; } }

        public DataType Type
        { get { return m_enuType; } }

        /// <summary>
        /// The value in the invariant culture's format, as SQL literals take it; a null string
        /// gives an empty one.
        /// </summary>
        public override string ToString()
        {
            return (m_objValue == null) ? "" : System.Convert.ToString(m_objValue, System.Globalization.CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
