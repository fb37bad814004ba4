using System;
using Dorsara.Gps.Garmin.Usb;

namespace Dorsara.Gps.Garmin
{
	/// <summary>
	/// Represents an application layer packet
	/// </summary>
    internal class ApplicationPacket
    {
        public byte PacketId;
        public BytePacket PacketData;


        /// <summary>
        /// Initializes a new instance of the ApplicationPacket class
        /// </summary>
        /// <param name="packetId">The packets identifier</param>
        /// <param name="packetData">The packets data.</param>
        public ApplicationPacket(byte packetId, BytePacket packetData)
        {
            PacketId = packetId;
            PacketData = packetData;
        }


        /// <summary>
        /// Initializes a new instance of the ApplicationPacket class when there is no data in the packet
        /// </summary>
        /// <param name="packetId">The packet identifier.</param>
        public ApplicationPacket(byte packetId): this(packetId, new BytePacket())
        {
        }


        /// <summary>
        /// Initializes a new instance of the ApplicationPacket class
        /// </summary>
        /// <param name="packetId">The packets identifier</param>
        /// <param name="packetData">The packets data.</param>
        public ApplicationPacket(byte packetId, byte[] packetData) : this(packetId, new BytePacket(packetData))
        {
        }


        /// <summary>
        /// Initializes a new instance of the ApplicationPacket class with a 16-bit data value
        /// </summary>
        /// <param name="packetId">The packet identifier.</param>
        /// <param name="packetData">The packet data</param>
        public ApplicationPacket(byte packetId, ushort packetData) : this(packetId, BitConverter.GetBytes(packetData))
        {
        }


		/// <summary>
		/// Returns a string representation of this object.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return String.Format(System.Globalization.CultureInfo.CurrentCulture, "ApplicationPacket id {0} data {1}", PacketId, PacketData);
		}
	}
}
