using System;
using System.Diagnostics;

namespace Dorsara.Diagnostics
{
	/// <summary>
	/// Writes the library's trace output through System.Diagnostics.Trace, so the host chooses where
	/// it goes by the listeners it configures. A message is written only when its level is within
	/// the level of the "Dorsara" trace switch (off unless the host's configuration sets it).
	/// </summary>
	internal static class TraceLog
	{
		#region Private Members

		private static TraceSwitch m_traceSwitch = new TraceSwitch("Dorsara", "Dorsara GPS library trace");

		#endregion

		#region Public Methods

		/// <summary>
		/// Writes an exception, with its stack trace, at the Error level.
		/// </summary>
		public static void WriteError(Exception ex)
		{
			WriteMessage(ex.ToString(), TraceLevel.Error, true);
		}

		/// <summary>
		/// Writes a message at the given level; with timeStamp the current time leads the line.
		/// </summary>
		public static void WriteMessage(string message, TraceLevel level, bool timeStamp)
		{
			if (m_traceSwitch.Level >= level)
			{
				if (timeStamp)
				{
					message = DateTime.Now.ToString("HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture) + " " + message;
				}
				Trace.WriteLine(message, level.ToString());
			}
		}

		#endregion
	}
}
