#region Using Directives
using System;
using System.Drawing;
using System.Windows.Forms ;
using System.Diagnostics;
#endregion

namespace Dorsara.Gps.Garmin
{
	/// <summary>
	/// This class is the workhorse of the library.  It plans the communication flow,
	/// validates data flow and parses the data into a form the other classes can understand.
	/// </summary>
	internal class Link : IDisposable
	{
		#region Error Resource Strings
		/// <summary>
		/// Log Seperator line
		/// </summary>
		private const string LOG_LINE = "------------------------------------------------------------------";

		/// <summary>
		/// Port Invalid or Port not Initialized. (Error No=1000)
		/// </summary>
		private const string ERR_MSG_1000 = "Port not Initialised";

		/// <summary>
		/// Bad Checksum byte detected during disassembly. (Error no = 2001)
		/// </summary>
		private const string ERR_MSG_2001 = "Bad Checksum byte detected during disassembly";

		/// <summary>
		/// Bad Size byte detected during disassembly. (Error no = 2002)
		/// </summary>
		private const string ERR_MSG_2002 = "Bad Size byte detected during disassembly";

		/// <summary>
		/// Bad DLE byte detected during disassembly. (Error no = 2003)
		/// </summary>
		private const string ERR_MSG_2003 = "Bad DLE byte detected during disassembly";

		/// <summary>
		/// Packet lenght received exceeds maximum length permissible. (Error no = 2004)
		/// </summary>
		private const string ERR_MSG_2004 = "Packet length received exceeds maximum length permissible";

		/// <summary>
		/// No Acockowledgement received from the GPS device (Error No = 2005)
		/// </summary>
		private const string ERR_MSG_2005 = "No Acknowledgement received from the GPS device";

		/// <summary>
		/// Receive time out (Error No =2006)
		/// </summary>
		private const string ERR_MSG_2006 = "Receive Timeout";

		/// <summary>
		/// content argument check with 0 
		/// </summary>
		private const string ERR_MSG_2007 = "The argument must be greater than zero";

		/// <summary>
		/// String Lenght must be greater than zero
		/// </summary>
		private const string ERR_MSG_2008 = "The argument length must be greater than zero";
		#endregion

		#region GPS Byte Constants
		/// <summary>
		/// Data Link Escape.
		/// </summary>
		private const int DLE = 16;

		/// <summary>
		/// End of Text.
		/// </summary>
		private const int ETX = 3;

		/// <summary>
		/// Acknowledgement.
		/// </summary>
		private const byte ACK = 6;

		/// <summary>
		/// Not Acknowledge.
		/// </summary>
		private const byte NAK = 21;
		#endregion

		#region Private Constants
		/// <summary>
		/// Marks a table slot whose PID the link protocol does not support.
		/// </summary>
		private const int NOSUPPORT = -1;

		/// <summary>
		/// aknowlegment time out
		/// </summary>
		private const Double ACK_TIMEOUT = 2.0;

		/// <summary>
		/// Receive reatempt time, when no responce reach till port time out
		/// </summary>
		private const int RDATA_TIMEOUT = 1;
		#endregion

		#region Module-Level Variables
		/// <summary>
		/// bool var to detect either the port initilised or not.
		/// </summary>
		private bool mbPortInitialised;

		/// <summary>
		/// Link protocol currently in use.
		/// </summary>
		private LinkProtocol miProtocol;
		#endregion

		#region Process Values
		/// <summary>
		/// array conatning pid values
		/// </summary>
		private short[] mPidData = new short[27];
		#endregion

		#region Port Specific Variables
		/// <summary>
		/// serail port communication port references object
		/// </summary>
		private SerialLink m_CommPort;

		/// <summary>
		/// port timeout val
		/// </summary>
		private int miPortTimeout = 10;

		/// <summary>
		/// bool value to detect the class dispose status
		/// determines whether the Dispose method is called by the user or by the framework.
		/// </summary>
		private bool mblnDisposed;
		#endregion

