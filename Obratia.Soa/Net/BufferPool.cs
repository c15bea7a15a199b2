namespace Obratia.Soa.Net
{
	/// <summary>
	/// A fixed size pool of byte buffers.
	/// </summary>
	public class BufferPool
	{
		/// <summary>
		/// creates a buffer pool with the given size and per buffer size.
		/// </summary>
		/// <param name="size">the fixed count of the number of buffers</param>
		/// <param name="minSizeForBuffering">the minimum size of a buffer request in order to use the pool</param>
		public BufferPool(int size, int minSizeForBuffering)
		{
			// A size of zero makes the modulo in GetBuffer throw for any pooled request.
			this.size = size;
			buffers = new byte[this.size][];
			this.minSizeForBuffering = minSizeForBuffering;
		}

		/// <summary>
		/// Returns a buffer from the pool.  This does not guarentee it's yours.  Since there is a 
		/// fixed number of buffers, the buffers wrap around as more are requested.  If you don't
		/// finish using your buffer before it wraps around you are likely to see weird results, 
		/// especially in that your buffer may be changing as you try to use it.
		/// </summary>
		/// <param name="length">the size of the buffer desired.</param>
		/// <returns>A previously alloc'd buffer if greater than or equal to minSizeForBuffering, else a new alloc</returns>
		public byte[] GetBuffer(int length)
		{
			// Requests below the threshold always get a fresh array and do not advance the index.
			if (length < minSizeForBuffering)
				return new byte[length];

			// Buffers are handed out round robin, so after size further requests the same slot is
			// reused; with size 4, requests 0 and 4 share slot 0.
			int i = index;
			index = (index + 1) % size;
			// A slot is reallocated whenever the requested length differs from its current buffer,
			// so mixed lengths defeat the reuse.
			if (buffers[i] == null || buffers[i].Length != length)
				buffers[i] = new byte[length];

			return buffers[i];
		}

		/// <summary>
		/// Duh....the buffers!
		/// </summary>
		private byte[][] buffers;
		/// <summary>
		/// the index within the buffers that is to be used next.
		/// </summary>
		private int index;
		/// <summary>
		/// The number of buffers in this pool.
		/// </summary>
		private int size;
		/// <summary>
		/// the minimum size of a buffer to allow the pool to be used.
		/// </summary>
		private int minSizeForBuffering;
	}
}
