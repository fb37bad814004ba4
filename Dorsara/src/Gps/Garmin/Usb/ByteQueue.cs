/*
 * A circular byte queue in which Enqueue writes at the tail and Dequeue reads at the head, both
 * wrapping modulo the array length. When the array is full it is reallocated and straightened.
 * Synchronized wraps an instance so that each call runs under a lock on the wrapper.
 */
using System;

namespace Dorsara.Gps.Garmin.Usb

{
    internal class ByteQueue
    {
        private const int _minimumGrow = 4;

        byte[] _array;
        /// <summary>
        /// The growth multiplier is stored as a percentage so growth uses integer arithmetic; 2.0
        /// is kept as 200.
        /// </summary>
        int _growFactor;
        /// <summary>
        /// _head is the next slot to read, _tail the next free slot and _size the count. When the
        /// queue is full, head and tail coincide.
        /// </summary>
        int _head;
        int _tail;
        int _size;



        /// <summary>
        /// Used only by the synchronizing wrapper, which allocates no storage of its own and
        /// forwards every call to the wrapped queue.
        /// </summary>
        private ByteQueue(bool trash) { }

        public ByteQueue(int capacity)
            : this(capacity, 2.0f) { }

        public ByteQueue(int capacity, float growFactor)
        {
            if (capacity < 0)
            {
                throw new ArgumentOutOfRangeException("capacity", "Non-negative number required.");
            }
            if (growFactor < 1.0 || growFactor > 10.0)
            {
                throw new ArgumentOutOfRangeException("growFactor", String.Format(System.Globalization.CultureInfo.CurrentCulture,
                                                                                  "Queue grow factor must be between {0} and {1}.", 1, 10));
            }
            _array = new byte[capacity];
            _growFactor = (int)(growFactor * 100);
        }

        public virtual int Count
        {
            get { return _size; }
        }

        /// <summary>
        /// Copies the content in order into the new array, unwrapping it if it runs past the end,
        /// so that afterwards head is 0 and tail equals the count. A full queue has head equal to
        /// tail and takes the two-copy branch.
        /// </summary>
        private void SetCapacity(int capacity)
        {
            byte[] newArray = new byte[capacity];
            if (_size > 0)
            {
                if (_head < _tail)
                {
                    Array.Copy(_array, _head, newArray, 0, _size);
                }
                else
                {
                    Array.Copy(_array, _head, newArray, 0, _array.Length - _head);
                    Array.Copy(_array, 0, newArray, _array.Length - _head, _tail);
                }
            }
            _array = newArray;
            _head = 0;
            _tail = _size;
        }

        /// <summary>
        /// Zeroes the occupied slots, in two pieces when the content wraps past the end of the
        /// array.
        /// </summary>
        public virtual void Clear()
        {
            if (_head < _tail)
                Array.Clear(_array, _head, _size);
            else
            {
                Array.Clear(_array, _head, _array.Length - _head);
                Array.Clear(_array, 0, _tail);
            }
            _head = 0;
            _tail = 0;
            _size = 0;
        }

        public virtual void Enqueue(byte value)
        {
            if (_size == _array.Length)
            {
                // Capacity 10 with factor 200 becomes 20, but at least 4 slots are always added,
                // so capacity 0 becomes 4 and capacity 2 becomes 6. The long cast keeps the
                // multiplication from overflowing.
                int newCapacity = (int)((long)_array.Length * _growFactor / 100);
                if (newCapacity < (_array.Length + _minimumGrow))
                {
                    newCapacity = _array.Length + _minimumGrow;
                }
                SetCapacity(newCapacity);
            }
            _array[_tail] = value;
            _tail = (_tail + 1) % _array.Length;
            _size++;
        }

        public virtual byte Dequeue()
        {
            if (_size == 0)
                throw new InvalidOperationException("Queue empty.");
            byte value = _array[_head];
            // The slot is zeroed as it is released.
            _array[_head] = 0;
            _head = (_head + 1) % _array.Length;
            _size--;
            return value;
        }

        public virtual byte Peek()
        {
            if (_size == 0)
                throw new InvalidOperationException("Queue empty.");
            return _array[_head];
        }

        public static ByteQueue Synchronized(ByteQueue queue)
        {
            if (queue == null)
                throw new ArgumentNullException("queue");
            return new SyncByteQueue(queue);
        }

        private class SyncByteQueue : ByteQueue
        {
            ByteQueue _queue;

            internal SyncByteQueue(ByteQueue queue)
                : base(false)
            {
                _queue = queue;
            }

            public override int Count
            {
                get { lock (this) { return _queue.Count; } }
            }

            public override void Clear()
            {
                lock (this)
                {
                    _queue.Clear();
                }
            }

            public override void Enqueue(byte value)
            {
                lock (this)
                {
                    _queue.Enqueue(value);
                }
            }

            public override byte Dequeue()
            {
                lock (this)
                {
                    return _queue.Dequeue();
                }
            }

            public override byte Peek()
            {
                lock (this)
                {
                    return _queue.Peek();
                }
            }
        }
    }
}
