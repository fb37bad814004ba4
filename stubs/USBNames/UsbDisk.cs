/*
 * Replacement of the outside USBNames code (UsbDisk, UsbDiskCollection): one mounted USB disk, and
 * the list UsbManager.GetAvailableDisks returns.
 */
using System.Collections.ObjectModel;

namespace USBNames
{
    /// <summary>
    /// A mounted USB disk.
    /// </summary>
    public class UsbDisk
    {
        #region Private Members

        private string m_model;
        private string m_name;

        #endregion

        #region Constructors

        internal UsbDisk(string model, string name)
        {
            m_model = model;
            m_name = name;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The device's vendor and model, e.g. "Garmin GARMIN Flash".
        /// </summary>
        public string Model
        {
            get { return m_model; }
        }

        /// <summary>
        /// The folder the disk is mounted at, e.g. "/media/user/GARMIN".
        /// </summary>
        public string Name
        {
            get { return m_name; }
        }

        #endregion
    }

    /// <summary>
    /// The USB disks found, in the order of the mount table.
    /// </summary>
    public class UsbDiskCollection : Collection<UsbDisk>
    {
    }
}
