/*
 * Base for device link transports. Subclasses open a port, send and receive packet data, and
 * report a unit id. The base holds the packet-id table, which SetLinkProtocol swaps for the table
 * of the device's link protocol.
 */
using System;

namespace Dorsara.Gps.Garmin.Usb
{
    internal abstract class LinkBase : IDisposable
    {
        public abstract void Open(string portName);

        public abstract void Close();

        public abstract Int64 UnitId { get; }

        public LinkPacketIds PacketIds
        {
            get { return linkPacketIds; }
        }

        public abstract bool TransmitData(GpsPidData pidData);

        public abstract void TransmitData(ApplicationPacket packet, bool ackRequired);

        /// <summary>
        /// Sends the packet and requires an acknowledgement.
        /// </summary>
        public void TransmitData(ApplicationPacket packet)
        {
            TransmitData(packet, true);
        }

        public abstract GpsPidData ReceiveData();

        public virtual void ClearBuffer() { }

        /// <summary>
        /// Starts with the L000 table, in which only the shared ids are usable until
        /// SetLinkProtocol is called.
        /// </summary>
        protected LinkPacketIds linkPacketIds = new LinkPacketIds("L000");

        #region Constructors


        public LinkBase() { }

        /// <summary>
        /// The finalizer passes false so that subclasses release only unmanaged resources.
        /// </summary>
        ~LinkBase()
        {
            Dispose(false);
        }
        #endregion Constructors



        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void SetLinkProtocol(string linkProtocol)
        {
            linkPacketIds = new LinkPacketIds(linkProtocol);
        }

        public virtual void StartSession() { }
        public virtual void EndSession() { }
    }
}
