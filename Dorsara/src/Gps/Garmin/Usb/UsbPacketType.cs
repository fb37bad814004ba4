/*
 * Byte values that tag a USB packet as protocol-layer or application-layer.
 */
namespace Dorsara.Gps.Garmin.Usb
{
	internal enum UsbPacketType : byte
	{
		UsbProtocolLayer	= 0x00,
		ApplicationLayer	= 0x14
	};

}