		#region Constructor
		/// <summary>
		/// creater for assign linkprotocol and  assign port number to the serial comunication object
		/// </summary>
		/// <returns>
		/// nothing
		/// </returns>
		internal Link()
		{
			//Set Default to Land Garmin Type 1
			SetPidValues(LinkProtocol.L001);
			m_CommPort = new SerialLink();
			m_CommPort.Port = 1;
		}
		#endregion

		#region Dispose Functions
		/// <summary>
		/// Perform the Class specific Dispose Functions to be executed by the Framework.
		/// </summary>
		public virtual void Dispose()
		{
			//Call the Dispose Method with bool variable set to true to perform the Actual 
			//Dispose Process.
			Dispose(true);

			//Call the Finalize Method by using the GC Object.
			GC.SuppressFinalize(this);
		}//End of sub Dispose.

		/// <summary>
		/// Perform the Destructor Functions to be executed by the Framework.
		/// </summary>
		/// <param name="disposing">
		/// Determine if the Dispose Methods have been called throug the Dispose Methods.
		/// </param>
		protected virtual void Dispose(bool disposing)
		{
			//Check if the Dispose has already been executed and Garbage Collected.
			if(!mblnDisposed)
			{
				//Check if the variable disposiong is True, indicating that the Dispose 
				//function has been called.
				if(disposing)
				{
					//Clean up unmanged resources if there is any.
					m_CommPort.Dispose();
					m_CommPort = null;
				}//End of If Disposing.
			}//End of If not Disposed.
			mblnDisposed=true;
		}//End of sub Dispose.
		#endregion

		#region Private Methods
		/// <summary>
		/// function extract data related with pid from receive packet
		/// </summary>
		/// <param name="Packet"></param>
		/// <returns></returns>
		private byte[] DisassemblePacket(byte[] Packet)
		{
			// Packet layout assumed: DLE, PID, size, data, checksum, DLE, ETX; escaped DLE pairs
			// collapse to one byte below.
			int i = 0;
			bool bDLEFound = false;
			// Starts with the PID slot, so a packet with no data bytes still gets one.
			byte[] mbReceive = new byte[1];

			byte[] tempPacket = null;

			int checksum = 0;
			int packetSize = 0;

			int Current = 0;
			int end = 0;

			try
			{
				if(Packet != null)
				{
					//Get the Size of the Received Packet Array Size and save the size in a variable.
					end = Packet.GetUpperBound(0);

					//Transfer the Received Packet into a Temp variable.
					//This will require the Packet to be at least 6 bytes.
					for(i=0;i<=end;++i)
					{
						//If Bit is not DLE (16) then save it.
						if(!bDLEFound)
						{
							//Save received bytes to the tempPacket Variable
							tempPacket = ReDimPreserve(tempPacket,Current + 1);
							tempPacket[Current] = Packet[i];

							//A DLE inside the body starts an escaped DLE pair.
							if((i>1) && (i< (end - 1)) && (Packet[i] == DLE))
							{
								bDLEFound=true;
							}//End of if search for DEL.
							Current++;
						}
						else if(Packet[i] != DLE)
						{
							bDLEFound = false;
							// A DLE inside the body must be followed by a second DLE; any other
							// byte means the stream is out of step and the packet is rejected.
							throw new DleException(ERR_MSG_2003);
						}
						else
						{
							// Second byte of a DLE pair is dropped, so tempPacket holds one DLE
							// for each escaped pair.
							bDLEFound = false;
						}//End of If DLE not found.
					}//end of for loop

					//Remove the DLE, ID, Size, and ETX bytes as they are 
					//not needed any more.
					for(i=0;i<=tempPacket.GetUpperBound(0) - 6;++i)
					{
						// Array grows by one element per pass, so mbReceive length ends as data
						// count + 1.
						mbReceive = ReDimPreserve(mbReceive,i + 2);
						mbReceive[i + 1] = tempPacket[i + 3];
					}
					mbReceive[0] = tempPacket[1];

					//Verify checksum.
					//The checksum is the 0-255 value where the sum of all the bytes
					//in the packet including the checksum equals 0.
					for(i=1;i<=tempPacket.GetUpperBound(0) - 3;++i)
					{
						checksum = checksum + tempPacket[i];
					}
					checksum = (256 - checksum) & 255;
					// Read from the raw packet, so a checksum byte that was itself escaped as DLE
					// DLE sits one place earlier than this index.
					if(Packet[Packet.GetUpperBound(0) - 2] != checksum)
					{
						throw new ChecksumException(ERR_MSG_2001 
							+ " (" 
							+ Packet[Packet.GetUpperBound(0) - 2].ToString(System.Globalization.CultureInfo.InvariantCulture)
							+ " received, " 
							+ checksum.ToString(System.Globalization.CultureInfo.InvariantCulture) 
							+ " calculated)"
							);
					}//End of if checksum = invalid.

					//Verify size.
					packetSize = mbReceive.GetUpperBound(0);

					// Size byte compared against the unescaped data count; e.g. PID plus 4 data
					// bytes gives upper bound 4.
					if(Packet[2] != packetSize)
					{
						throw new PacketSizeException(ERR_MSG_2002
							+ " ("
							+ Packet[2].ToString(System.Globalization.CultureInfo.InvariantCulture)
							+ " expected, " 
							+ packetSize.ToString(System.Globalization.CultureInfo.InvariantCulture) 
							+ " received)"
							);
					}//End of if Size = Invalid.
					return mbReceive;
				}
				else
				{
					return null;
				}//End of If Packet not null.
			}//End of try.
			catch(Exception ex)
			{
				// Rethrowing with throw ex resets the stack trace to this method.
				throw ex;
			}//End of catch.
		}//End of function DisassemblePacket.

