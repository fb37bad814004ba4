using System;

namespace Dorsara.Gps
{
    /// <summary>
    /// Provide progress information.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor. Instantiate the class.
        /// </summary>
        /// <param name="progress">The percentage progress.</param>
        public ProgressEventArgs(System.Int32 progress)
        {
            // The value is stored as given and is not limited to 0 to 100.
            m_progress = progress;
        }

        /// <summary>
        /// Gets the percentage progress indicator.
        /// </summary>
        /// <value>The percentage progress indicator.

        /// </value>
        public int Progress
        {
            get
            {
                return m_progress;
            }
        }

        #region "Variables"

        private int m_progress;

        #endregion
    }
}
