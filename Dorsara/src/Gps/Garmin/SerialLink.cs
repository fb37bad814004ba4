#region Using Directives
using System.Globalization;
using System;
using System.IO.Ports;
using System.Threading;
using Microsoft.VisualBasic;
#endregion

namespace Dorsara.Gps.Garmin
{
	/// <summary>
	/// This class is internal to the library.  It provides direct communication with 
	/// the serial port.
	/// </summary>
	internal class SerialLink : IDisposable
	{
		#region Private Constants
		/// <summary>
		/// buffer size
		/// </summary>
		private const short BUFFER_SIZE = 2048;

		/// <summary>
		/// mini buffer
		/// </summary>
		private const int RX_QUEUE = 1024;

		/// <summary>
		/// acknowlege value
		/// </summary>
		private const byte ACK = 6;

		/// <summary>
		///  no acknowege value
		/// </summary>
		private const byte NAK = 21;
		#endregion

		#region GPS Byte Constants
		/// <summary>
		/// data link escape
		/// </summary>
		private const int DLE = 16;

		/// <summary>
		/// end of text
		/// </summary>
		private const int ETX = 3;
		#endregion

		#region Module Level Variables
		/// <summary>
		/// buffer in pointer value
		/// </summary>
		private int m_intBufferInPtr;

		/// <summary>
		/// buffer out pointer value
		/// </summary>
		private int m_intBufferOutPtr;

		/// <summary>
		/// object to define the readerwriter lock
		/// </summary>
		private System.Threading.ReaderWriterLock objReadWriteLock = new System.Threading.ReaderWriterLock();

		/// <summary>
		/// serial port object
		/// </summary>
		SerialPort m_commPort = new SerialPort();

		/// <summary>
		/// serial port baud rate
		/// </summary>
		private int m_baudRate = 9600;

		/// <summary>
		/// ring buffer of received bytes
		/// </summary>
		private byte[] Buffer = new byte[BUFFER_SIZE];
		#endregion

		#region Constructor
		/// <summary>
		/// event handler defining
		/// </summary>
		internal SerialLink() 
		{
			// Incoming bytes go into the ring buffer on the serial port's event thread, and at the
			// start of each ReceivePacket, since Mono raises no DataReceived.
			m_commPort.DataReceived += new SerialDataReceivedEventHandler(this.m_commPort_DataReceived);	
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// function open the port
		/// </summary>
		internal void Open()
		{
			m_commPort.BaudRate = m_baudRate;
			// Port is a number, so e.g. 3 opens COM3; data bits and handshake keep SerialPort
			// defaults.
			m_commPort.PortName = "COM" + m_port.ToString(CultureInfo.InvariantCulture);
			m_commPort.Parity = Parity.None;
			m_commPort.StopBits = StopBits.One;
			m_commPort.Open();
		}

		/// <summary>
		/// function close the port
		/// </summary>
		internal void Close()
		{
			m_commPort.Close();
		}

		/// <summary>
		/// function return weather port open or no
		/// </summary>
		public bool Online
		{
			get
			{
				if (m_commPort == null)
				{
					return false;
				}
				// Null check covers a port that has been released.
				return m_commPort.IsOpen;
			}
		}
		#endregion
		
		#region Port

		/// <summary>
		/// variable - port val - private
		/// </summary>
		private int m_port;

		/// <summary>
		/// port used
		/// </summary>
		internal int Port
		{
			get
			{
				return m_port;
			}
			set
			{
				m_port = value;
			}
		}
		#endregion

		#region Baud Rate

		/// <summary>
		/// propert function  get and set buad rate
		/// </summary>
		internal int BaudRate
		{
			get
			{
				return m_baudRate;
			}
			set
			{
				m_baudRate = value;
			}

		}	
		#endregion

		#region Buffer
		/// <summary>
		/// function add byte entry data to buffer and return the number of unread bytes
		/// </summary>
		/// <param name="NewData"></param>
		/// <returns></returns>
		private int AddDataToBuffer(byte NewData)
		{
			byte[] tempByte = new byte[1];
			tempByte[0] = NewData;
			return AddDataToBuffer(tempByte);
		}//End of AddDataToBuffer.
		#endregion

		#region Dispose
		/// <summary>
		/// function dispose
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}//End of Sub Dispose.

		/// <summary>
		/// private function dispose
		/// </summary>
		/// <param name="disposing"></param>
		private void Dispose(bool disposing)
		{
			// Check to see if Dispose has already been called.
			if(!this.disposed) 
			{
				// If disposing equals true, dispose all managed 
				// and unmanaged resources.
				if(disposing)
				{
					// Dispose managed resources.
					if (m_commPort != null)
					{
						if (m_commPort.IsOpen)
						{
							// disposed is set only when the port was open, so disposing a closed
							// port can run again later.
							m_commPort.Close();
							// Note disposing has been done.
							disposed = true;
						}
					}//End of If anObject.IsOpen
				}//End of If Dispose.
			}//End of Not Disposed.
		}//End of Sub Dispose.
		#endregion
		
