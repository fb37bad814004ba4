/*
 * One shape's attribute row: the attributes in the order they were appended. ShapeFile takes the
 * columns of the table from the first row, in this order, and compares later rows position by
 * position.
 */
using System;
using System.Collections;

namespace Dorsara.Gis.Shape
{
    internal class Attributes : IEnumerable
    {
        #region -= INTERNALS =-

        private ArrayList m_colAttributes;

        #endregion

        #region -= CONSTRUCTOR =-

        public Attributes()
        {
            m_colAttributes = new ArrayList();
        }

        #endregion

        #region -= METHODS =-

        public void Append(Attribute p_objAttribute)
        {
            m_colAttributes.Add(p_objAttribute);
        }

        public IEnumerator GetEnumerator()
        {
            return m_colAttributes.GetEnumerator();
        }

        #endregion

        #region -= EXTERNALS =-

        public int Count
        { get { return m_colAttributes.Count; } }

        public Attribute this[int index]
        { get { return (Attribute)m_colAttributes[index]; } }

        #endregion
    }
}
