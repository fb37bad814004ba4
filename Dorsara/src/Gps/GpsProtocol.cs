/*
 * Enumerations for GPS serial speeds, Garmin waypoint kinds and Garmin protocol identifiers. Each
 * BaudRate value equals its baud number, so it can be cast straight to an int rate, while the
 * other enumerations number their members from zero.
 */
using Dorsara.Gps.Garmin.Usb;

namespace Dorsara.Gps
{
	public enum BaudRate
	{
		Baud1200			= 1200,
		Baud4800			= 4800,
		Baud9600			= 9600,
		Baud19200			= 19200,
		Baud57600			= 57600,
		Baud115200			= 115200
	}
}

namespace Dorsara.Gps.Garmin
{
	#region "Enumerations"

	public enum WaypointType 
	{
		Waypoint			= 0,
		Proximity			= 1,							// Proximity waypoint
		Route				= 2							// Reference waypoint for a route
	};

	public enum LinkProtocol
	{
		L000				= 0,
		L001				= 1,
		L002				= 2
	};

	public enum DCProtocol
	{
		A010				= 0,
		A011				= 1
	}

	public enum RTProtocol
	{
		A200				= 0,
		A201				= 1
	}

	public enum TLProtocol 
	{
		A300				= 0,
		A301				= 1
	}


	#endregion


}
