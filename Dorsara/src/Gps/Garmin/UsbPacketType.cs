namespace Dorsara.Gps.Garmin
{
  /// <summary>
  /// Defines the different types of packets used in the USB protocol.
  /// </summary>
  internal enum UsbPacketType : byte
  {
    /// <summary>
    /// A USB protocol layer packet.
    /// </summary>
    UsbProtocolLayer = 0,
    /// <summary>
    /// An application protocol layer packet.
    /// </summary>
    ApplicationLayer = 20,
  }
}
