namespace Dorsara.Gps.Garmin
{
	/// <summary>
	/// The index of a packet id in the link's PID table, so a value casts straight to the slot that
	/// holds its PID number for the current link protocol. Null marks a PID that is not in the table.
	/// </summary>
	internal enum ProcessId
	{
		Null					= -1,
		AckByte					= 0,
		NakByte					= 1,
		ProtocolArray			= 2,
		ProductRequest			= 3,
		ProductData				= 4,
		CommandData				= 5,
		TransferComplete		= 6,
		DateTimeData			= 7,
		PositionData			= 8,
		ProximityWaypointData	= 9,
		Records					= 10,
		RouteHeader				= 11,
		RouteWaypointData		= 12,
		AlmanacData				= 13,
		TrackData				= 14,
		WaypointData			= 15,
		PvtData					= 16,
		RouteLinkData			= 17,
		TrackHeader				= 18,
		FlightBookRecord		= 19,
		LapData					= 20
	};
}
