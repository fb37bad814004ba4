/*
 * Pairs a packet id byte with its data held in a BytePacket; the three shorter constructors chain
 * to the two-argument one, building that BytePacket from nothing, from a byte array, or from a
 * UInt16 turned into bytes.
 */
using System;
using System.Globalization;

namespace Dorsara.Gps.Garmin.Usb
{
	#region Application Packet
	internal class ApplicationPacket
	{
		public byte PacketId ;
		public BytePacket PacketData ;

		public ApplicationPacket( byte packetId, BytePacket packetData)  
		{
			PacketId = packetId ;
			PacketData = packetData ;
		}

		public ApplicationPacket( byte packetId)
			: this( packetId, new BytePacket()) {}

		public ApplicationPacket( byte packetId, byte[] packetData)
			: this( packetId, new BytePacket(packetData)){}

		/// <summary>
		/// BitConverter.GetBytes yields two bytes in machine byte order, so 258 becomes {2, 1} on a
		/// little-endian machine.
		/// </summary>
		public ApplicationPacket( byte packetId,UInt16 packetData)
			: this( packetId,  BitConverter.GetBytes(packetData)){}


		#region object Overrides

		public override String ToString()
		{
			return String.Format(CultureInfo.CurrentCulture,
				"ApplicationPacket id {0} data {1}",
				this.PacketId,
				this.PacketData) ;
		}
		#endregion
	}// End Class ApplicationPacket
		#endregion //Application Packet
}