		/// <summary>
		/// funciton verify the received packet is valid
		/// </summary>
		/// <param name="Packet"></param>
		/// <param name="ExpectedPid"></param>
		/// <returns></returns>
		private bool IsACK(byte[] Packet,byte ExpectedPid)
		{
			try
			{
				if(Packet != null)
				{
					// An ACK packet carries the acknowledged PID as its first data byte, so only
					// an ACK for the PID just sent counts.
					if((Packet[0] == ACK) && (Packet[1] == ExpectedPid))
					{
						return true;
					}
				}
			}
			catch(Exception ex)
			{
				throw ex;
			}
			return false;
		}//End of function IsAck.

		/// <summary>
		/// function verify the received packet is valied or not
		/// </summary>
		/// <param name="Packet"></param>
		/// <param name="ExpectedPid"></param>
		/// <returns></returns>
		private bool IsNAK(byte[] Packet,byte ExpectedPid)
		{
			// Always false, so the ACK wait loop never exits early on a NAK and only times out.
			return false;
		}//End of function IsNAK.

		/// <summary>
		/// look up for pid id
		/// </summary>
		/// <param name="bPid"></param>
		/// <returns></returns>
		private ProcessId LookupPid(byte bPid)
		{
			int i = 0;
			ProcessId CurrentPid = ProcessId.Null;

			try
			{
				// Index in mPidData is the ProcessId value; the first match wins, so a PID number
				// repeated in the table maps to the lowest index.
				for (i = 0;i<=mPidData.GetUpperBound(0);++i)
				{
					if (mPidData[i] == bPid)
					{
						CurrentPid = (ProcessId) i;
						break;
					}
					else
					{
						// Unmatched or NOSUPPORT-only entries leave the result as ProcessId.Null.
						CurrentPid = ProcessId.Null;
					}//End of If Pid Matched.
				}//End of For Each Loop.
			}//End of Try.
			catch(Exception ex )
			{
				throw ex;
			}

			return CurrentPid;
		}//End of Function LookupPid.
		#endregion
		
		#region Communication Functions
		/// <summary>
		/// Clear the Buffer.
		/// </summary>
		internal void ClearBuffer()
		{
			m_CommPort.ClearBuffer();
		}//End of Sub ClearBuffer.

