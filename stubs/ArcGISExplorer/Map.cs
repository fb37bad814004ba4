/*
 * Stand-in for the host program's ESRI.ArcGISExplorer.Mapping.Map and MapDisplay: the map holds
 * what is put on it (a tree of folders and notes), so a run can print it and a test can read it.
 */
using System.Collections.Generic;

namespace ESRI.ArcGISExplorer.Mapping
{
    /// <summary>
    /// The display that shows one map.
    /// </summary>
    public class MapDisplay
    {
        #region Private Members

        private Map m_map = new Map();

        #endregion

        #region Public Properties

        /// <summary>
        /// The map shown; empty for a new display.
        /// </summary>
        public Map Map
        {
            get { return m_map; }
        }

        #endregion
    }

    /// <summary>
    /// A map: the top of the item tree.
    /// </summary>
    public class Map : IMapItemParent
    {
        #region Private Members

        private MapItemCollection m_childItems;

        #endregion

        #region Constructors

        /// <summary>
        /// An empty map.
        /// </summary>
        public Map()
        {
            m_childItems = new MapItemCollection(this);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The items at the top of the map.
        /// </summary>
        public MapItemCollection ChildItems
        {
            get { return m_childItems; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The first item named name, searching the whole tree depth-first in order; null when
        /// there is none.
        /// </summary>
        public MapItem FindByName(string name)
        {
            foreach (MapItem item in AllItems(this))
            {
                if (item.Name == name)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Whether item is anywhere in the map's tree; false for null.
        /// </summary>
        public bool Contains(MapItem item)
        {
            foreach (MapItem found in AllItems(this))
            {
                if (found == item)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Private Methods

        private static IEnumerable<MapItem> AllItems(IMapItemParent parent)
        {
            foreach (MapItem item in parent.ChildItems)
            {
                yield return item;
                if (item is IMapItemParent)
                {
                    foreach (MapItem child in AllItems((IMapItemParent)item))
                    {
                        yield return child;
                    }
                }
            }
        }

        #endregion
    }
}
