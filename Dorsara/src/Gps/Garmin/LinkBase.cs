/*
 * Defines the shared shape of a device connection: derived classes supply opening, closing, the
 * unit id and raw packet transfer, while this base holds the current packet-id table and follows
 * the standard dispose pattern.
 */
using System;

namespace Dorsara.Gps.Garmin
{
    abstract class LinkBase : IDisposable
    {		
        /// <summary>
        /// Starts from the table built for "L000" until SetLinkProtocol replaces the whole table.
        /// </summary>
        protected LinkPacketIds linkPacketIds = new LinkPacketIds("L000");

        public LinkBase()
        {
        }

        ~LinkBase()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Receives false from the finalizer and true from Dispose; the base releases nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void SetLinkProtocol(string linkProtocol)
        {
            linkPacketIds = new LinkPacketIds(linkProtocol);
        }

        public virtual void StartSession()
        {
        }

        public virtual void EndSession()
        {
        }

        public LinkPacketIds PacketIds
        {
            get
            {
                return linkPacketIds;
            }
        }

        public void TransmitData(ApplicationPacket packet)
        {
            // Defaults to requiring an acknowledgement from the device.
            TransmitData(packet, true);
        }
		
        public abstract void Open(string portName);
        public abstract void Close();

        public abstract long UnitId
        { get; }
		
        public abstract bool TransmitData(GpsPidData pidData);
        public abstract void TransmitData(ApplicationPacket packet, bool ackRequired);
        public abstract GpsPidData ReceiveData();
		
        public virtual void ClearBuffer()
        {}
    }
}
