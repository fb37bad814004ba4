/*
 * A growable byte buffer that packets are built in and parsed from. Writers append bytes,
 * integers, floats and ASCII text at the end, and the backing array grows as needed. Readers pull
 * the same values back by offset, and the GetNext variants advance a caller-held cursor so fields
 * can be read in sequence. Set methods overwrite bytes only inside the current length, so space
 * must first exist through appends or SetLengthAndClear. Multi-byte values go through BitConverter
 * and so use the host's byte order, and ToString renders the contents for logging.
 */
namespace Dorsara.Gps.Garmin.Usb
{
    internal class BytePacket
    {
        private const int _defaultCapacity = 16;

        /// <summary>
        /// Backing storage; only the first _size bytes are content and the rest is spare capacity.
        /// </summary>
        private byte[] _array;
        /// <summary>
        /// Logical length, kept between 0 and _array.Length.
        /// </summary>
        private int _size;

        public BytePacket()
            : this(_defaultCapacity) { }

        public BytePacket(int capacity)
        {
            if (capacity < 0)
                throw new System.ArgumentOutOfRangeException("capacity");
            _array = new byte[capacity];
        }

        /// <summary>
        /// The bytes are copied, so later changes to data do not reach the packet.
        /// </summary>
        public BytePacket(byte[] data)
            : this(data.Length)
        {
            System.Array.Copy(data, 0, _array, 0, data.Length);
            _size = data.Length;
        }

        /// <summary>
        /// Reads count bytes one at a time from unmanaged memory at values into a new packet of
        /// exactly that capacity. The pointer must cover count readable bytes.
        /// </summary>
        public BytePacket(System.IntPtr values, int count)
            : this(count)
        {
            int iValues = 0;
            while (count-- > 0)
                _array[_size++] = System.Runtime.InteropServices.Marshal.ReadByte(values, iValues++);
        }

        public int Capacity
        {
            get { return _array.Length; }
            // Resizing keeps the current content. Shrinking below the length throws, and a request
            // for 0 (possible only when empty) yields a fresh 16-byte array rather than an empty
            // one.
            set
            {
                if (value != _array.Length)
                {
                    if (value < _size)
                        throw new System.ArgumentOutOfRangeException("value");
                    else if (value > 0)
                    {
                        byte[] newArray = new byte[value];
                        if (_size > 0)
                            System.Array.Copy(_array, 0, newArray, 0, _size);
                        _array = newArray;
                    }
                    else
                        _array = new byte[_defaultCapacity];
                }
            }
        }

        public int Length
        {
            get { return _size; }
        }

        public void Clear()
        {
            SetLengthAndClear(0);
        }

        /// <summary>
        /// Sets the length and zeroes bytes 0 to length-1, giving a blank packet of fixed size
        /// whose fields can then be filled with the Set methods.
        /// </summary>
        public void SetLengthAndClear(int length)
        {
            EnsureCapacity(length);
            _size = length;
            if (_size > 0)
                System.Array.Clear(_array, 0, _size);
        }

        /// <summary>
        /// Doubles the capacity, or starts at 16 from an empty array, and jumps straight to min
        /// when doubling is not enough. A capacity of 16 that needs 40 becomes 40, and one that
        /// needs 20 becomes 32.
        /// </summary>
        private void EnsureCapacity(int min)
        {
            if (_array.Length < min)
            {
                int newCapacity;
                if (_array.Length != 0)
                    newCapacity = _array.Length * 2;
                else
                    newCapacity = _defaultCapacity;

                if (newCapacity < min)
                    newCapacity = min;

                Capacity = newCapacity;
            }
        }

        /// <summary>
        /// Indexing is bounded by the logical length, not the capacity, so spare bytes cannot be
        /// read or written through it.
        /// </summary>
        public byte this[int index]
        {
            get
            {
                if (index < 0 || index >= _size)
                    throw new System.ArgumentOutOfRangeException("index");
                else
                    return _array[index];
            }
            set
            {
                if (index < 0 || index >= _size)
                    throw new System.ArgumentOutOfRangeException("index");
                else
                    _array[index] = value;
            }
        }

        public byte GetByte(int index)
        {
            return this[index];
        }

        /// <summary>
        /// Returns the byte at index and moves the cursor one past it; the other GetNext methods
        /// follow the same pattern with their own field width.
        /// </summary>
        public byte GetNextByte(ref int index)
        {
            byte value = this[index];
            index++;
            return value;
        }

        public void SetByte(int index, byte value)
        {
            this[index] = value;
        }

        public void AppendByte(byte value)
        {
            EnsureCapacity(_size + 1);
            _array[_size] = value;
            _size++;
        }

