using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using Dorsara.Gps.Garmin;

namespace Dorsara.Gps.Garmin
{
	/// <summary>
	/// UsbLink is the class responsible for performing all USB packet level link layer
	/// inteactions with a Garmin USB gps receiver.
	/// </summary>
    internal class UsbLink : LinkBase
    {
        #region Private Constants
        private const string ERR_9000_MSG = "GPS Device not detected on Universal Serial Bus.";
		private const string ERR_9009_MSG = "Timed out during a Read Operation.";
        #endregion

        #region Private Statement
        private const int NOSUPPORT = -1;
        private LinkProtocol miProtocol;
        #endregion

        #region Private Data Members
        private string portName;
        private IntPtr deviceHandle;
        private int usbPacketSize;
        private UsbLinkWorkerThread workerThread;
		private uint unitId;
        #endregion

		private int[] mPIDData = new int[19];


		/// <summary>
		/// Initializes a new instance of the UsbLink class.
		/// </summary>
		public UsbLink()
		{
			try
			{
				// Initialize USB interface to read packets 
				// from USB device using GARMIN USB link protocol
				SetPIDValues(LinkProtocol.L001);
			}
			finally
			{
			}
		}


		/// <summary>
		/// Gets the Unit Id.
		/// </summary>
		public override long UnitId
		{
			get
			{
				return this.unitId;
			}
		}


		/// <summary>
		/// Releases the resources used by the USBLink.
		/// </summary>
		/// <param name="disposing">true if Disposing; otherwise, false to indicat for Finalization</param>
		protected override void Dispose(bool disposing)
		{
			try
			{
				CloseUsbDevice();
				base.Dispose (disposing);
			}
			finally
			{
			}
		}


		/// <summary>
		/// Opens the port
		/// </summary>
		public void PortOpen()
		{
			string[] devices = GetConnectedDeviceNames();
			if (devices.Length == 0)
			{
				throw new USBTransportException(ERR_9000_MSG);
			}
			PortOpen(devices[0]);
		}


		/// <summary>
		/// Opens the port
		/// </summary>
		/// <param name="portName">The name of the port to be opened</param>
		public void PortOpen(string portName)
		{
			Open(portName);
			StartSession();

		}


		/// <summary>
		/// Closes the port
		/// </summary>
		public void PortClose()
		{
			EndSession();
		}


		/// <summary>
		/// Opens the port
		/// </summary>
		/// <param name="portName">Identifies the port to be opened</param>
		public override void Open(string portName)
		{
			try
			{
				this.portName = portName;
			}
			finally
			{
			}
		}


		/// <summary>
		/// Closes the port
		/// </summary>
		public override void Close()
		{
			try
			{
				this.portName = null;
			}
			finally
			{
			}
		}


		/// <summary>
		/// Starts a session with the Garmin USB GPS receiver unit attached to 
		/// the USB port specified. This function executes both the application 
		/// level operations as well as low level operation of the USB link and 
		/// physical media layers.
		/// </summary>
		public override void StartSession()
		{
			try
			{
				OpenUsbDevice(portName);
				workerThread = new UsbLinkWorkerThread(deviceHandle, usbPacketSize, linkPacketIds);
				workerThread.Start();

				ClearBuffer();
                workerThread.TransmitPacket(new UsbLinkPacket(UsbPacketType.ApplicationLayer, linkPacketIds.StartSession));
                UsbLinkPacket packet = workerThread.ReceivePacket();

                if (packet.PacketType != UsbPacketType.ApplicationLayer || packet.PacketId != linkPacketIds.SessionStarted)
					throw new UsbLinkException("Unable to start a session with the USB device.");

                 unitId = packet.GetDataUInt32(0);
			}
			catch (Exception e)
			{
				EndSession();
				throw new USBTransportException(ERR_9000_MSG, e);
			}
			finally
			{
			}
    	}
    	
    	
    	/// <summary>
		/// Ends a session with the Garmin USB GPS receiver unit attached to 
		/// the USB port specified. This function executes both the application 
		/// level operations as well as low level operation of the USB link and 
		/// physical media layers.
		/// </summary>
		public override void EndSession()
		{
			try
			{
				unitId = 0;

				CloseUsbDevice();

				if (workerThread != null)
				{
					workerThread.Stop();
					workerThread.Dispose();
					workerThread = null;
				}
			}
			finally
			{
			}
		}


