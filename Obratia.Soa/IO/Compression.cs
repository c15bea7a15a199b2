using System;
using System.Text;
using System.IO;
using System.IO.Compression;

namespace Obratia.Soa.IO
{
	#region SoaCompressionErrorException

	/// <summary>
	/// Exception thrown when compressing or decompressing a buffer fails.
	/// </summary>
	[Serializable]
	public class SoaCompressionErrorException : ApplicationException
	{
		public SoaCompressionErrorException()
		{
		}

		public SoaCompressionErrorException( string message ) : base( message )
		{ 
		}

		protected SoaCompressionErrorException( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context ) : base ( info, context )
		{
		}

		public SoaCompressionErrorException( string message, Exception inner ) : base ( message, inner )
		{
		}
	}

	#endregion

	public class Compression
	{
		/// <summary>
		/// Takes an array of bytes and compresses it and returns an array of compressed bytes.
		/// The array of input bytes remain unchanged.
		/// </summary>
		/// <param name="buffer">An array of uncompressed bytes.</param>
		/// <returns>An array of compressed bytes.</returns>
		/// <exception cref="SoaCompressionErrorException">will throw an exception if there is a problem compressing 
		/// the input buffer</exception>
		public static byte[] Compress( byte[] buffer )
		{
			try
			{
				MemoryStream compressed = new MemoryStream();
				GZipStream compressor = new GZipStream( compressed, CompressionMode.Compress, true );

				compressor.Write( buffer, 0, buffer.Length );
				// The compressor must be closed before reading the length, or the final gzip block
				// and trailer are missing; leaveOpen keeps the memory stream usable.
				compressor.Close();
				compressed.Position = 0;
				// Output layout is a 4-byte original length in host byte order followed by the
				// gzip data, e.g. 1000 input bytes compressing to 60 give a 64-byte array.
				Byte[] cbytes = new Byte[ compressed.Length + 4 ];
				System.Buffer.BlockCopy( BitConverter.GetBytes( buffer.Length ), 0, cbytes, 0, 4 );
				compressed.Read( cbytes, 4, cbytes.Length - 4 );

				return cbytes;
			}
			catch( Exception x )
			{
				// Any failure, including a null buffer, is rewrapped with only the message; the
				// inner exception is dropped.
				throw new SoaCompressionErrorException( "An error occurred during compression: " + x.Message );
			}
		}

		/// <summary>
		/// Takes an array of compressd bytes and decompresses it and returns an array of decompressed bytes.
		/// The array of input bytes remain unchanged.
		/// </summary>
		/// <param name="compressedBuffer">An array of compressed bytes.</param>
		/// <returns>An array of decompressed bytes.</returns>
		/// <exception cref="SoaCompressionErrorException">will throw an exception if there is a problem decompressing 
		/// the input buffer.</exception>
		public static byte[] Decompress( byte[] compressedBuffer )
		{
			try
			{
				MemoryStream compressed = new MemoryStream();

				// The first four bytes hold the uncompressed size written by Compress; a buffer
				// shorter than four bytes throws and is rewrapped.
				int uncompressedSize = BitConverter.ToInt32( compressedBuffer, 0 );
				if( uncompressedSize < 0 )
					throw new InvalidDataException( "The size header of the compressed data is invalid." );
				compressed.Write( compressedBuffer, 4, compressedBuffer.Length - 4 );
				compressed.Position = 0;
				GZipStream decompressor = new GZipStream( compressed, CompressionMode.Decompress );
				MemoryStream decompressed = new MemoryStream();
				// The chunk is at most 4096 bytes; a zero size header yields an empty chunk and
				// the loop never runs, returning an empty array.
				Byte[] chunk = new Byte[ Math.Min( uncompressedSize, 4096 ) ];
				int total = 0;
				while( total < uncompressedSize )
				{
					// Reads stop at the header size, so any extra decompressed data beyond it is
					// ignored.
					int read = decompressor.Read( chunk, 0, Math.Min( chunk.Length, uncompressedSize - total ) );
					if( read <= 0 )
						break;
					decompressed.Write( chunk, 0, read );
					total += read;
				}

				// A stream that ends early is an error rather than a short result.
				if( total < uncompressedSize )
					throw new InvalidDataException( "The compressed data is shorter than its size header." );

				return decompressed.ToArray();
			}
			catch( Exception x )
			{
				throw new SoaCompressionErrorException( "An error occurred during decompression: " + x.Message );
			}
		}
	}
}
