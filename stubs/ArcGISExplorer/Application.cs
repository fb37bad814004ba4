/*
 * Stand-in for the host program's ESRI.ArcGISExplorer.Application namespace (the host is not
 * rebuilt here): the add-in button base class and the static entry to the active map display.
 * Only the members the add-in calls, plus the setter a host (the start example, the tests) uses to
 * give it a fresh map.
 */
using ESRI.ArcGISExplorer.Mapping;

namespace ESRI.ArcGISExplorer.Application
{
    /// <summary>
    /// Base class of a toolbar button add-in; the host calls OnClick when the button is pressed.
    /// </summary>
    public class Button
    {
        /// <summary>
        /// Called by the host on a click; does nothing unless overridden.
        /// </summary>
        public virtual void OnClick()
        {
        }
    }

    /// <summary>
    /// The running host program.
    /// </summary>
    public static class Application
    {
        #region Private Members

        private static MapDisplay m_activeMapDisplay = new MapDisplay();

        #endregion

        #region Public Properties

        /// <summary>
        /// The display whose map the add-in works on. The host sets it; setting a new MapDisplay
        /// starts from an empty map.
        /// </summary>
        public static MapDisplay ActiveMapDisplay
        {
            get { return m_activeMapDisplay; }
            set { m_activeMapDisplay = value; }
        }

        #endregion
    }
}