		private static void ThrowNativeErrorException(int error, string apiName)
		{
			Win32Exception win32ErrorException = new Win32Exception(error);

			throw new ApplicationException(String.Format(CultureInfo.CurrentCulture,
			"An unexpected communication error occurred: {0}", win32ErrorException.Message), win32ErrorException);
		}


		private void OpenUsbDevice(string deviceName)
		{
			try
			{
				// Close device if it is currently open
				CloseUsbDevice();
				try
				{
					deviceHandle = NativeWin32Methods.CreateFile(
						deviceName,
						NativeWin32Methods.GENERIC_READ | NativeWin32Methods.GENERIC_WRITE,
						0,
						null,
						3,
						0,
						IntPtr.Zero);

					if (deviceHandle == NativeWin32Methods.INVALID_HANDLE_VALUE)
						ThrowNativeErrorException(Marshal.GetLastWin32Error(), "CreateFile");
					
					
					using (NativeBuffer buffer = new NativeBuffer(Marshal.SizeOf(typeof(uint))))
					{
						uint bytesReturned = 0;
						if (!NativeWin32Methods.DeviceIoControl(deviceHandle, IOCTL_USB_PACKET_SIZE, IntPtr.Zero, 0, buffer.Pointer, (uint)buffer.Size, out bytesReturned, null))
							ThrowNativeErrorException(Marshal.GetLastWin32Error(), "DeviceIoControl");
					
						if (bytesReturned == Marshal.SizeOf(typeof(uint)))
							usbPacketSize = Marshal.ReadInt32(buffer.Pointer);
						else if (bytesReturned == Marshal.SizeOf(typeof(UInt16)))
							usbPacketSize = Marshal.ReadInt16(buffer.Pointer);
						else
							throw new ApplicationException("Did not receive expected data size back when querying USB packet size.");
					}
				}
				catch
				{
					CloseUsbDevice();
					throw;
				}
			}
			finally
			{
			}
		}


		private void CloseUsbDevice()
		{
			try
			{
				// close device file handle if device is currently open 
				if (deviceHandle != IntPtr.Zero) 
				{
					NativeWin32Methods.CloseHandle(deviceHandle);
					deviceHandle = IntPtr.Zero;

					Thread.Sleep(50);
                }
			}
			finally
			{
			}
		}


		static uint IOCTL_USB_PACKET_SIZE = NativeWin32Methods.CTL_CODE(0x22, 0x851, 0, 0);

		#region Device Interface Requests and Functions

		static Guid GUID_DEVINTERFACE_GRMNUSB = new Guid("2C9C45C2-8E7D-4C08-A12D-816BBAE722C0");

		internal static string[] GetConnectedDeviceNames()
		{
			try
			{
				ArrayList names = new ArrayList();
				
				IntPtr hardwareDeviceInfo = NativeWin32Methods.SetupDiGetClassDevs(
					ref GUID_DEVINTERFACE_GRMNUSB, 
					null, 
					System.IntPtr.Zero, 
					NativeWin32Methods.DIGCF_PRESENT | NativeWin32Methods.DIGCF_DEVICEINTERFACE);

				if (hardwareDeviceInfo == NativeWin32Methods.INVALID_HANDLE_VALUE)
					ThrowNativeErrorException(Marshal.GetLastWin32Error(), "SetupDiGetClassDevs");



				try
				{
					NativeWin32Methods.SP_DEVICE_INTERFACE_DATA deviceInterfaceData = new NativeWin32Methods.SP_DEVICE_INTERFACE_DATA();

					int deviceIndex = 0;
					while (true)
					{
						deviceInterfaceData.cbSize = Marshal.SizeOf(deviceInterfaceData);

						if (!NativeWin32Methods.SetupDiEnumDeviceInterfaces(hardwareDeviceInfo, null, ref GUID_DEVINTERFACE_GRMNUSB, (uint)deviceIndex, deviceInterfaceData))
						{							
							int error = Marshal.GetLastWin32Error();

							// there are no more devices on this bus
							if (error == NativeWin32Methods.ERROR_NO_MORE_ITEMS)
								break;

							ThrowNativeErrorException(error, "SetupDiEnumDeviceInterfaces");
						}

						NativeWin32Methods.SP_DEVICE_INTERFACE_DETAIL_DATA deviceInterfaceDetailData = new NativeWin32Methods.SP_DEVICE_INTERFACE_DETAIL_DATA();
						if (IntPtr.Size == 8)
							deviceInterfaceDetailData.cbSize = 8;
						else
							deviceInterfaceDetailData.cbSize = 4 + Marshal.SystemDefaultCharSize;

						uint bytesReturned = 0;

						if (!NativeWin32Methods.SetupDiGetDeviceInterfaceDetail(
							hardwareDeviceInfo, 
							deviceInterfaceData, 
							deviceInterfaceDetailData, 
							(uint)Marshal.SizeOf(deviceInterfaceDetailData), 
							out bytesReturned, 
							null))
						{							
							ThrowNativeErrorException(Marshal.GetLastWin32Error(), "SetupDiGetDeviceInterfaceDetail");
						}

						names.Add(deviceInterfaceDetailData.DevicePath);

						deviceIndex++;
					}
				}
				finally
				{
					NativeWin32Methods.SetupDiDestroyDeviceInfoList(hardwareDeviceInfo);
				}

				return (string[])names.ToArray(typeof(string));
			}
			finally
			{
			}
		}