		/// <summary>
		/// Recieve data from GPS device.
		/// </summary>
		/// <returns>GpsPidData type</returns>
		internal GpsPidData ReceiveData()
		{
			byte[] bData;
			double sngTimer = 0;
			bool bTimeOut = false;
			short i = 0;
			GpsPidData PData;

			PData.Pid = ProcessId.Null;
			PData.ByteData = null; 

			try
			{
				// Seconds since 0001-01-01 (see Timer).
				sngTimer = Timer();
				while (!bTimeOut)
				{
					// Keeps the UI message loop running while polling, so event handlers can run
					// reentrantly during a receive.
					Application.DoEvents();
					bData = m_CommPort.ReceivePacket();

					if ((bData != null) && (bData.Length > 0))
					{
						Dorsara.Diagnostics.TraceLog.WriteMessage("Receive Packet  : " + ByteToHex(bData),TraceLevel.Verbose,true) ;

						// A malformed packet throws here and ends the receive instead of being
						// skipped.
						bData = DisassemblePacket(bData);
						if (bData.Length > 0)
						{
							Dorsara.Diagnostics.TraceLog.WriteMessage("Receive Data    : " + ByteToHex(bData) + " (" + ByteToAsc(bData) + ")",TraceLevel.Verbose,true); 

							//Find PID. Ignore Ack and Nack PIDs.
							if ((bData[0] != ACK) && (bData[0] != NAK))
							{
								PData.Pid = LookupPid(bData[0]);
								for (i = 1;i<=bData.GetUpperBound(0);++i)
								{
									// Reallocated to final size each pass; with only a PID and no
									// data the loop never runs and ByteData stays null.
									PData.ByteData = ReDimPreserve(PData.ByteData,bData.GetUpperBound(0));
									PData.ByteData[i - 1] = bData[i];
								}//End of for each byte.

								//Send an Acknowledgement.
								SendAck(bData[0]);
								return PData;
							}//End of If ACK or NAK not found.
						}//End of If Packet Length greater than 0.
					}//End of If PacketData Received.

					//Check for time out condition. 
					if(Timer() > sngTimer + miPortTimeout)
					{
						bTimeOut = true;
					}//End of if Timer() > sngTimer + miPortTimeout.
				}//End of While.

				//Declare a LinkTimeOut Exception Error.
				if(bTimeOut)
				{
					// Thrown after miPortTimeout seconds (default 10) with no non-ACK packet.
					throw new LinkTimeOutException(ERR_MSG_2006);
				}//End of if bTimeOut = true.
			}//End of Try.
			catch(Exception ex)
			{
				throw ex;
			}//End of Catch.
			PData.Pid = ProcessId.Null;
			PData.ByteData = null;
			return PData;
		}//End of function Receive Data.

		/// <summary>
		/// function sendAck
		/// </summary>
		/// <param name="Pid"></param>
		/// <returns></returns>
		private void SendAck(byte Pid)
		{
			GpsPidData PData;
			short tempPid = 0;

			try
			{
				tempPid = (short) Pid;
				PData.Pid = ProcessId.AckByte;
				// Two bytes, low then high, so the ACK data is the PID followed by 0.
				PData.ByteData = ShortToByte(tempPid);
				TransmitData(PData,false);
			}//End of Try.
			catch(Exception ex)
			{
				throw ex;
			}//End of Catch.
		}//End of SubProcedure SendAck

