/*
 * Stand-in for the host program's ESRI.ArcGISExplorer.Mapping.Symbol: the two stock symbols the
 * add-in uses (a green flag marker, a solid orange line) and the symbol size. Each read of a stock
 * symbol gives a new Symbol, so changing one note's symbol leaves the others as they were.
 */
namespace ESRI.ArcGISExplorer.Mapping
{
    /// <summary>
    /// How a graphic is drawn.
    /// </summary>
    public class Symbol
    {
        #region Private Members

        private string m_name;
        private int m_size;

        #endregion

        #region Constructors

        private Symbol(string name)
        {
            m_name = name;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Which stock symbol this is, e.g. "Marker.Flag.Green".
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// The drawn size in points.
        /// </summary>
        public int Size
        {
            get { return m_size; }
            set { m_size = value; }
        }

        #endregion

        #region Stock Symbols

        /// <summary>
        /// Point symbols.
        /// </summary>
        public static class Marker
        {
            /// <summary>
            /// Flag markers.
            /// </summary>
            public static class Flag
            {
                /// <summary>
                /// A green flag.
                /// </summary>
                public static Symbol Green
                {
                    get { return new Symbol("Marker.Flag.Green"); }
                }
            }
        }

        /// <summary>
        /// Line symbols.
        /// </summary>
        public static class Line
        {
            /// <summary>
            /// Solid lines.
            /// </summary>
            public static class Solid
            {
                /// <summary>
                /// A solid orange line.
                /// </summary>
                public static Symbol Orange
                {
                    get { return new Symbol("Line.Solid.Orange"); }
                }
            }
        }

        #endregion
    }
}