		#endregion


		/// <summary>
		/// Clears the communications buffers of a specified port
		/// </summary>
		public override void ClearBuffer()
		{
			try
			{
				workerThread.ClearReceivePacketQueue();
			}
			finally
			{
			}
		}


		/// <summary>
		/// Transmit Data via the Garmin Link layer protocol links
		/// </summary>
		/// <param name="pidData">An appropriately populated GpsPidData structure</param>
		public override bool TransmitData(GpsPidData pidData)
		{
			ApplicationPacket packet;

			byte bPid = (byte)this.mPIDData[(int)pidData.Pid];

			if (pidData.ByteData == null)
                packet = new ApplicationPacket(bPid);
			else
				packet = new ApplicationPacket(bPid, pidData.ByteData);

            TransmitData(packet, false);
            
			return true;
		}

        /// <summary>
        /// Transmits the packet
        /// </summary>
        /// <param name="packet">The packet to be transmitted</param>
        /// <param name="ackRequired">whether or not to require an ack for the packet</param>
		public override void TransmitData(ApplicationPacket packet, bool ackRequired)
		{
			try
			{
				workerThread.TransmitPacket(new UsbLinkPacket(packet));
			}
			finally
			{
			}
		}


		/// <summary>
		/// Receive Data via the Garmin Link layer protocol links
		/// </summary>
		public override GpsPidData ReceiveData()
		{
			try
			{
				const int maxFailedReceiveAttempts = 5;
				for (int ndx = 0; ndx < maxFailedReceiveAttempts; ndx++)
				{
                    UsbLinkPacket packet = workerThread.ReceivePacket();

					if (packet.PacketType == UsbPacketType.ApplicationLayer)
					{
						GpsPidData gpsPidData = new GpsPidData();

						if (packet.DataSize > 0)
						{
						    gpsPidData.Pid = LookupPID((byte)packet.PacketId);
                            gpsPidData.ByteData = packet.DataToArray();
						}
						else
						{
							gpsPidData.Pid = ProcessId.Null;
							gpsPidData.ByteData = null;
						}
						return gpsPidData;
					}
				}

                throw new UsbLinkTimeoutException(ERR_9009_MSG);
			}
			finally
			{
			}
		}