		/// <summary>
		/// sets the pid values for the link 
		/// </summary>
		/// <param name="Protocol"></param>
		private void SetPidValues(LinkProtocol Protocol)
		{
			try
			{
				//Set commom variables first.
				mPidData[0] = ACK;
				mPidData[1] = NAK;
				mPidData[2] = 253;
				mPidData[3] = 254;
				mPidData[4] = 255;
				for(int i=5;i<=mPidData.Length - 1;++i)
				{
					mPidData[i] = NOSUPPORT;
				}//End of for each item in mPidData array start position 5.

				switch (Protocol)	//Legacy (Garmin-like) Protocol.
				{
					case LinkProtocol.L001:
						mPidData[5] = 10;
						mPidData[6] = 12;
						mPidData[7] = 14;
						mPidData[8] = 17;
						mPidData[9] = 19;
						mPidData[10] = 27;
						mPidData[11] = 29;
						mPidData[12] = 30;	//Route Waypoint Data.
						mPidData[13] = 31;
						mPidData[14] = 34;
						mPidData[15] = 35;
						mPidData[16] = 51;	//PVT Data.
						mPidData[17] = 98;	//Route Link Data.
						mPidData[18] = 99;	//Track Header.
						mPidData[19] = 134; //Flight Book Record.
						mPidData[20] = 149; //Lap Data.
						mPidData[21] = 152; //Waypoint Category.
						mPidData[22] = 52;	//PVT Data on Protocol L001.
						mPidData[23] = 114;	//Receive All Waypoints L001.
						mPidData[24] = 48;	// Transmit Routes L001.
						mPidData[25] = 49;	//Receive Routes L001.
						mPidData[26] = 38;	//Receive PVT Data.
						break;
					case LinkProtocol.L002:  //Legacy (Garmin-like) Protocol.
						mPidData[5] = 11;
						mPidData[6] = 12;
						mPidData[7] = 20;
						mPidData[8] = 24;
						mPidData[9] = NOSUPPORT;
						mPidData[10] = 35;
						mPidData[11] = 37;
						mPidData[12] = 39;
						mPidData[13] = 4;
						// Index 14 is not set for L002, so it keeps NOSUPPORT from the reset
						// above.
						mPidData[15] = 43;
						mPidData[16] = NOSUPPORT;	//PVT Data.
						mPidData[17] = NOSUPPORT;	//Route Link Data.
						mPidData[18] = NOSUPPORT;	//Track Header.
						mPidData[19] = NOSUPPORT;	//Flight Book Record.
						mPidData[20] = NOSUPPORT;	//Lap Data.
						mPidData[21] = NOSUPPORT;	//Waypoint Category.
						mPidData[22] = NOSUPPORT;	//PVT Data on Protocol L001.
						mPidData[23] = NOSUPPORT;	//Receive All Waypoints L001.
						mPidData[24] = NOSUPPORT;	//Transmit Routes L001.
						mPidData[25] = NOSUPPORT;	//Receive Routes L001.
						mPidData[26] = 38;			//Receive PVT Data.
						break;
				}//End of Switch Protocol.
			}//End of Try.
			catch(Exception ex)
			{
				throw ex;
			}//End of Catch.
		}//End of Sub SetPidValues.

		/// <summary>
		/// Transmit the data to GPS device with default value for bAckRequired.
		/// </summary>
		/// <param name="PData"></param>
		/// <returns></returns>
		internal bool TransmitData(GpsPidData PData)
		{
			return TransmitData(PData,true);
		}//End of Transmit Data.
		
