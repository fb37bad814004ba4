/*
 * Runs a dedicated worker thread that owns all I/O on an open USB device handle. Callers on other
 * threads ask for a transmit, a receive or a ping by setting manual-reset events, then wait with a
 * timeout on a matching completion event. Outgoing packets reach the worker through one
 * synchronized queue, and incoming ones come back through another, filled from interrupt-in reads
 * and from bulk-in data split into link packets. An exception on the worker ends its loop and is
 * stored, and the next caller call that checks for it rethrows it on the caller's thread. Start
 * must run before any transmit or receive, and Stop or Dispose ends the thread.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using IntPtr=System.IntPtr;

namespace Dorsara.Gps.Garmin.Usb
{
    internal class UsbLinkWorkerThread : IDisposable
    {
        /// <summary>
        /// Size of the interrupt-in buffer; a read that fills all 64 bytes is taken to mean more
        /// data follows, see GetInterruptInPacket.
        /// </summary>
        private const int ASYNC_DATA_SIZE = 64;
        /// <summary>
        /// Both the bulk-in read buffer size and the largest chunk handed to a single WriteFile
        /// call when transmitting.
        /// </summary>
        private const int MAX_BUFFER_SIZE = 4096;
        /// <summary>
        /// How long a caller waits for the worker to answer a ping before it restarts the thread.
        /// </summary>
        private const int pingTimeoutMilliseconds = 500;
        private const int transmitTimeoutMilliseconds = 5000;
        private const int receiveTimeoutMilliseconds = 5000;

        private const string ERR_9009_MSG = "Timed out during a Read Operation.";

        /// <summary>
        /// Control code passed to DeviceIoControl to fetch interrupt-in data from the device.
        /// </summary>
        private static uint IOCTL_ASYNC_IN = NativeWin32Methods.CTL_CODE(0x22, 0x850, 0, 0);

        private IntPtr deviceHandle;
        private int usbPacketSize;
        private LinkPacketIds linkPacketIds;
        
        /// <summary>
        /// The worker resets each start event itself once WaitAny picks it, and callers reset each
        /// completion event before signalling, so a stale signal is never read as a fresh one.
        /// </summary>
        private ManualResetEvent startTransmitEvent = new ManualResetEvent(false);
        private ManualResetEvent transmitCompleteEvent = new ManualResetEvent(false);
        private ManualResetEvent startReceiveEvent = new ManualResetEvent(false);
        private ManualResetEvent receiveCompleteEvent = new ManualResetEvent(false);
        private ManualResetEvent pingEvent = new ManualResetEvent(false);
        private ManualResetEvent pingResponseEvent = new ManualResetEvent(false);
        private ManualResetEvent exitThreadEvent = new ManualResetEvent(false);

        /// <summary>
        /// Both queues are used by the caller thread and by the worker, hence the synchronized
        /// wrappers.
        /// </summary>
        private Queue transmitPacketQueue = Queue.Synchronized(new Queue());
        private Queue receivePacketQueue = Queue.Synchronized(new Queue());

        private NativeBuffer interruptInBuffer = new NativeBuffer(ASYNC_DATA_SIZE);
        private NativeBuffer bulkInBuffer = new NativeBuffer(MAX_BUFFER_SIZE);

        private Thread thread;
        /// <summary>
        /// Written by the worker when its loop dies, then read and cleared on the caller thread
        /// through CheckForWorkerThreadUnhandledException.
        /// </summary>
        private Exception workerThreadUnhandledException;

        private bool disposed;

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

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs from both Dispose and the finalizer, and stops the worker before freeing the native
        /// buffers it reads into and, on Dispose, the wait handles; a second call does nothing.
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

        private void CheckForWorkerThreadUnhandledException()
        {
            if (workerThreadUnhandledException != null)
            {
                Exception ex = workerThreadUnhandledException;
                workerThreadUnhandledException = null;
                // Cleared before throwing so the same failure is reported once, not on every later
                // call.
                throw ex;
            }
        }

        public void Start()
        {
            // Request events are cleared so that a signal left over from a previous thread does
            // not make the new one act at once.
            startTransmitEvent.Reset();
            startReceiveEvent.Reset();
            pingEvent.Reset();
            exitThreadEvent.Reset();
            workerThreadUnhandledException = null;

            thread = new Thread(ThreadLoop);
            thread.Start();
        }

        public void Stop()
        {
            if (thread != null)
            {
                exitThreadEvent.Set();
                // Gives the worker one second to see the exit event; a thread stuck in a blocking
                // device call is aborted instead.
                if (!thread.Join(1000))
                {
                    thread.Abort();
                }
                thread = null;
            }
        }

        private void MakeSureThreadIsResponsive()
        {
            // If there has been an unhandled exception on the worker thread, throw it.
            CheckForWorkerThreadUnhandledException();

            // The worker sets pingResponseEvent only from its loop, so a reply within 500 ms shows
            // it is alive and free to take the next request.
            pingResponseEvent.Reset();
            pingEvent.Set();
            if (!pingResponseEvent.WaitOne(pingTimeoutMilliseconds, false))
            {
                // If there has been an unhandled exception on the worker thread, throw it.
                CheckForWorkerThreadUnhandledException();

                // The worker thread probably aborted due to some odd issue, so restart it and hope for the best.
                Stop();
                Start();
            }
        }

        public void TransmitPacket(UsbLinkPacket packet)
        {
            MakeSureThreadIsResponsive();

            // The packet is queued before the start event is set, so the worker always finds it
            // when it dequeues.
            transmitPacketQueue.Enqueue(packet);

            // Reset before signalling so the completion of an earlier transmit cannot satisfy this
            // wait.
            transmitCompleteEvent.Reset();
            startTransmitEvent.Set();
            if (!transmitCompleteEvent.WaitOne(transmitTimeoutMilliseconds, false))
            {
                // If there has been an unhandled exception on the worker thread, throw it.
                CheckForWorkerThreadUnhandledException();
                throw new UsbLinkException("Timed out transmitting a packet to the USB device.");
            }
        }

        public void ClearReceivePacketQueue()
        {
            receivePacketQueue.Clear();
        }

        public UsbLinkPacket ReceivePacket()
        {
            // Packets left over from an earlier read are returned without touching the device, for
            // example several link packets split from one bulk transfer.
            if (receivePacketQueue.Count == 0)
            {
                MakeSureThreadIsResponsive();

                receiveCompleteEvent.Reset();
                startReceiveEvent.Set();
                // DoReceive keeps reading until at least one packet is queued, so a silent device
                // ends here after five seconds with a timeout exception.
                if (!receiveCompleteEvent.WaitOne(receiveTimeoutMilliseconds, false))
                {
                    // If there has been an unhandled exception on the worker thread, throw it.
                    CheckForWorkerThreadUnhandledException();
                    throw new UsbLinkTimeoutException(ERR_9009_MSG);
                }
            }

            return (UsbLinkPacket)receivePacketQueue.Dequeue();
        }

        private static void ThrowNativeErrorException(int error, string apiName)
        {
            Win32Exception nativeException = new Win32Exception(error);
            // The Win32 error is kept as the inner exception, and its system message is placed in
            // the outer message.
            throw new ApplicationException(String.Format(
                CultureInfo.CurrentCulture,
                "An unexpected communication error occurred: {0}",
                nativeException.Message),
                nativeException);
        }

        private void ThreadLoop()
        {
            try
            {
                WaitHandle[] waitHandles = new WaitHandle[] {
                    startTransmitEvent,
                    startReceiveEvent,
                    pingEvent,
                    exitThreadEvent };

                bool loop = true;
                while (loop)
                {
                    // WaitAny returns the lowest index when several events are set, so a pending
                    // transmit is served before a receive, a ping or an exit request.
                    switch (WaitHandle.WaitAny(waitHandles))
                    {
                        case 0:
                            // Each event is reset before its work runs, so a Set that arrives
                            // during the work is still seen on the next pass.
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
                            loop = false;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure ends the loop and the thread, and the exception waits here for the
                // caller to rethrow it.
                workerThreadUnhandledException = ex;
            }
            finally
            {
            }
        }

        private void DoTransmit()
        {
            UsbLinkPacket packet = (UsbLinkPacket)transmitPacketQueue.Dequeue();

            int transmitOffset = 0;
            while (transmitOffset < packet.Length)
            {
                // Writes in chunks of at most 4096 bytes; a 10000-byte packet goes out as 4096,
                // 4096 and 1808.
                int transmitSize = Math.Min(packet.Length - transmitOffset, MAX_BUFFER_SIZE);
                uint transmitBytesTransferred;
                if (!NativeWin32Methods.WriteFile(
                    deviceHandle, packet.GetBytes(transmitOffset, transmitSize), (uint)transmitSize, out transmitBytesTransferred, null))
                {
                    ThrowNativeErrorException(Marshal.GetLastWin32Error(), "WriteFile");
                }
                transmitOffset += transmitSize;
            }

            // When the length is an exact multiple of the USB packet size, for example 128 bytes
            // with a packet size of 64, no short packet marks the end of the transfer, so a
            // zero-length write does.
            if ((packet.Length % usbPacketSize) == 0)
            {
                // Send Zero Length Packet
                uint transmitBytesTransferred;
                if (!NativeWin32Methods.WriteFile(
                    deviceHandle, null, 0, out transmitBytesTransferred, null))
                {
                    ThrowNativeErrorException(Marshal.GetLastWin32Error(), "WriteFile");
                }
            }

            transmitCompleteEvent.Set();
        }

        private void DoReceive()
        {
            do
            {
                UsbLinkPacket interruptInPacket = GetInterruptInPacket();
                // Packets that fail IsValid are dropped, and the loop reads again.
                if (interruptInPacket.IsValid)
                {
                    // A DataAvailable command means the real data is waiting on the bulk-in pipe,
                    // so that data is read and split, and the notice itself is not queued.
                    if (interruptInPacket.PacketType == PacketType.Command
                        && interruptInPacket.PacketId == linkPacketIds.DataAvailable)
                    {
                        // Data Available message - read bulk in data.
                         ProcessBulkInData(GetBulkInData());
                    }
                    else
                    {
                        receivePacketQueue.Enqueue(interruptInPacket);
                    }
                }
            }
            while (receivePacketQueue.Count == 0);

            receiveCompleteEvent.Set();
        }

        private UsbLinkPacket GetInterruptInPacket()
        {
            UsbLinkPacket packet = new UsbLinkPacket();
            uint bytesReturned;
            do
            {
                bytesReturned = 0;
                if (!NativeWin32Methods.DeviceIoControl(
                    deviceHandle, IOCTL_ASYNC_IN, IntPtr.Zero, 0, interruptInBuffer.Pointer, (uint)interruptInBuffer.Size, out bytesReturned, null))
                {
                    ThrowNativeErrorException(Marshal.GetLastWin32Error(), "DeviceIoControl");
                }

                // Each read is appended to the packet. A read that fills the whole 64-byte buffer
                // means the packet continues, so the loop reads again, while a shorter read, such
                // as 12 bytes, ends it.
                packet.AppendBytes(interruptInBuffer.Pointer, 0, (int)bytesReturned);

            } while ((bytesReturned == interruptInBuffer.Size));

            return packet;
        }

        private BytePacket GetBulkInData()
        {
            BytePacket packet = new BytePacket();
            uint bytesTransferred;
            do
            {
                bytesTransferred = 0;
                if (!NativeWin32Methods.ReadFile(
                    deviceHandle, bulkInBuffer.Pointer, (uint) bulkInBuffer.Size, out bytesTransferred, (NativeWin32Methods.OVERLAPPED)null))
                {
                    ThrowNativeErrorException(Marshal.GetLastWin32Error(), "ReadFile");
                }

                // Bulk data is gathered until a read returns zero bytes, which ends the transfer.
                packet.AppendBytes(bulkInBuffer.Pointer, 0, (int)bytesTransferred);

            } while (bytesTransferred > 0);

            return packet;
        }

        private void ProcessBulkInData(BytePacket bulkInData)
        {
            // Bulk packets received by PVT devices can contain multiple link packets, so we
            // need to split them up.
            int offset = 0;
            UsbLinkPacket packet;
            while ((packet = GetNextLinkPacket(bulkInData, ref offset)) != null)
            {
                receivePacketQueue.Enqueue(packet);
            }
        }

        private UsbLinkPacket GetNextLinkPacket(BytePacket bulkInData, ref int offset)
        {
            // Link packets have a 12-byte header whose Int32 at offset 8 gives the data size. With
            // 40 bytes left and a data size of 4, a 16-byte packet is taken and the offset moves
            // on by 16. If fewer than 12 bytes are left, or fewer than the declared size, the
            // method returns null and splitting ends.
            int bytesToProcess = bulkInData.Length - offset;
            if (bytesToProcess == 0)
                return null;

            if (bytesToProcess >= 12)
            {
                int dataSize = bulkInData.GetInt32(offset + 8);
                int packetSize = 12 + dataSize;

                if (bytesToProcess >= packetSize)
                {
                    UsbLinkPacket packet = new UsbLinkPacket(packetSize);
                    packet.AppendBytes(bulkInData.GetBytes(offset, packetSize));
                    offset += packetSize;

                    if (packet.IsValid)
                        return packet;
                }
            }

            return null;
        }
        
        private void DoPing()
        {
            // Only sets the reply; reaching this line shows the loop is running.
            pingResponseEvent.Set();
        }
    }
}
