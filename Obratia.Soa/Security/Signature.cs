using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using Obratia.Soa.Security.Cryptography.Xml;

namespace Obratia.Soa.Security
{
	/// <summary>
	/// Signable provides the basis for an abstract class to support SHA-1 based pluggable encryption in the
	/// Vocabulary class library.
	/// </summary>
	public abstract class Signable
	{
		#region Hashing
		/// <summary>
		/// Part of the Signing process; this method allows for classes to be binary encrypted. The HashAlgorithm
		/// that is utilized is SHA-1.
		/// </summary>
		public abstract void Hash(HashAlgorithm algorithm);


		/// <summary>
		/// Static method allows for binary types to be SHA-1 encodable.
		/// </summary>
		/// <param name="hash"></param>
		/// <param name="value"></param>
		public static void Hash(HashAlgorithm hash, byte[] value)
		{
			if(value == null)
				return;

			Trace.WriteLineIf(Obratia.Soa.Namespace.TraceVerbose, 
				value.Length > 2 ? string.Format("{0} {1} {2}", value[0], value[1], value[2]) : BitConverter.ToString(value), "Signable.Hash(Byte[])");

			hash.TransformBlock(value, 0, value.Length, null, 0);
		}

		public static void Hash(HashAlgorithm hash, Guid value)
		{
			byte[] buffer = value.ToByteArray();

			Trace.WriteLineIf(Obratia.Soa.Namespace.TraceVerbose, value.ToString("B"), "Signable.Hash(Guid)");

			hash.TransformBlock(buffer, 0, buffer.Length, null, 0);
		}

		public static void Hash(HashAlgorithm hash, Int32 value)
		{
			byte[] buffer = BitConverter.GetBytes(value);

			Trace.WriteLineIf(Obratia.Soa.Namespace.TraceVerbose, 
				string.Format("{0}", value), "Signable.Hash(Int32)");

			hash.TransformBlock(buffer, 0, buffer.Length, null, 0);
		}

		public static void Hash(HashAlgorithm hash, String value)
		{
			if(value == null)
				return;

			Trace.WriteLineIf(Obratia.Soa.Namespace.TraceVerbose, value, "Signable.Hash(String)");

			byte[] buffer = Encoding.UTF8.GetBytes(value);

			hash.TransformBlock(buffer, 0, buffer.Length, null, 0);
		}

		public static void Hash(HashAlgorithm hash, Version value)
		{
			if(value == null)
				return;

			Trace.WriteLineIf(Obratia.Soa.Namespace.TraceVerbose, value.ToString(), "Signable.Hash(Version)");

			Signable.Hash(hash, value.Major);
			Signable.Hash(hash, value.Major);

			if(value.Build < 0)
				return;

			Signable.Hash(hash, value.Build);

			if(value.Revision < 0)
				return;

			Signable.Hash(hash, value.Revision);
		}

		public static void Hash(HashAlgorithm hash, DateTime value)
		{
			Trace.WriteLineIf(Obratia.Soa.Namespace.TraceVerbose, value.ToString("O"), "Signable.Hash(DateTime)");

			Signable.Hash(hash, value.Year);
			Signable.Hash(hash, value.Month);
			Signable.Hash(hash, value.Day);

			Signable.Hash(hash, value.Hour);
			Signable.Hash(hash, value.Minute);
			Signable.Hash(hash, value.Second);
		}

		public static void Hash(HashAlgorithm hash, DateTime? value)
		{
			if(!value.HasValue)
				return;

			Signable.Hash(hash, value.Value);
		}

		public static void Hash(HashAlgorithm hash, DateTimeOffset value)
		{
			value = value.ToUniversalTime();

			Trace.WriteLineIf(Obratia.Soa.Namespace.TraceVerbose, value.ToString("O"), "Signable.Hash(DateTime)");

			Signable.Hash(hash, value.Year);
			Signable.Hash(hash, value.Month);
			Signable.Hash(hash, value.Day);

			Signable.Hash(hash, value.Hour);
			Signable.Hash(hash, value.Minute);
			Signable.Hash(hash, value.Second);
		}

		public static void Hash(HashAlgorithm hash, DateTimeOffset? value)
		{
			if(!value.HasValue)
				return;

			Signable.Hash(hash, value.Value);
		}

		public static void Hash(HashAlgorithm hash, Signable signable)
		{
			if(signable == null)
				return;

			signable.Hash(hash);
		}
		#endregion
	}

	public class Signature
	{
		#region Algorithm

		private RSAKeyInfo key;
		private byte[] signature;

		#endregion

		private string algorithm = "SHA1";

		/// <summary>
		/// Constructs a Signature object.
		/// </summary>
		public Signature()
		{
		}

		#region Methods
		[XmlAttribute("algorithm")]
		public string Algorithm 
		{ 
			get { return algorithm; } 
			set { algorithm = value; }
		}

		/// <summary>
		/// Gets and sets the RSAKeyInfo object.
		/// </summary>
		public RSAKeyInfo PublicKey { get { return key; } set { key = value; } }

		/// <summary>
		/// Gets or sets the byte[] value of the signature.
		/// </summary>
		[XmlElement(DataType="base64Binary")]
		public byte[] Value { get { return signature; } set { signature = value; } }

		/// <summary>
		/// Signs the signable object with the current key values using the specified provider.
		/// </summary>
		/// <param name="provider">RSACryptoServiceProvider object.</param>
		/// <param name="signable">Signable classed object.</param>
		public void Sign(RSACryptoServiceProvider provider, Signable signable)
		{
			// grab the integrity key from the provider
			key = new RSAKeyInfo(provider);
			SHA1CryptoServiceProvider sectionHash = new SHA1CryptoServiceProvider();
			signable.Hash(sectionHash);
			sectionHash.TransformFinalBlock(new byte[0], 0, 0);
			RSAPKCS1SignatureFormatter tagSig = new RSAPKCS1SignatureFormatter(provider);
			tagSig.SetHashAlgorithm("SHA1");
			signature = tagSig.CreateSignature(sectionHash);
		}

		/// <summary>
		/// Allows a querying party to see if this signature was signed by the specified signatory.
		/// </summary>
		/// <param name="signatory"></param>
		/// <returns></returns>
		public bool SignedBy(RSACryptoServiceProvider signatory)
		{
			if(key == null)
				return false;

			return key.Equals(signatory, false);
		}

		/// <summary>
		/// Verifies the signature on the signable.
		/// </summary>
		/// <param name="signable"></param>
		/// <returns></returns>
		public bool Verify(Signable signable)
		{
			if(key == null)
				return false;

			RSACryptoServiceProvider provider = key.GetProvider();

			return Verify(provider, signable);
		}

		/// <summary>
		/// Verifies the signature on a signable.
		/// </summary>
		/// <param name="provider"></param>
		/// <param name="signable"></param>
		/// <returns></returns>
		public bool Verify(RSACryptoServiceProvider provider, Signable signable)
		{
  			if(provider == null)
				return false;

			SHA1CryptoServiceProvider sectionHash = new SHA1CryptoServiceProvider();
			signable.Hash(sectionHash);
			sectionHash.TransformFinalBlock(new byte[0], 0, 0);
			RSAPKCS1SignatureDeformatter tagVer = new RSAPKCS1SignatureDeformatter(provider);
			tagVer.SetHashAlgorithm("SHA1");
			return tagVer.VerifySignature(sectionHash, signature);
		}
		#endregion
	}
}
