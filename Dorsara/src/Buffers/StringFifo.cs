using System;
using System.Collections.Specialized;

namespace Dorsara.Buffers
{
	/// <summary>
	/// Thread safe first in first out string buffer.
	/// </summary>
	internal class StringFifo
	{
		private StringCollection m_Buffer = new StringCollection();
		private int m_BufferStrings = 1000;

		internal StringFifo()
		{
		}

		internal void Clear()
		{
			lock (m_Buffer.SyncRoot)
			{
				m_Buffer.Clear();
			}
		}

		internal void Add(string StringData)
		{
			lock (m_Buffer.SyncRoot)
			{
				// Adding fails with an exception once the buffer reaches BufferStrings entries,
				// which defaults to 1000.
				if (m_Buffer.Count < m_BufferStrings)
				{
					m_Buffer.Add(StringData);
					return;
				}
				throw new BufferException(Strings.Buffers_BufferFull);
			}
		}

		internal string Remove()
		{
			string result = null;

			// Returns null when the buffer is empty, so null is also what comes back when a null
			// string was stored. The count is checked under the lock, so two readers never take
			// the same last string.
			lock (m_Buffer.SyncRoot)
			{
				if (Count > 0)
				{
					result = m_Buffer[0];
					m_Buffer.RemoveAt(0);
				}
			}
			return result;
		}

		internal string Remove(int Seconds)
		{
			string result = null;
			bool timedOut = false;
			double start = Timer();

			// Busy-waits while polling, so the calling thread stays on a CPU until data arrives or
			// the timeout passes.
			while (!timedOut)
			{
				lock (m_Buffer.SyncRoot)
				{
					if (Count > 0)
					{
						result = m_Buffer[0];
						m_Buffer.RemoveAt(0);
						break;
					}
				}

				if (Timer() > start + Seconds)
				{
					timedOut = true;
				}
			}
			return result;
		}

		internal int BufferStrings
		{
			get
			{
				return m_BufferStrings;
			}
			set
			{
				m_BufferStrings = value;
			}
		}

		internal int Count
		{
			get
			{
				return m_Buffer.Count;
			}
		}

		private static double Timer()
		{
			// Returns seconds since 0001-01-01, so a wait that crosses midnight does not wrap.
			return DateTime.Now.Ticks / 1e+07;
		}
	}
}
