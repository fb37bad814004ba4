/*
 * Stand-in for the host program's map item tree (ESRI.ArcGISExplorer.Mapping): MapItem, the
 * IMapItemParent that holds items, and the ChildItems collection. An item has at most one parent;
 * adding it somewhere or moving it takes it out of the parent it had.
 */
using System.Collections;
using System.Collections.Generic;

namespace ESRI.ArcGISExplorer.Mapping
{
    /// <summary>
    /// Something that holds map items: the map itself or a folder.
    /// </summary>
    public interface IMapItemParent
    {
        /// <summary>
        /// The items directly under this parent, in the order they were put there.
        /// </summary>
        MapItemCollection ChildItems { get; }
    }

    /// <summary>
    /// An item of the map's table of contents.
    /// </summary>
    public abstract class MapItem
    {
        #region Private Members

        private string m_name;
        private IMapItemParent m_parent;

        #endregion

        #region Constructors

        /// <summary>
        /// An item named name, under no parent yet.
        /// </summary>
        protected MapItem(string name)
        {
            m_name = name;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The name shown for the item.
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// The map or folder the item is under; null until it is put somewhere.
        /// </summary>
        public IMapItemParent Parent
        {
            get { return m_parent; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Takes the item out of its present parent and appends it to parent's child items.
        /// </summary>
        public void MoveTo(IMapItemParent parent)
        {
            if (m_parent != null)
            {
                m_parent.ChildItems.Items.Remove(this);
            }
            m_parent = parent;
            parent.ChildItems.Items.Add(this);
        }

        #endregion
    }

    /// <summary>
    /// The child items of a map or folder.
    /// </summary>
    public class MapItemCollection : IEnumerable<MapItem>
    {
        #region Private Members

        private IMapItemParent m_owner;
        private List<MapItem> m_items = new List<MapItem>();

        #endregion

        #region Constructors

        internal MapItemCollection(IMapItemParent owner)
        {
            m_owner = owner;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The number of items directly in this collection.
        /// </summary>
        public int Count
        {
            get { return m_items.Count; }
        }

        /// <summary>
        /// The item at index, in the order the items were put here.
        /// </summary>
        public MapItem this[int index]
        {
            get { return m_items[index]; }
        }

        #endregion

        #region Internal Properties

        internal List<MapItem> Items
        {
            get { return m_items; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Puts item under this collection's owner, taking it out of the parent it had; an item
        /// already here moves to the end.
        /// </summary>
        public void Add(MapItem item)
        {
            item.MoveTo(m_owner);
        }

        /// <summary>
        /// Enumerates the items directly in this collection.
        /// </summary>
        public IEnumerator<MapItem> GetEnumerator()
        {
            return m_items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
