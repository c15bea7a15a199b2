/*
 * Implements the RC4 algorithm by handing out one transform built from the key for both
 * directions, after checking disposal, key length and vector.
 */
using System;
using System.Security;
namespace Obratia.Soa.Security.Cryptography
{
	using System.Security.Cryptography;

	public sealed class RC4Managed : RC4
	{
		#region Fields

		private bool disposed;

		#endregion

		#region Constructors

		public RC4Managed()
		{
			disposed = false;
		}

		#endregion

		#region Methods

		public override ICryptoTransform CreateDecryptor(byte[] key, byte[] vector)
		{
			if(disposed)
				throw new ObjectDisposedException(this.GetType().FullName);

			if(key == null)
				throw new ArgumentNullException();

			// The key must be exactly KeySize bits long, so a KeySize of 128 needs a 16-byte key.
			if(key.Length != KeySize / 8)
				throw new CryptographicException("Invalid key length.");

			// A vector is optional; when one is given, it must hold exactly one byte.
			if(vector != null && vector.Length != 1)
				throw new CryptographicException("Invalid initialization vector.");

			return new RC4ManagedTransform(key);
		}

		public override ICryptoTransform CreateEncryptor(byte[] key, byte[] vector)
		{
			return CreateDecryptor(key, vector);
		}

		/// <summary>
		/// Runs the whole input through one transform from the parameterless CreateEncryptor and
		/// returns output of the same length.
		/// </summary>
		public byte[] Transform(byte[] input)
		{
			ICryptoTransform encryptor = CreateEncryptor();
			byte[] output = new byte[input.Length];

			encryptor.TransformBlock(input, 0, input.Length, output, 0);

			return (output);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(true);
			disposed = true;
		}

		#endregion
	}
}
