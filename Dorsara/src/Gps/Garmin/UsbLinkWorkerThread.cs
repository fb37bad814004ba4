/*
 * Runs a dedicated thread that makes every blocking USB read and write on one device handle, while
 * calling threads wait on events with timeouts. A caller queues a packet or asks for input by
 * setting a start event, and ThreadLoop runs the matching routine and sets the paired completion
 * event. Before each exchange the caller pings the worker and replaces it if it does not answer
 * within 500 ms. Input arrives as interrupt packets; a data-available notice triggers a bulk read
 * whose bytes are split into separate link packets in the receive queue. An exception on the
 * worker is stored and rethrown on the calling thread at its next check.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Dorsara.Gps.Garmin
{
	class UsbLinkWorkerThread : IDisposable
	{
		#region Constants
		/// <summary>
		/// Interrupt reads use a 64-byte buffer, and GetInterruptInPacket keeps reading while a
		/// read fills it exactly.
		/// </summary>
		private const int ASYNC_DATA_SIZE = 0x40;
		/// <summary>
		/// Caps each bulk write chunk and each bulk read at 4096 bytes.
		/// </summary>
		private const int MAX_BUFFER_SIZE = 4096;
        private const int pingTimeoutMilliseconds = 500;
        private const int transmitTimeoutMilliseconds = 5000;
        private const int receiveTimeoutMilliseconds = 5000;
        
        private const string ERR_9009_MSG = "Timed out during a Read Operation.";
		#endregion

		#region Member variables
		private IntPtr deviceHandle;
        private int usbPacketSize;
        /// <summary>
        /// Supplies the DataAvailable id that DoReceive uses to recognise a bulk-data notice.
        /// </summary>
        LinkPacketIds linkPacketIds;

        /// <summary>
        /// Each start event pairs with a completion event; callers reset the completion event
        /// before setting the start event, so a signal left from an earlier exchange cannot end the
        /// wait early.
        /// </summary>
        private ManualResetEvent startTransmitEvent = new ManualResetEvent(false);
        private ManualResetEvent transmitCompleteEvent = new ManualResetEvent(false);
        private ManualResetEvent startReceiveEvent = new ManualResetEvent(false);
        private ManualResetEvent receiveCompleteEvent = new ManualResetEvent(false);
        private ManualResetEvent pingEvent = new ManualResetEvent(false);
        private ManualResetEvent pingResponseEvent = new ManualResetEvent(false);
        private ManualResetEvent exitThreadEvent = new ManualResetEvent(false);
        
        private Thread thread;
		/// <summary>
		/// Both queues are used by callers and by the worker, hence the synchronized wrappers; the
		/// transmit queue holds one packet at a time, as DoTransmit asserts.
		/// </summary>
		private Queue transmitPacketQueue = Queue.Synchronized(new Queue());
		private Queue receivePacketQueue = Queue.Synchronized(new Queue());

        private NativeBuffer interruptInBuffer = new NativeBuffer(ASYNC_DATA_SIZE);
        private NativeBuffer bulkInBuffer = new NativeBuffer(MAX_BUFFER_SIZE);

        /// <summary>
        /// Written by the worker's catch block and rethrown on the calling thread by
        /// CheckForWorkerThreadUnhandledException.
        /// </summary>
        private Exception workerThreadUnhandledException;
        private bool disposed = false;
        #endregion

        #region Constructor and Destructor
        public UsbLinkWorkerThread(IntPtr deviceHandle, int usbPacketSize, LinkPacketIds linkPacketIds)
        {
            this.deviceHandle = deviceHandle;
            this.usbPacketSize = usbPacketSize;
            this.linkPacketIds = linkPacketIds;
        }

        ~UsbLinkWorkerThread()
        {
            Dispose(false);
        }
        #endregion

        #region IDisposable interface

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stops the worker first, then frees the native buffers it reads into and, on Dispose,
        /// the wait handles; a second call does nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                Stop();
                interruptInBuffer.Dispose();
                bulkInBuffer.Dispose();
                if (disposing)
                {
                    startTransmitEvent.Close();
                    transmitCompleteEvent.Close();
                    startReceiveEvent.Close();
                    receiveCompleteEvent.Close();
                    pingEvent.Close();
                    pingResponseEvent.Close();
                    exitThreadEvent.Close();
                }
                disposed = true;
            }
        }
        #endregion

        /// <summary>
        /// Clears the stored exception before throwing it, so each failure is reported once.
        /// </summary>
        private void CheckForWorkerThreadUnhandledException()
        {
            if (workerThreadUnhandledException != null)
            {
                Exception e = workerThreadUnhandledException;
                workerThreadUnhandledException = null;

                throw e;
            }
        }

        /// <summary>
        /// Reset clears signals left over from a previous run, so the new thread does not start
        /// work nobody asked for. Stop must have cleared thread before this is called again.
        /// </summary>
        public void Start()
        {
            Debug.Assert(thread == null);

            startTransmitEvent.Reset();
            startReceiveEvent.Reset();
            pingEvent.Reset();
            exitThreadEvent.Reset();

            workerThreadUnhandledException = null;
            thread = new Thread(new ThreadStart(ThreadLoop));
            thread.Start();
        }

        public void Stop()
        {
            if (thread != null)
            {
                exitThreadEvent.Set();
                // Gives the loop one second to notice the exit event, then aborts the thread.
                if (!thread.Join(1000))
                {
                    thread.Abort();
                }
                thread = null;
            }
        }

        /// <summary>
        /// A worker that ended through an exception is reported first; one that stays silent for
        /// 500 ms is stopped and replaced with a fresh thread.
        /// </summary>
        private void MakeSureThreadIsResponsive()
        {
            this.CheckForWorkerThreadUnhandledException();

            pingResponseEvent.Reset();
            pingEvent.Set();
            if (!pingResponseEvent.WaitOne(pingTimeoutMilliseconds, false))
            {
                // Checks again because the worker may have failed while the caller was waiting.
                this.CheckForWorkerThreadUnhandledException();
                Stop();
                Start();
            }
        }

        /// <summary>
        /// Blocks until the worker has written the whole packet, or throws after 5 seconds.
        /// </summary>
        public void TransmitPacket(UsbLinkPacket packet)
        {
            MakeSureThreadIsResponsive();

            transmitPacketQueue.Enqueue(packet);
            transmitCompleteEvent.Reset();
            startTransmitEvent.Set();
            if (!transmitCompleteEvent.WaitOne(transmitTimeoutMilliseconds, false))
            {
                this.CheckForWorkerThreadUnhandledException();
                throw new UsbLinkException("Timed out transmitting a packet to the USB device.");
            }
        }

        public void ClearReceivePacketQueue()
        {
            receivePacketQueue.Clear();
        }

        public UsbLinkPacket ReceivePacket()
        {
            // Packets left over from an earlier bulk read are returned without asking the device
            // for more.
            if (receivePacketQueue.Count == 0)
            {
                MakeSureThreadIsResponsive();

                receiveCompleteEvent.Reset();
                startReceiveEvent.Set();
                if (!receiveCompleteEvent.WaitOne(receiveTimeoutMilliseconds, false))
                {
                    this.CheckForWorkerThreadUnhandledException();
                    throw new UsbLinkTimeoutException(ERR_9009_MSG);
                }
            }

            Debug.Assert(receivePacketQueue.Count > 0);
            return (UsbLinkPacket)receivePacketQueue.Dequeue();
        }

        private static void ThrowNativeErrorException(int error, string apiName)
        {
            Win32Exception e = new Win32Exception(error);
            throw new ApplicationException(String.Format(CultureInfo.CurrentCulture, "An unexpected communication error occurred: {0}", e.Message), e);
        }

        private void ThreadLoop()
        {
            try
            {
                // WaitAny returns the lowest index that is signalled, so a transmit request is
                // served before receive, ping or exit when several are set together.
                WaitHandle[] eventHandles = {startTransmitEvent, startReceiveEvent, pingEvent, exitThreadEvent};
                bool exit = false;

                while (!exit)
                {
                    switch (WaitHandle.WaitAny(eventHandles))
                    {
                        case 0: 
                            // Manual-reset events stay signalled, so each one is reset before its
                            // work runs, or the next WaitAny would run it again.
                            startTransmitEvent.Reset();
                            DoTransmit();
                            break;
                        case 1: 
                            startReceiveEvent.Reset();
                            DoReceive();
                            break;
                        case 2:
                            pingEvent.Reset();
                            DoPing();
                            break;
                        case 3:
                            exitThreadEvent.Reset();
                            exit = true;
                            break;
                        default:
                            Debug.Assert(false);
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // The loop ends here; callers see the failure at their next
                // CheckForWorkerThreadUnhandledException.
                workerThreadUnhandledException = e;
            }
            finally
            {
            }
        }

        private void DoTransmit()
        {
            Debug.Assert(transmitPacketQueue.Count == 1);
            UsbLinkPacket packet = (UsbLinkPacket)transmitPacketQueue.Dequeue();

            // Writes in chunks of at most MAX_BUFFER_SIZE; a 5000-byte packet goes out as 4096
            // bytes and then 904.
            int byteIndex = 0;
            while (byteIndex < packet.Length)
            {
                int bytesToWrite = Math.Min(packet.Length - byteIndex, MAX_BUFFER_SIZE);
                uint bytesWritten = 0;
                if (!NativeWin32Methods.WriteFile(deviceHandle, packet.GetBytes(byteIndex, bytesToWrite), (uint)bytesToWrite,
                    out bytesWritten, null))
                    ThrowNativeErrorException(Marshal.GetLastWin32Error(), "WriteFile");
                Debug.Assert(bytesWritten == bytesToWrite);
                byteIndex += bytesToWrite;
            }
        
            // A transfer that ends on an exact multiple of the USB packet size has no short final
            // packet to mark its end, so an empty write follows; with a size of 64, a 128-byte
            // packet gets one and a 130-byte packet does not.
            if ((packet.Length % usbPacketSize) == 0)
            {
                // Send a packet with no extra data to transfer, per the
                // specification (Chapter 5.8.3)
                uint bytesWritten = 0;
                if (!NativeWin32Methods.WriteFile(deviceHandle, null, 0, out bytesWritten, null))
                    ThrowNativeErrorException(Marshal.GetLastWin32Error(), "WriteFile");
            }

            transmitCompleteEvent.Set();
        }

        private void DoReceive()
        {
            Debug.Assert(receivePacketQueue.Count == 0);

            // Repeats until at least one packet is queued: invalid interrupt packets are dropped,
            // and a bulk read that yields no valid link packet leads to another interrupt read.
            do
            {
                UsbLinkPacket interruptInPacket = GetInterruptInPacket();
                if (interruptInPacket.IsValid)
                {
                    if (interruptInPacket.PacketType == UsbLinkPacket.UsbLinkPacketType.Bulk &&
                        interruptInPacket.PacketId == linkPacketIds.DataAvailable)
                    {
                        ProcessBulkInData(GetBulkInData());
                    }
                    else
                    {
                        receivePacketQueue.Enqueue(interruptInPacket);
                    }
                }
            } while (receivePacketQueue.Count == 0);

            receiveCompleteEvent.Set();
        }

        /// <summary>
        /// Reads as many times as needed to assemble one interrupt packet; a 70-byte packet arrives
        /// as 64 bytes and then 6, and the short read ends the loop.
        /// </summary>
        private UsbLinkPacket GetInterruptInPacket()
        {
            UsbLinkPacket packet = new UsbLinkPacket();

            uint bytesRead;
            do
            {
                bytesRead = 0;
                if (!NativeWin32Methods.DeviceIoControl(deviceHandle, IOCTL_ASYNC_IN, IntPtr.Zero, 0,
                    interruptInBuffer.Pointer, (uint)interruptInBuffer.Size, out bytesRead, null))
                    ThrowNativeErrorException(Marshal.GetLastWin32Error(), "DeviceIoControl");
                
                packet.AppendBytes(interruptInBuffer.Pointer, 0, (int)bytesRead);
            } while (bytesRead == interruptInBuffer.Size);

            return packet;
        }

        /// <summary>
        /// Reads until a read returns zero bytes, gathering the whole bulk transfer into one
        /// buffer.
        /// </summary>
        private BytePacket GetBulkInData()
        {
            BytePacket data = new BytePacket();

            uint bytesRead;
            do
            {
                bytesRead = 0;
                if (!NativeWin32Methods.ReadFile(deviceHandle, bulkInBuffer.Pointer, (uint)bulkInBuffer.Size,
                    out bytesRead, null))
                    ThrowNativeErrorException(Marshal.GetLastWin32Error(), "ReadFile");

                data.AppendBytes(bulkInBuffer.Pointer, 0, (int)bytesRead);
            } while (bytesRead > 0);

            return data;
        }

        private void ProcessBulkInData(BytePacket bulkInData)
        {
            int offset = 0;
            UsbLinkPacket packet;

            while ((packet = GetNextLinkPacket(bulkInData, ref offset)) != null)
            {
                receivePacketQueue.Enqueue(packet);
            }
        }

        /// <summary>
        /// Returns null when no bytes remain, when fewer than a header's worth remain, or when the
        /// length declared in the header runs past the data. An invalid complete packet also
        /// returns null after the offset has moved past it, which ends ProcessBulkInData and drops
        /// any bytes after it.
        /// </summary>
        private UsbLinkPacket GetNextLinkPacket(BytePacket bulkInData, ref int offset)
        {
            int dataRemaining;
            dataRemaining = bulkInData.Length - offset;
            if (dataRemaining == 0)
                return null;

            if (dataRemaining >= UsbLinkPacket.UsbLinkPacketHeaderSize)
            {
                // A GPS packet has a variable length indicated in the GPS packet length header field.
                // I need to make sure that I have enough data to get the entire GPS packet.
                int packetDataLength = bulkInData.GetInt32(offset + UsbLinkPacket.UsbLinkPacketDataLengthPosition);
                // The header's length field counts only the data, so the header size is added to
                // get the span to copy and skip.
                int totalPacketLength = UsbLinkPacket.UsbLinkPacketHeaderSize + packetDataLength;

                if (dataRemaining >= totalPacketLength)
                {
                    UsbLinkPacket packet = new UsbLinkPacket(totalPacketLength);
                    packet.AppendBytes(bulkInData.GetBytes(offset, totalPacketLength));
                    offset += totalPacketLength;

                    if (packet.IsValid)
                        return packet;
                }
            }

            return null;
        }

        /// <summary>
        /// Runs on the worker thread, so the response shows that the loop is still dispatching
        /// events.
        /// </summary>
        private void DoPing()
        {
            pingResponseEvent.Set();
        }

		#region Control Code Definitions
		/// <summary>
		/// Control code for the interrupt-in read made by GetInterruptInPacket.
		/// </summary>
		private static uint IOCTL_ASYNC_IN = NativeWin32Methods.CTL_CODE(
            NativeWin32Methods.FILE_DEVICE_UNKNOWN, 0x850, 
            NativeWin32Methods.METHOD_BUFFERED, 0);
		#endregion
	}
}