		/// <summary>
		/// transmits data to GPS device.
		/// </summary>
		/// <param name="PData"></param>
		/// <param name="bACKRequired"></param>
		/// <returns></returns>
		internal bool TransmitData(GpsPidData PData,bool bACKRequired)
		{
			bool blnFunction = false;
			byte[] bData = null;
			byte[] bTempData = null;
			byte[] bPacket = null;
			bool bTimeOut = false;
			double sngTimer = 0;
		
			try
			{
				if(mbPortInitialised == false)
				{
					throw new PortException(ERR_MSG_1000);
				}
				if((PData.ByteData != null) && (PData.ByteData.Length > 0))
				{
					// One extra slot at index 0 for the PID byte, so data shifts up by one.
					bData = ReDimPreserve(bData,PData.ByteData.GetUpperBound(0) + 2);
					// Runs from ByteData.Length down to 1, so every data byte is copied.
					for(int i =PData.ByteData.GetUpperBound(0) + 1; i> 0;--i)
					{
						bData[i]=PData.ByteData[i - 1];
					}//End of For Each.
				}
				else
				{
					bData = new byte[1];
				}//End of If I.
				
				//Insert PID.
				bData[0] = (byte) mPidData[(int) PData.Pid];

				Dorsara.Diagnostics.TraceLog.WriteMessage ("Transmit Data   : " + ByteToHex(bData) + " (" + ByteToAsc(bData) + ")",TraceLevel.Verbose,true); 

				bPacket = AssemblePacket(bData);

				Dorsara.Diagnostics.TraceLog.WriteMessage("Transmit Packet : " + ByteToHex(bPacket),TraceLevel.Verbose,true) ;

				//Send the data.
				m_CommPort.SendPacket(bPacket);

				//Wait for ACK if required.
				if(bACKRequired)
				{
					//Start the timer to set the timeout interval.
					sngTimer = Timer();

					do
					{
						bPacket = m_CommPort.ReceivePacket();
						// No packet yet yields null here, which DisassemblePacket returns as null
						// and IsACK reports as false, so polling continues.
						bTempData = DisassemblePacket(bPacket);

						//Check if we have received the expected ACK.
						if(IsACK(bTempData,bData[0]))
						{
							Dorsara.Diagnostics.TraceLog.WriteMessage("Receive Packet  : " + ByteToHex(bPacket),TraceLevel.Verbose,true) ;
							Dorsara.Diagnostics.TraceLog.WriteMessage("Receive Data    : " + ByteToHex(bTempData),TraceLevel.Verbose,true); 
							blnFunction=true;
							break;
						}
						//Check if there is a timeout, defined 2 seconds.
						else if(!IsNAK(bTempData,bData[0]) && (Timer() > sngTimer + ACK_TIMEOUT))
						{
							bTimeOut = true;
						}//End of if Timer() > sngTimer + ACK_TIMEOUT.

						if(bTimeOut)
						{
							throw new LinkTimeOutException(ERR_MSG_2005);
						}//End of If bTimeOut.
					}//End of Do Loop
					while(bTimeOut != true);
				}
			}//End of Try.
			catch(Exception ex)
			{
				throw ex;
			}
			// False is returned only when no ACK was requested; a missing ACK throws instead.
			return blnFunction;
		}//End of Function TransmitData.

		/// <summary>
		/// creates packet by calculating checksum and adding DLE and size of the packet in to packet
		/// </summary>
		/// <param name="Data"></param>
		/// <returns></returns>
		private byte[] AssemblePacket(byte[] Data)
		{
			byte[] mbBytes,bFinalPacket;
			int i = 0,j = 0,packetsize = 0,checksum = 0;
			int size = 0;

			try
			{
				//Get Data Packet Size.
				size = Data.GetUpperBound(0);

				//Create the new Packet including PID, Size and Checksum Bytes.
				mbBytes = new byte[size + 3];

				// Setup PID byte.
				mbBytes[0] = Data[0];

				//Check the Size not greater than maximum allowable length.
				if(size > 254)
				{
					throw new PacketSizeException(ERR_MSG_2004);
				}//End of If PacketLength > 254.

				//Setup the Size byte.
				mbBytes[1] = (byte) size;

				//Transfer the data in the Packet.
				for(i=1;i<=size;++i)
				{
					mbBytes[1 + i] = Data[i];
				}//End of For Each Bit.

				//Calculate the Packet Checksum.
				//End variable length.
				packetsize = mbBytes.GetUpperBound(0);
				
				//Checksum all bytes.
				for(i=0;i<packetsize;++i)
				{
					checksum = checksum + mbBytes[i];
				}//End of For Loop.

				//Insert checksum as last byte.
				mbBytes[packetsize] = (byte) ((256 - (checksum & 255)) & 255);

				//Insert DLE at Start.
				bFinalPacket = new byte[2];
				bFinalPacket[0] = DLE;
				bFinalPacket[1] = Data[0];
				//Move the Packet checksum data between the DLEs and cater for adding extra DLES.
				j = 1;
				// Every body byte equal to DLE is written twice so a receiver cannot mistake it
				// for framing; the PID at index 0 is copied without escaping.
				for(i=1;i<=mbBytes.GetUpperBound(0);++i)
				{
					bFinalPacket = ReDimPreserve(bFinalPacket,i + j + 1);
					bFinalPacket[i + j] = mbBytes[i];
					if(mbBytes[i] == DLE)
					{
						j++;
						bFinalPacket = ReDimPreserve(bFinalPacket,i + j + 1);
						bFinalPacket[i + j] = DLE;
					}//End of If Data = DLE.
				}//End of For Each Byte in MbBytes.

				//Insert DLE and ETX at the end of the Packet.
				packetsize = bFinalPacket.GetUpperBound(0);
				// Grows by two to append the closing DLE, ETX pair.
				bFinalPacket = ReDimPreserve(bFinalPacket,packetsize + 3);
				bFinalPacket[packetsize + 1] = DLE;
				bFinalPacket[packetsize + 2] = ETX;
			}//End of try.
			catch(Exception ex)
			{
				throw ex;
			}//End of Catch.
			return bFinalPacket;
		}//End of Function AssemblePacket.

