#region Using Directives
using System;
#endregion

namespace Dorsara.Gps.Garmin
{
	/// <summary>
	/// Event args class used to marshal the PVT Data Event. This is to allow the PVT Data
	/// Message, sent from the GPS device, to be passed in the Event Arguments.
	/// </summary>
	public class PvtDataEventArgs : EventArgs
	{
		#region Declarations
		/// <summary>
		/// String object that holds the delivered PVT data from the GPS device.
		/// </summary>
		private string m_pvtData;
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor function, with the value that holds the PVT Data String.
		/// </summary>
		/// <param name="pvtData">String containing the PVT Data Input</param>
		public PvtDataEventArgs(string pvtData)
		{
			// Stored as given; a null string is kept and later returned by PvtData unchanged.
			m_pvtData = pvtData;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Property that Gets the PVT data string delivered from the GPS device.
		/// </summary>
		public string PvtData
		{
			get
			{
				// Read-only so every handler of the same event sees the same PVT text.
				return m_pvtData;
			}
		}
		#endregion
	}
}
