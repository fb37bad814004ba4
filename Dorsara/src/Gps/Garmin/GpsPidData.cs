namespace Dorsara.Gps.Garmin
{
	internal struct GpsPidData 
	{
		/// <summary>
		/// Pairs a ProcessId with the raw bytes of its payload.
		/// </summary>
		internal ProcessId	Pid;			// ProcessId enum value
		internal byte[]		ByteData;
	};

}