		/// <summary>
		/// Returns a new array of the given length holding the old contents.
		/// </summary>
		/// <param name="bytArray"></param>
		/// <param name="intNewDimension"></param>
		/// <returns></returns>
		// To Replace that Lovely Function missing in Dotnet.
		private static byte[] ReDimPreserve(byte[] bytArray, int intNewDimension)
		{
			// Length must be at least 1; zero or negative throws ArgumentException.
			if(intNewDimension <=0|| intNewDimension == 0)
			{
				throw new ArgumentException(ERR_MSG_2007);
			}//End of If new.

			byte[] bytTemp = new byte[intNewDimension] ;
			if(bytArray != null)
			{
				// Copies the whole old array, so shrinking below its length throws.
				Array.Copy(bytArray,0,bytTemp,0,bytArray.Length);
			}//End of If Test.
			return bytTemp;
		}//End of Function ReDimPreserve.
		
		private static string[] ReDimPreserveS(string[] strArray,int intNewDimension)
		{
			if(intNewDimension <=0|| intNewDimension == 0)
			{
				throw new ArgumentException(ERR_MSG_2008);
			}//End of If new.

			String[] strTemp = new string[intNewDimension];
			if(strArray != null)
			{
				Array.Copy(strArray,0,strTemp,0,strArray.Length);
			}//End of If Test.
			return strTemp;
		}//End of Function ReDimPreserve.
		/// <summary>
		/// Convert a numeric Value to a Byte Value.
		/// </summary>
		/// <param name="iData">
		/// Numeric value to be converted to a Bytes().
		/// </param>
		/// <returns>
		/// Array of Bytes for the numeric value.
		/// </returns>
		// To Convert Item to byte.       
		private static byte[] ShortToByte(short iData)
		{
			return ShortToByte(iData,false);
		}//End of Function ShortToByte.


		/// <summary>
		/// Convert a short data type value to a byte array.
		/// </summary>
		/// <param name="shtData">Data to be Converted.</param>
		/// <param name="bSingleByte">Indicates if Data only contains a single Byte or multiple.</param>
		/// <returns>Byte array of converted Data.</returns>
		// To Convert Item to byte.       
		private static byte[] ShortToByte(short shtData, bool bSingleByte )
		{
			byte[] bytResult;
			try
			{
				if ( bSingleByte )
				{
					bytResult = new Byte[1];
					// C# % and / keep the sign, so a negative value gives wrapped bytes rather
					// than two's-complement bytes.
					bytResult[ 0 ] = ( Byte )( shtData % 256 );
				}
				else
				{
					bytResult = new Byte[ 2 ];
					bytResult[ 0 ] = ( Byte )( shtData  % 256 );
					bytResult[ 1 ] = ( Byte )( shtData  / 256 );
				}//End of If test to single byte.
			}//End of Try.
			catch( Exception x )
			{
				throw x;
			}//End of Catch.
			return bytResult;
		}//End of Function ShortToByte.

		/// <summary>
		/// Convert byte array to a Hex string representation.
		/// </summary>
		/// <param name="ByteData">Byte data to be converted.</param>
		/// <returns>Hex string of Data.</returns>
		private static string ByteToHex(byte[] ByteData)
		{
			string strData = "";
			string strTempData = "";

			try
			{
				if(ByteData != null)
				{
					for(int i=0;i<=ByteData.GetUpperBound(0);++i)
					{
						// Pads to two hex digits so every byte reads as a fixed-width pair, e.g. 6
						// becomes 06.
						strData = ByteData[i].ToString("X");
						if(strData.Length < 2)
						{
							strData = "0" + strData;
						}//End of if Length.
						strTempData = strTempData + " " + strData;
					}//End of For Each Bit.
					return strTempData.Trim();
				}//End of If Data <> null.
				else
				{
					return "";
				}//End of IF Data = null.
			}//End of Try.
			catch(Exception ex)
			{
				throw ex;
			}//End of Catch.
		}//End of Function ByteToHex.

