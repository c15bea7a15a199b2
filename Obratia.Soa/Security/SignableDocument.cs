using System;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace Obratia.Soa.Security
{
	/// <summary>
	/// A serializable document that carries its own signature over the fields its Hash covers.
	/// </summary>
	public abstract class SignableDocument : Signable
	{
		private Signature signature;

		[XmlElement("Signature")]
		public Signature Signature
		{
			get { return signature; }
			set { signature = value; }
		}

		/// <summary>
		/// Replaces any earlier signature.
		/// </summary>
		public void Sign(RSACryptoServiceProvider signatory)
		{
			signature = new Signature();
			signature.Sign(signatory, this);
		}

		public bool SignedBy(RSACryptoServiceProvider signatory)
		{
			if(signature == null)
				return false;

			return signature.SignedBy(signatory);
		}

		/// <summary>
		/// An unsigned document never verifies.
		/// </summary>
		public bool Verify()
		{
			if(signature == null)
				return false;

			return signature.Verify(this);
		}
	}
}
