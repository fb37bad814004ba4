namespace Dorsara.Gps
{
	/// <summary>
	/// Serial communications ports. Each value equals its port number, so a cast gives the number
	/// directly: COM1 is 1.
	/// </summary>
	public enum Port
	{
		COM1				= 1,
		COM2				= 2,
		COM3				= 3,
		COM4				= 4,
		COM5				= 5,
		COM6				= 6,
		COM7				= 7,
		COM8				= 8
	}
}
