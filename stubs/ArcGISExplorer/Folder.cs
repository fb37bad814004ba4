/*
 * Stand-in for the host program's ESRI.ArcGISExplorer.Mapping.Folder: a named map item that holds
 * other items.
 */
using System.Collections.Generic;

namespace ESRI.ArcGISExplorer.Mapping
{
    /// <summary>
    /// A folder of map items.
    /// </summary>
    public class Folder : MapItem, IMapItemParent
    {
        #region Private Members

        private MapItemCollection m_childItems;

        #endregion

        #region Constructors

        /// <summary>
        /// An empty folder with an empty name.
        /// </summary>
        public Folder() : this("")
        {
        }

        /// <summary>
        /// An empty folder named name.
        /// </summary>
        public Folder(string name) : base(name)
        {
            m_childItems = new MapItemCollection(this);
        }

        /// <summary>
        /// A folder named name holding items, in their order; each item leaves the parent it had.
        /// </summary>
        public Folder(string name, IEnumerable<MapItem> items) : this(name)
        {
            foreach (MapItem item in items)
            {
                m_childItems.Add(item);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The items directly in the folder.
        /// </summary>
        public MapItemCollection ChildItems
        {
            get { return m_childItems; }
        }

        #endregion
    }
}
