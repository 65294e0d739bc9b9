/*
 * A fixed-size circular queue that tracks read and write indexes plus how often each has wrapped,
 * so the fill level can be computed across wraps. When writes get more than one lap ahead of
 * reads, an overrun counter rises and BufferOverrunEvent subscribers are called. Being a struct, a
 * copy shares the array but keeps its own indexes and counters.
 */
using System;

namespace ukCQMx
{
	public delegate void BufferOverrunHandler();

	public struct RingBuffer<T>
	{
		public event BufferOverrunHandler BufferOverrunEvent
		{
			add
			{
				bufferOverrun += value;
			}

			remove
			{
				bufferOverrun -= value;
			}
		}

		public int BufferOverrun
		{
			get { return overrunCount;			}
		}

		public int BufferSize
		{
			get { return buffer.Length;			}
		}

		public int Count
		{
			get
			{
				// For example, with size 10, one more write wrap than read wraps, write index 2
				// and read index 8, the count is 1*10+2-8=4.
				return (writeWraps - readWraps) * buffer.Length + writeIndex - readIndex;
			}
		}

		public bool IsEmpty
		{
			get { return readWraps >= writeWraps && readIndex == writeIndex;			}
		}

		public bool HasItems
		{
			get { return readWraps < writeWraps || readIndex != writeIndex;			}
		}

		public RingBuffer(int size)
		{
			bufferOverrun = null;
			writeIndex = 0;
			buffer = new T[size];
			readIndex = 0;
			writeWraps = 0;
			readWraps = 0;
			overrunCount = 0;
		}

		/// <summary>
		/// The index advances before the store, so the first item lands in slot 1 and slot 0 is
		/// filled only after a wrap. Dequeue advances the same way, which keeps reads aligned with
		/// writes.
		/// </summary>
		public void Enqueue(T item)
		{
			System.Threading.Interlocked.Increment(ref writeIndex);
			if(writeIndex >= buffer.Length)
			{
				System.Threading.Interlocked.Exchange(ref writeIndex, 0);
				System.Threading.Interlocked.Increment(ref writeWraps);
				// An overrun is counted when write wraps exceed read wraps by more than one. The
				// handler runs synchronously inside Enqueue.
				if(writeWraps - readWraps > 1)
				{
					overrunCount++;
					if(bufferOverrun != null)
						bufferOverrun();
				}
			}

			buffer[writeIndex] = item;
		}

		/// <summary>
		/// Nothing here checks for emptiness. Reading while IsEmpty is true moves past the writer
		/// and returns whatever the slot holds.
		/// </summary>
		public T Dequeue()
		{
			System.Threading.Interlocked.Increment(ref readIndex);
			if(readIndex >= buffer.Length)
			{
				System.Threading.Interlocked.Exchange(ref readIndex, 0);
				System.Threading.Interlocked.Increment(ref readWraps);
			}

			T result = buffer[readIndex];

			return result;
		}

		private int						writeIndex, readIndex, writeWraps, readWraps, overrunCount;
		private T[]						buffer;
		private BufferOverrunHandler	bufferOverrun;
	}
}