		#region Private Members
		/// <summary>
		/// True once Dispose has closed the port.
		/// </summary>
		private bool disposed;

		/// <summary>
		/// function to convert string data to byte array 
		/// </summary>
		/// <param name="Data"></param>
		/// <param name="NullTerminate"></param>
		/// <returns></returns>
		private byte[] StringToByte(string Data,bool NullTerminate)
		{
			int i = 0;
			int intLen = 0;
			byte[] bytData = null;

			try
			{
				intLen = Data.Length;

				//Normally, Garmin requires null terminated strings. 
				//However, there is at least one case where a string (waypoint 
				//comment field) is not supposed to be null terminated.
				if(intLen > 0)
				{
					if(NullTerminate)
					{
						bytData = new byte[intLen + 1];
						for(i=0;i<bytData.Length - 1;++i)
						{
							// Mid and Asc take one character, 1-based; Asc uses the current ANSI
							// code page, so the cast keeps only the low byte.
							bytData[i] = (byte) Strings.Asc(Strings.Mid(Data,i + 1,1));
						}//End of for loop									
						bytData[intLen] = 0;//null terminate the string
					}//End of If Test.
					else
					{
						bytData = new byte[intLen];
						for(i=0;i<bytData.Length;++i)
						{
							bytData[i] = (byte) Strings.Asc(Strings.Mid(Data,i+1,1));
						}//End Of For Loop.
					}//End of If Test.
				}//End of if Intlen > 0.
			}//End of Try.
			catch(Exception ex)
			{
				throw ex;
			}//End of Catch.
			// An empty string returns null, not a lone terminator.
			return bytData;
		}//End of Function StringToByte.

		/// <summary>
		/// function add byte data to buffer and return the number of unread bytes
		/// </summary>
		/// <param name="NewData"></param>
		/// <returns></returns>
		private int AddDataToBuffer(byte[] NewData)
		{
			int intFunction = 0;

			try
			{
				//place a writer lock the buffer
				objReadWriteLock.AcquireWriterLock(Timeout.Infinite);

                for (int k = 0; k <= NewData.GetUpperBound(0); k++)
                {
                    // Writes without checking the read pointer, so more than BUFFER_SIZE unread
                    // bytes overwrite unread data.
                    Buffer[m_intBufferInPtr] = NewData[k];
                    if (m_intBufferInPtr == (BUFFER_SIZE - 1))
                    {
                        m_intBufferInPtr = 0;
                    }
                    else
                    {
                        m_intBufferInPtr++;
                    }
                }//End of For Loop.
				// Returns the unread count; e.g. in 10, out 2040 gives 2048-2040+10 = 18.
				if(m_intBufferInPtr >= m_intBufferOutPtr)
				{
					intFunction = m_intBufferInPtr - m_intBufferOutPtr;
				}//End of If Buffer Rollover.
				else
				{
					intFunction = BUFFER_SIZE - m_intBufferOutPtr + m_intBufferInPtr;
				}//End of If Overflow.
			}//End of Try.
			catch(Exception ex)
			{
				throw ex;
			}//End of Catch.
			finally
			{
				//releaze writer lock
				objReadWriteLock.ReleaseWriterLock();
			}
			return intFunction;
		}//End of AddDataToBUffer.

		/// <summary>
		/// function clear buffer
		/// </summary>
		internal void ClearBuffer()
		{
			try
			{
				//place a write lock on the buffer.
				objReadWriteLock.AcquireWriterLock(Timeout.Infinite);
				// Empties the buffer by marking everything written as read; no bytes are zeroed.
				m_intBufferInPtr = m_intBufferOutPtr;
				objReadWriteLock.ReleaseWriterLock();
			}//End of Try.
			catch(Exception ex)
			{
				throw ex;
			}//End of Catch.
		}//End of sub ClearBuffer.
		#endregion

		/// <summary>
		/// private function which handle the incoming data
		/// </summary>
		/// <param name="source"></param>
		/// <param name="eargs"></param>
		// Synchronized: the event thread and ReceivePacket take turns, so bytes keep their order.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		internal void m_commPort_DataReceived(object source,SerialDataReceivedEventArgs eargs)
		{
			// BytesToRead can be 0 when the event fires late, giving an empty array that is
			// skipped.
			int noofBytes = m_commPort.BytesToRead;
			byte[] data = new byte[noofBytes];

			// Read can return fewer bytes than asked for; only those go into the buffer.
			Array.Resize(ref data, m_commPort.Read(data,0,noofBytes));

			if (data.Length >0)
			{
				AddDataToBuffer(data);
			}
		}

