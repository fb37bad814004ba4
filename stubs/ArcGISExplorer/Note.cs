/*
 * Stand-in for the host program's ESRI.ArcGISExplorer.Mapping.Note and the parts of it the add-in
 * sets: its Popup (content text) and its Graphic (geometry, symbol, label, label visibility).
 */
namespace ESRI.ArcGISExplorer.Mapping
{
    /// <summary>
    /// Whether a graphic shows its label.
    /// </summary>
    public enum LabelVisibility
    {
        /// <summary>The label is shown.</summary>
        HasLabel
    }

    /// <summary>
    /// A map item drawn as one geometry with a symbol, a label and a popup.
    /// </summary>
    public class Note : MapItem
    {
        #region Private Members

        private Popup m_popup = new Popup();
        private Graphic m_graphic;

        #endregion

        #region Constructors

        /// <summary>
        /// A note named name that draws geometry with symbol.
        /// </summary>
        public Note(string name, Geometry.Geometry geometry, Symbol symbol) : base(name)
        {
            m_graphic = new Graphic(geometry, symbol);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The popup shown when the note is clicked.
        /// </summary>
        public Popup Popup
        {
            get { return m_popup; }
        }

        /// <summary>
        /// What is drawn on the map.
        /// </summary>
        public Graphic Graphic
        {
            get { return m_graphic; }
        }

        #endregion
    }

    /// <summary>
    /// The popup of a note.
    /// </summary>
    public class Popup
    {
        #region Private Members

        private string m_content;

        #endregion

        #region Public Properties

        /// <summary>
        /// The text shown in the popup.
        /// </summary>
        public string Content
        {
            get { return m_content; }
            set { m_content = value; }
        }

        #endregion
    }

    /// <summary>
    /// The drawn part of a note.
    /// </summary>
    public class Graphic
    {
        #region Private Members

        private Geometry.Geometry m_geometry;
        private Symbol m_symbol;
        private string m_label;
        private LabelVisibility m_labelVisibility;

        #endregion

        #region Constructors

        internal Graphic(Geometry.Geometry geometry, Symbol symbol)
        {
            m_geometry = geometry;
            m_symbol = symbol;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The shape drawn.
        /// </summary>
        public Geometry.Geometry Geometry
        {
            get { return m_geometry; }
        }

        /// <summary>
        /// The symbol it is drawn with.
        /// </summary>
        public Symbol Symbol
        {
            get { return m_symbol; }
        }

        /// <summary>
        /// The label text.
        /// </summary>
        public string Label
        {
            get { return m_label; }
            set { m_label = value; }
        }

        /// <summary>
        /// Whether the label is shown.
        /// </summary>
        public LabelVisibility LabelVisibility
        {
            get { return m_labelVisibility; }
            set { m_labelVisibility = value; }
        }

        #endregion
    }
}
