/*
 * A growable circular buffer of bytes. Enqueue writes at the tail and Dequeue reads from the head,
 * and both indices wrap modulo the array length. _size tells a full buffer from an empty one,
 * since head equals tail in both cases. When the buffer is full, Enqueue reallocates through
 * SetCapacity, which unrolls the contents to start at index zero. Synchronized wraps an existing
 * queue in a subclass that forwards each call under a lock.
 */
using System;
using System.Collections;
using System.Globalization;

namespace Dorsara.Gps.Garmin
{
  internal class ByteQueue
  {
    private const int _minimumGrow = 4;
    private byte[] _array;
    private int _growFactor;
    private int _head;
    private int _tail;
    private int _size;

    /// <summary>
    /// Called only by SyncByteQueue, whose own array stays null because it delegates all state to
    /// the wrapped queue.
    /// </summary>
    private ByteQueue(bool trash)
    {
    }

    public ByteQueue(int capacity)
      : this(capacity, 2.0f)
    {
    }

    public ByteQueue(int capacity, float growFactor)
    {
      if (capacity < 0)
        throw new ArgumentOutOfRangeException("capacity", "Non-negative number required.");
      if (growFactor < 1.0 || growFactor > 10.0)
        throw new ArgumentOutOfRangeException("growFactor", string.Format(CultureInfo.CurrentCulture, "Queue grow factor must be between {0} and {1}.", 1, 10));
      this._array = new byte[capacity];
      // The grow factor is kept as an integer percentage, so 2.0 is stored as 200.
      this._growFactor = (int) (growFactor * 100f);
    }
    
    public virtual int Count
    {
      get { return this._size; }
    }

    private void SetCapacity(int capacity)
    {
      byte[] newArray = new byte[capacity];
      if (this._size > 0)
      {
        // When head is below tail the data is contiguous. Otherwise, including a full buffer where
        // head equals tail, it wraps and is copied in two pieces: from head to the end, then from
        // index zero to tail.
        if (this._head < this._tail)
        {
          Array.Copy(this._array, this._head, newArray, 0, this._size);
        }
        else
        {
          Array.Copy(this._array, this._head, newArray, 0, this._array.Length - this._head);
          Array.Copy(this._array, 0, newArray, this._array.Length - this._head, this._tail);
        }
      }
      this._array = newArray;
      this._head = 0;
      this._tail = this._size;
    }

    public virtual void Clear()
    {
      if (this._head < this._tail)
        Array.Clear(this._array, this._head, this._size);
      else
      {
        Array.Clear(this._array, this._head, this._array.Length - this._head);
        Array.Clear(this._array, 0, this._tail);
      }
      this._head = 0;
      this._tail = 0;
      this._size = 0;
    }

    public virtual void Enqueue(byte value)
    {
      if (this._size == this._array.Length)
      {
        // For length 10 and factor 200 this gives 20. The long cast keeps the multiply from
        // overflowing. The minimum growth of 4 covers small arrays, so length 0 becomes 4.
        int capacity = (int) ((long) this._array.Length * this._growFactor / 100L);
        if (capacity < this._array.Length + _minimumGrow)
          capacity = this._array.Length + _minimumGrow;
        this.SetCapacity(capacity);
      }
      this._array[this._tail] = value;
      this._tail = (this._tail + 1) % this._array.Length;
      ++this._size;
    }

    public virtual byte Dequeue()
    {
      if (this._size == 0)
        throw new InvalidOperationException("Queue empty.");
      byte result = this._array[this._head];
      // Zeroes the freed slot so that stale bytes do not linger in the array.
      this._array[this._head] = 0;
      this._head = (this._head + 1) % this._array.Length;
      --this._size;
      return result;
    }

    public virtual byte Peek()
    {
      if (this._size == 0)
        throw new InvalidOperationException("Queue empty.");
      return this._array[this._head];
    }

    public static ByteQueue Synchronized(ByteQueue queue)
    {
      if (queue == null)
      {
        throw new ArgumentNullException("queue");
      }
      return new ByteQueue.SyncByteQueue(queue);
    }

    private class SyncByteQueue : ByteQueue
    {
      private ByteQueue _queue;

      internal SyncByteQueue(ByteQueue queue)
        : base(false)
      {
        this._queue = queue;
      }

      public override int Count
      {
        get
        {
          // The lock is taken on the wrapper, so only callers going through this same wrapper are
          // serialized against each other.
          lock (this)
          {
            return this._queue.Count;
          }
        }
      }

      public override void Clear()
      {
        lock (this)
        {
          this._queue.Clear();
        }
      }

      public override void Enqueue(byte value)
      {
        lock (this)
        {
          this._queue.Enqueue(value);
        }
      }

      public override byte Dequeue()
      {
        lock (this)
        {
          return this._queue.Dequeue();
        }
      }

      public override byte Peek()
      {
        lock (this)
        {
          return this._queue.Peek();
        }
      }
    }
  }
}