		/// <summary>
		/// function send data to serial port
		/// </summary>
		internal void SendPacket(byte[] bytData)
		{
			try
			{
				m_commPort.Write(bytData,0,bytData.Length);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// function receive data from serial port
		/// </summary>
		/// <returns></returns>
		internal byte[] ReceivePacket() 
		{
			byte[] bytFunction = null;
			int k = 0;
			int intEndBytePos = 0;

			int intLen = 0;
			bool m_bDLESet = false;
			bool m_bPotentialData = false;
			bool m_bGoodPacket = false;
			bool m_bDoubleDLE = false;
			int mTempOutPointer = 0;

			int packetLength = 0;

			try
			{
				// Mono never raises DataReceived, so what the port holds is taken here as well
				// (only when it holds something: Mono's Read of 0 bytes waits for data).
				if (m_commPort.BytesToRead > 0) m_commPort_DataReceived(m_commPort, null);
				//place a reader lock on the buffer
				objReadWriteLock.AcquireReaderLock(Timeout.Infinite);
				// Scans a copy of the read pointer; the shared pointer moves only when a full
				// packet is found.
				mTempOutPointer = m_intBufferOutPtr;
				// Stops at the first DLE…ETX with data between, or when the scan catches up with
				// the write pointer.
				while(!((m_bPotentialData && m_bGoodPacket) || mTempOutPointer == m_intBufferInPtr))
				{
					System.Windows.Forms.Application.DoEvents();
					// A DLE not already paired starts a two-byte check on the next byte.
					if((Buffer[mTempOutPointer] == DLE) && !m_bDLESet)
					{
						m_bDLESet = true;
					}//End of if Buffer DLE.
					else if(m_bDLESet)
					{
						if(Buffer[mTempOutPointer] == ETX)
						{
							m_bGoodPacket = true;
						}//End of If Buffer = ETX.
						// DLE followed by a normal byte marks a packet start; k is set to the DLE
						// before it.
						if(Buffer[mTempOutPointer] != ETX && Buffer[mTempOutPointer] != DLE)
						{
							m_bPotentialData = true;
						}//End of If not ETX or DLE.
						// DLE DLE is an escaped data byte; the flag stops it from moving the start
						// index k.
						if(Buffer[mTempOutPointer] == DLE)
						{
							m_bDoubleDLE = true;
						}//End of if buffer = DLE.
						if(m_bPotentialData)
						{
							if(m_bGoodPacket)
							{
								intEndBytePos = mTempOutPointer;
							}//End of If Good Pakcet.
							else if(!m_bDoubleDLE)
							{
								k = mTempOutPointer - 1;
								if(k == -1)
								{
									k = BUFFER_SIZE - 1;
								}//End of If K = -1.
							}//End of if not doubleDLE.
						}//End of if potential data.
						else
						{
							// DLE ETX with no start seen resets the state, so a stray packet tail
							// is skipped.
							m_bGoodPacket = false;
							m_bDoubleDLE = false;
						}//End of if not Potential data.
						m_bDLESet = false;
					}//End of if m_bDLESet.
					
					//advance the pointer, wrapping at the end of the buffer
					if(mTempOutPointer == (BUFFER_SIZE - 1))
					{
						mTempOutPointer = 0;
					}//End of if Buffer=2047.
					else
					{
						++mTempOutPointer;
					}//End of if not 2047.
				}//End of Do Loop.
                

				//If we've got a Potential packet and an End Byte, then we have good data.
				if(m_bPotentialData && m_bGoodPacket)
				{
					//Then we're looking at a complete packet.  Pull the packet out
					//and shift the bytes to eliminate DLE Byte pairs.
					m_intBufferOutPtr = mTempOutPointer;
					// Length spans the wrap; e.g. k 2040, end 5 gives 2048-2040+5+1 = 14 bytes.
					if(intEndBytePos > k)
					{
						intLen = intEndBytePos - k + 1;
					}//End of if EndBytePos > k.
					else
					{
						intLen = BUFFER_SIZE - k + intEndBytePos + 1;
					}//End of If EBP K.
					bytFunction = new byte[intLen];

					//Search the Buffer and pull out just the packet we need.
					mTempOutPointer = k;
					// Copies the raw bytes with escapes and framing kept; Link.DisassemblePacket
					// removes them.
					for(int i=0;i<intLen;++i)
					{
						bytFunction[i] = Buffer[mTempOutPointer];

						//Advance the pointer, wrapping at the end of the buffer
						if(mTempOutPointer == (BUFFER_SIZE - 1))
						{
							mTempOutPointer = 0;
						}//End of if Buffer=2047.
						else
						{
							++mTempOutPointer;
						}//End of if not 2047.
					}//End of For Loop.
				}//End of If we've got a Potential packet and an End Byte.
			}//End of Try.
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				//relase reader lock on the buffer.
				if(objReadWriteLock.IsReaderLockHeld)
				{
					objReadWriteLock.ReleaseReaderLock();
				}
				// ReceivePacket only takes a reader lock; this branch only runs if a writer lock
				// is somehow held on this thread.
				if(objReadWriteLock.IsWriterLockHeld)
				{
					objReadWriteLock.ReleaseWriterLock();
				}
			}//End of Catch.
			return bytFunction;
		}//End of Function ReceivePacket.
	}//End of Class SerialLink.
}//End of Namespace End.