        /// <summary>
        /// Each byte goes through AppendByte, so the capacity may double several times for a long
        /// run.
        /// </summary>
        public void AppendRepeatedByte(byte value, int repeats)
        {
            for (; repeats > 0; repeats--)
                AppendByte(value);
        }

        /// <summary>
        /// index may equal the length when count is 0, which returns an empty array.
        /// </summary>
        public byte[] GetBytes(int index, int count)
        {
            if (index < 0 || index > _size)
                throw new System.ArgumentOutOfRangeException("index");
            else if (count < 0 || index + count > _size)
                throw new System.ArgumentOutOfRangeException("count");
            else
            {
                byte[] result = new byte[count];
                System.Array.Copy(_array, index, result, 0, count);
                return result;
            }
        }

        public byte[] GetNextBytes(ref int index, int count)
        {
            byte[] value = GetBytes(index, count);
            index += count;
            return value;
        }

        public void SetBytes(int index, byte[] values)
        {
            SetBytes(index, values, 0, values.Length);
        }

        /// <summary>
        /// Writes only inside the existing length; the source range is checked only by Array.Copy
        /// itself.
        /// </summary>
        public void SetBytes(int index, byte[] values, int valuesIndex, int count)
        {
            if (index < 0 || index > _size)
                throw new System.ArgumentOutOfRangeException("index");
            else if (count < 0 || index + count > _size)
                throw new System.ArgumentOutOfRangeException("count");
            else
                System.Array.Copy(values, valuesIndex, _array, index, count);
        }

        public void SetBytes(int index, BytePacket packet)
        {
            // Copies only the source packet's content, not its spare capacity.
            SetBytes(index, packet._array, 0, packet.Length);
        }

        public void AppendBytes(byte[] values)
        {
            AppendBytes(values, 0, values.Length);
        }

        public void AppendBytes(byte[] values, int valuesIndex, int count)
        {
            EnsureCapacity(_size + count);
            System.Array.Copy(values, valuesIndex, _array, _size, count);
            _size += count;
        }

        /// <summary>
        /// Reads from unmanaged memory starting at byte offset valuesIndex. Capacity is reserved
        /// once before the loop.
        /// </summary>
        public void AppendBytes(System.IntPtr values, int valuesIndex, int count)
        {
            EnsureCapacity(_size + count);
            while (count-- > 0)
                _array[_size++] = System.Runtime.InteropServices.Marshal.ReadByte(values, valuesIndex++);
        }

        public void AppendBytes(BytePacket packet)
        {
            AppendBytes(packet._array, 0, packet.Length);
        }

        /// <summary>
        /// Reads two bytes at index in host byte order through BitConverter.
        /// </summary>
        public short GetInt16(int index)
        {
            return System.BitConverter.ToInt16(_array, index);
        }

        public short GetNextInt16(ref int index)
        {
            short value = GetInt16(index);
            index += 2;
            return value;
        }

        /// <summary>
        /// Overwrites two existing bytes, so the packet must already extend to index + 2.
        /// </summary>
        public void SetInt16(int index, short value)
        {
            SetBytes(index, System.BitConverter.GetBytes(value));
        }

        /// <summary>
        /// Appends the two bytes in the same order that GetInt16 reads them, so a value
        /// round-trips.
        /// </summary>
        public void AppendInt16(short value)
        {
            AppendBytes(System.BitConverter.GetBytes(value));
        }

        public ushort GetUInt16(int index)
        {
            return System.BitConverter.ToUInt16(_array, index);
        }

        public ushort GetNextUInt16(ref int index)
        {
            ushort value = GetUInt16(index);
            index += 2;
            return value;
        }

        public void SetUInt16(int index, ushort value)
        {
            SetBytes(index, System.BitConverter.GetBytes(value));
        }

        public void AppendUInt16(ushort value)
        {
            AppendBytes(System.BitConverter.GetBytes(value));
        }

        public int GetInt32(int index)
        {
            return System.BitConverter.ToInt32(_array, index);
        }

        public int GetNextInt32(ref int index)
        {
            int value = GetInt32(index);
            index += 4;
            return value;
        }

        public void SetInt32(int index, int value)
        {
            SetBytes(index, System.BitConverter.GetBytes(value));
        }

        public void AppendInt32(int value)
        {
            AppendBytes(System.BitConverter.GetBytes(value));
        }

        public uint GetUInt32(int index)
        {
            return System.BitConverter.ToUInt32(_array, index);
        }

        public uint GetNextUInt32(ref int index)
        {
            uint value = GetUInt32(index);
            index += 4;
            return value;
        }

        public void SetUInt32(int index, uint value)
        {
            SetBytes(index, System.BitConverter.GetBytes(value));
        }

        public void AppendUInt32(uint value)
        {
            AppendBytes(System.BitConverter.GetBytes(value));
        }

        public float GetSingle(int index)
        {
            return System.BitConverter.ToSingle(_array, index);
        }