		/// <summary>
		///		used just to know the pid format with the mobile and then
		///		do check before transmitting values
		/// </summary>
		/// <param name="Protocol"></param>
		private void SetPIDValues(LinkProtocol Protocol)
		{
			//sets the PIDs according which format they are out
			//used with mobile systems only
			//sets according Linkformat L1 or L2
			try
			{
				//init the common PIDs of all Link formats
				mPIDData[0] = 6;
				mPIDData[1] = 21;
				mPIDData[2] = 253;
				mPIDData[3] = 254;
				mPIDData[4] = 255;

				//set the rest of the PID to none
				for (int index = 5; index <= 18; ++index)
				{
					mPIDData[index] = NOSUPPORT;
				}

				//set the PIDs for Link layer L1
				if (Protocol == LinkProtocol.L001)
				{
					mPIDData[5] = 10;
					mPIDData[6] = 12;
					mPIDData[7] = 14;
					mPIDData[8] = 17;
					mPIDData[9] = 19;
					mPIDData[10] = 27;
					mPIDData[11] = 29;
					mPIDData[12] = 30;
					mPIDData[13] = 31;
					mPIDData[14] = 34;
					mPIDData[15] = 35;
					mPIDData[16] = 51;
					mPIDData[17] = 98;
					mPIDData[18] = 99;
				}
					//set the PIDs for Link layer L2/3
				else if (Protocol == LinkProtocol.L002)
				{
					mPIDData[5] = 11;
					mPIDData[6] = 12;
					mPIDData[7] = 20;
					mPIDData[8] = 24;
					mPIDData[9] = NOSUPPORT;
					mPIDData[10] = 35;
					mPIDData[11] = 37;
					mPIDData[12] = 39;
					mPIDData[13] = 4;
					mPIDData[15] = 43;
					mPIDData[16] = NOSUPPORT;
					mPIDData[17] = NOSUPPORT;
					mPIDData[18] = NOSUPPORT;
				}
			}
			catch 
			{
				throw;
			}


		}

		/// <summary>
		///				Lookup Process ID of a packet
		/// </summary>
		/// <param name="bPID">Apllication level Process ID defined in the packet header</param>
		/// <returns>process id down to application layer</returns>
		private ProcessId LookupPID(byte bPID)
		{
			//compares recieved Protocol PID with the stored values 
			//returns the ProcessID for the PID from the facade so, 
			//they can be able to see what is returned.
			ProcessId functionReturnValue = ProcessId.AckByte;
			for (int index = 0; index < mPIDData.Length; ++index)
			{
				if (mPIDData[index] == bPID)
				{
					switch (index)
					{
						case 0:
							functionReturnValue = ProcessId.AckByte;
							break;
						case 1:
							functionReturnValue = ProcessId.NakByte;
							break;
						case 2:
							functionReturnValue = ProcessId.ProtocolArray;
							break;
						case 3:
							functionReturnValue = ProcessId.ProductRequest;
							break;
						case 4:
							functionReturnValue = ProcessId.ProductData;
							break;
						case 5:
							functionReturnValue = ProcessId.CommandData;
							break;
						case 6:
							functionReturnValue = ProcessId.TransferComplete;
							break;
						case 7:
							functionReturnValue = ProcessId.DateTimeData;
							break;
						case 8:
							functionReturnValue = ProcessId.PositionData;
							break;
						case 9:
							functionReturnValue = ProcessId.ProximityWaypointData;
							break;
						case 10:
							functionReturnValue = ProcessId.Records;
							break;
						case 11:
							functionReturnValue = ProcessId.RouteHeader;
							break;
						case 12:
							functionReturnValue = ProcessId.RouteWaypointData;
							break;
						case 13:
							functionReturnValue = ProcessId.AlmanacData;
							break;
						case 14:
							functionReturnValue = ProcessId.TrackData;
							break;
						case 15:
							functionReturnValue = ProcessId.WaypointData;
							break;
						case 16:
							functionReturnValue = ProcessId.PvtData;
							break;
						case 17:
							functionReturnValue = ProcessId.RouteLinkData;
							break;
						case 18:
							functionReturnValue = ProcessId.TrackHeader;
							break;
						case 19:
							functionReturnValue = ProcessId.FlightBookRecord;
							break;
						case 20:
							functionReturnValue = ProcessId.LapData;
							break;
						case 255:
							functionReturnValue = ProcessId.Null;
							break;
					}
					break;
				}
				functionReturnValue = ProcessId.Null;
			}
			return functionReturnValue;
		}


		/// <summary>
		/// GetSet Property Protocol - sets and gets 
		/// the Link protocol of the GPS device
		/// </summary>
		internal LinkProtocol Protocol
		{
			set
			{
				try
				{
					miProtocol = value;
					SetPIDValues(miProtocol);
				}
				catch 
				{
					throw;
				}
			}
		}

    }
}
