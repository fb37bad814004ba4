/*
 * A fixed-size circular byte queue: Add writes at the in pointer, RemoveByte reads at the out
 * pointer, both wrap to zero at the array end, and Count comes from the gap between them. One lock
 * guards the pointers and the hex text of the last added array.
 */
using System;

namespace Dorsara.Buffers
{
	/// <summary>
	/// Thread safe rolling byte buffer.
	/// </summary>
	internal class ByteFifo
	{
		private const string ERR_MSG_NO_DATA = "An attempt was made to read the buffer when it was empty.";

		/// <summary>
		/// Next write index; reset to 0 on reaching m_size.
		/// </summary>
		private int m_bufferInPtr;
		/// <summary>
		/// Next read index; equal pointers mean empty.
		/// </summary>
		private int m_bufferOutPtr;
		private int m_size;
		private byte[] m_buffer;
		private string m_recentDataLastAdded = "";
		private object syncLock = new object();

		internal ByteFifo(int BufferSize)
		{
			m_size = BufferSize;
			m_buffer = new byte[m_size];
		}

		internal int Count
		{
			get
			{
				lock (syncLock)
				{
					int count;
					// Wrapped case: size 10, in 3, out 8 gives 10 - 8 + 3 = 5 bytes.
					if (m_bufferInPtr - m_bufferOutPtr < 0)
					{
						count = m_size - m_bufferOutPtr + m_bufferInPtr;
					}
					else
					{
						count = m_bufferInPtr - m_bufferOutPtr;
					}
					return count;
				}
			}
		}

		internal string DataLastAdded
		{
			get
			{
				lock (syncLock)
				{
					return m_recentDataLastAdded;
				}
			}
		}

		internal int BufferOutPointer
		{
			get
			{
				lock (syncLock)
				{
					return m_bufferOutPtr;
				}
			}
		}

		internal int BufferInPointer
		{
			get
			{
				lock (syncLock)
				{
					return m_bufferInPtr;
				}
			}
		}

		internal int Size
		{
			get
			{
				return m_size;
			}
		}

		internal void Add(byte[] Bytes)
		{
			lock (syncLock)
			{
				int length = Bytes.Length;

				m_recentDataLastAdded = ByteToHex(Bytes);

				// One copy when it fits: in 6 plus 4 bytes in size 10 fills 6..9, then in wraps
				// from 10 to 0.
				if (m_bufferInPtr + length <= Size)
				{
					Array.Copy(Bytes, 0, m_buffer, m_bufferInPtr, length);
					m_bufferInPtr += length;
					if (m_bufferInPtr == Size)
					{
						m_bufferInPtr = 0;
					}
					return;
				}

				Console.WriteLine("Add - Rolling Buffer");

				// Otherwise bytes go in one at a time: in 8 with 4 bytes writes 8, 9, 0, 1,
				// leaving in at 2.
				for (int index = 0; index < length; index++)
				{
					m_buffer[m_bufferInPtr] = Bytes[index];
					m_bufferInPtr++;
					if (m_bufferInPtr == Size)
					{
						m_bufferInPtr = 0;
					}
				}
			}
		}

		internal void Clear()
		{
			lock (syncLock)
			{
				m_bufferOutPtr = 0;
				m_bufferInPtr = 0;
			}
		}

		internal byte ReadByte()
		{
			lock (syncLock)
			{
				if (m_bufferInPtr - m_bufferOutPtr != 0)
				{
					// Peeks without advancing the out pointer.
					return m_buffer[m_bufferOutPtr];
				}
				throw new BufferException(ERR_MSG_NO_DATA);
			}
		}

		internal byte RemoveByte()
		{
			lock (syncLock)
			{
				if (m_bufferInPtr - m_bufferOutPtr != 0)
				{
					byte value = m_buffer[m_bufferOutPtr];
					m_bufferOutPtr++;
					if (m_bufferOutPtr == Size)
					{
						m_bufferOutPtr = 0;
					}
					return value;
				}
				throw new BufferException(ERR_MSG_NO_DATA);
			}
		}

		private string ByteToHex(byte[] ByteData)
		{
			string strByte = "";
			string strResult = "";

			if (ByteData != null)
			{
				for (int index = 0; index <= ByteData.GetUpperBound(0); index++)
				{
					strByte = ByteData[index].ToString("X");
					if (strByte.Length < 2)
					{
						strByte = "0" + strByte;
					}
					// Two uppercase hex digits per byte, joined by spaces: {0x0A, 0xFF} gives "0A
					// FF".
					strResult = strResult + " " + strByte;
				}
				return strResult.Trim();
			}
			return "";
		}
	}
}