        public float GetNextSingle(ref int index)
        {
            float value = GetSingle(index);
            index += 4;
            return value;
        }

        public void SetSingle(int index, float value)
        {
            SetBytes(index, System.BitConverter.GetBytes(value));
        }

        public void AppendSingle(float value)
        {
            AppendBytes(System.BitConverter.GetBytes(value));
        }


        /// <summary>
        /// Decodes one byte with Encoding.ASCII, which gives '?' for bytes above 0x7F.
        /// </summary>
        public char GetASCII(int index)
        {
            return System.Text.Encoding.ASCII.GetChars(_array, index, 1)[0];
        }

        public char GetNextASCII(ref int index)
        {
            char value = GetASCII(index);
            index += 1;
            return value;
        }

        public void SetASCII(int index, char value)
        {
            SetBytes(index, System.Text.Encoding.ASCII.GetBytes(new char[] { value }));
        }

        public void AppendASCII(char value)
        {
            AppendBytes(System.Text.Encoding.ASCII.GetBytes(new char[] { value }));
        }

        /// <summary>
        /// Reads a space-padded field of exactly length bytes and drops the trailing spaces,
        /// undoing the padding added by MakeFixedLength.
        /// </summary>
        public string GetASCIIFixedLength(int index, int length)
        {
            return System.Text.Encoding.ASCII.GetString(_array, index, length).TrimEnd(' ');
        }

        public string GetNextASCIIFixedLength(ref int index, int length)
        {
            string value = GetASCIIFixedLength(index, length);
            index += length;
            return value;
        }

        public void SetASCIIFixedLength(int index, string value, int length)
        {
            SetBytes(index, System.Text.Encoding.ASCII.GetBytes(MakeFixedLength(value, length)));
        }

        public void AppendASCIIFixedLength(string value, int length)
        {
            AppendBytes(System.Text.Encoding.ASCII.GetBytes(MakeFixedLength(value, length)));
        }

        /// <summary>
        /// Pads with spaces or truncates so the field is always exactly length characters. With
        /// length 4, "AB" becomes "AB  " and "ABCDEF" becomes "ABCD".
        /// </summary>
        private static string MakeFixedLength(string value, int length)
        {
            if (value.Length < length)
                return value.PadRight(length);
            else
                return value.Substring(0, length);
        }


        /// <summary>
        /// The string runs from index up to the first zero byte, or to the end of the packet if
        /// there is none. The terminator itself is not included.
        /// </summary>
        public string GetASCIINullTerminated(int index)
        {
            // find the terminating NUL character
            int indexEnd = 0;
            while (index + indexEnd < _size && _array[index + indexEnd] != 0x00)
                indexEnd++;

            return System.Text.Encoding.ASCII.GetString(_array, index, indexEnd);
        }

        public string GetNextASCIINullTerminated(ref int index)
        {
            string value = GetASCIINullTerminated(index);

            // Skips the string plus its terminator; value.Length equals the byte count because
            // ASCII uses one byte per character. For example, "AB" at index 5 moves the cursor to
            // 8. With no terminator the step would pass the end, so the cursor is clamped to the
            // length.
            index += value.Length + 1;
            if (index > _size)
                index = _size;

            return value;
        }

        /// <summary>
        /// Needs room for the terminator, so index plus the byte count must be less than the
        /// current length.
        /// </summary>
        public void SetASCIINullTerminated(int index, string value)
        {
            byte[] data = System.Text.Encoding.ASCII.GetBytes(value);
            SetBytes(index, data);
            SetByte(index + data.Length, 0x00);
        }

        public void AppendASCIINullTerminated(string value)
        {
            AppendBytes(System.Text.Encoding.ASCII.GetBytes(value));
            AppendByte(0x00);
        }

        /// <summary>
        /// Returns a copy trimmed to the length, so callers cannot alter the packet through it.
        /// </summary>
        public byte[] ToArray()
        {
            byte[] result = new byte[_size];
            System.Array.Copy(_array, 0, result, 0, _size);
            return result;
        }

        /// <summary>
        /// Formats the bytes as hex pairs followed by their printable characters; bytes 41 01 give
        /// "41-01 (A.)". Bytes outside 0x20 to 0x7F show as a dot.
        /// </summary>
        public override string ToString()
        {
            if (_size > 0)
            {
                System.Text.StringBuilder result = new System.Text.StringBuilder(System.BitConverter.ToString(_array, 0, _size));
                result.Append(" (");

                for (int index = 0; index < _size; index++)
                {
                    if (_array[index] >= 0x20 && _array[index] <= 0x7f)
                        result.Append(System.Convert.ToChar(_array[index]));
                    else
                        result.Append('.');
                }

                result.Append(")");

                return result.ToString();
            }
            else
                return "(empty)";
        }
    }
}