		/// <summary>
		/// Convert a Byte array to an Ascii Representation.
		/// </summary>
		/// <param name="ByteData">Data to be converted.</param>
		/// <returns>Ascii String of Data.</returns>
		private static string ByteToAsc(byte[] ByteData)
		{
			char strTempData = '.';
			string strData = "";
			try
			{
				if(ByteData != null)
				{
					for(int i=0;i<=ByteData.GetUpperBound(0);++i)
					{
						// Control bytes and bytes above 127 print as '.', keeping the trace
						// single-line.
						if((ByteData[i] >= 32) && (ByteData[i] <= 127))
						{
							strTempData = Convert.ToChar(ByteData[i],System.Globalization.CultureInfo.InvariantCulture);
						}
						else
						{
							strTempData = '.';
						}//End of If Test.
						strData = strData + strTempData.ToString(System.Globalization.CultureInfo.InvariantCulture);
					}//End of For Each Bit.
				}//End of If Data = null
			}//End of Try.
			catch(Exception ex)
			{
				throw ex;
			}//End of Catch.
			// Trims spaces, so leading or trailing 0x20 data bytes do not show in the trace.
			return strData.Trim();
		}//End of Function ByteToAsc.

		/// <summary>
		/// Returns the seconds elapsed since 0001-01-01, so a wait that crosses midnight does not wrap.
		/// </summary>
		/// <returns></returns>
		private static Double Timer()
		{
			// Ticks divided by ticks per second.
			return ( DateTime.Now.Ticks/(double)TimeSpan.TicksPerSecond);
		}//End of Function Timer.
		#endregion

		#region Port Specific Functions
		/// <summary>
		/// Port timeout.  Default is 10 Seconds.
		/// </summary>
		internal int PortTimeout
		{
			get
			{
				return miPortTimeout;
			}//End of Get.
			set
			{
				miPortTimeout = value;
			}//End of Set.
		}//End of Property PortTimeout.

		/// <summary>
		/// Close the port. Returns false if cannot close.
		/// </summary>
		/// <returns></returns>
		internal bool PortClose()
		{
			bool blnFunction = false;

			try
			{
				//Check and Close the Port.
				if(m_CommPort.Online)
				{
					m_CommPort.Close();
				}
				blnFunction = true;
			}//End of Try.
			catch(Exception ex)
			{
				throw ex;
			}//End of Catch.
			return blnFunction;
		}//End of Function PortClose.

		/// <summary>
		/// Open the port, returns false if unable to open.
		/// </summary>
		/// <param name="PortNumber"> port No.</param>
		/// <param name="Speed"> Comunication Speed.</param>
		/// <returns></returns>
		internal bool PortOpen(int PortNumber, int Speed)
		{
			bool blnFunction = false;

			try
			{
				m_CommPort.Port = (short) PortNumber;
				m_CommPort.BaudRate = Speed;
				m_CommPort.Open();
				// TransmitData refuses to send until this is set; the flag is never cleared on
				// close.
				mbPortInitialised = true;
				blnFunction = true;
			}//End of Try.
			catch
			{
				throw;
			}//End of Catch.
			return blnFunction;
		}//End of Function PortOpen.
		#endregion

		#region Properties
		/// <summary>
		/// Protocol property
		/// </summary>
		internal LinkProtocol Protocol
		{
			set
			{
				try
				{
					miProtocol = value;
					// Rebuilds the whole PID table, so switching protocol discards the previous
					// mapping.
					SetPidValues(miProtocol);
				}//End of try.
				catch(Exception ex)
				{
					throw ex;
				}
			}//End of Set.
		}//End of Property Protocol.
		#endregion
	}//End of Class Link.
}//End of Namespace Folder.
