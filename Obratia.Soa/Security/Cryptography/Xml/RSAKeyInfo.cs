using System;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Obratia.Soa.Collections;

namespace Obratia.Soa.Security.Cryptography.Xml
{
	/// <summary>
	/// The RSAKeyInfo provides data binding for a RSA asymmetric key.
	/// </summary>
	public sealed class RSAKeyInfo
	{
		#region Algorithm

		private RSAParameters parameters;

		#endregion

		private string algorithm = "RSA";

		#region Constructors

		public RSAKeyInfo()
		{
			parameters = new RSAParameters();
		}

		public RSAKeyInfo(RSAParameters parameters)
		{
			this.parameters = parameters;
		}
	
		public RSAKeyInfo(RSACryptoServiceProvider provider)
		{
			parameters = provider.ExportParameters(false);
		}

		#endregion

		#region Methods

		[XmlIgnore]
		public RSAParameters Parameters 
		{ 
			get { return parameters; } 
		}

		[XmlAttribute("algorithm")]
		public string Algorithm 
		{ 
			get { return algorithm; } 
			set { algorithm = value; }
		}

		[XmlElement(DataType="base64Binary")]
		public Byte[] Exponent 
		{ 
			get { return parameters.Exponent; } 
			set { parameters.Exponent = value; }
		}

		[XmlElement(DataType="base64Binary")]
		public Byte[] Modulus 
		{ 
			get { return parameters.Modulus; } 
			set { parameters.Modulus = value; }
		}
		#endregion

		
		#region Methods
		/// <summary>
		/// Gets a RSACryptoServiceProvider object set up to decrypt using the asymetric key specified.
		/// </summary>
		/// <returns>RSACryptoServiceProvider</returns>
		public RSACryptoServiceProvider GetProvider()
		{
			RSACryptoServiceProvider provider  = new RSACryptoServiceProvider();
			provider.ImportParameters(parameters);
			return provider;
		}

		/// <summary>
		/// Overloaded method provides information concerning the way the object was created.
		/// If we have a private key (i.e. RSACryptoServiceProvider and the includePrivateParamaters is
		/// set) then we can perform an exact comparison on the fields of the RSAParameters objects; if we
		/// only know the public key known and comparison is made of the Moudulus and Exponent portions of the class.
		/// </summary>
		/// <param name="other">Other is either a RSAParameters or RSACryptoServiceProvider class.</param>
		/// <param name="includePrivateParameters">Informs the Equals if it should compare the private fields of the class as well.</param>
		/// <returns></returns>
		public Boolean Equals(Object other, Boolean includePrivateParameters)
		{
			if ( other is RSAParameters ) 
			{
				RSAParameters otherParameters = (RSAParameters) other;
				DataComparer dcomp = new DataComparer();
				if (dcomp.Compare(parameters.Modulus,otherParameters.Modulus) != 0 ) return false;
				if (dcomp.Compare(parameters.Exponent, otherParameters.Exponent) != 0 ) return false;
				if( !includePrivateParameters ) return true;
				// we need are encoding to be in the correct order!!!
				if (dcomp.Compare(parameters.D, otherParameters.D) != 0 ) return false;
				if (dcomp.Compare(parameters.DP, otherParameters.DP) != 0 ) return false;
				if (dcomp.Compare(parameters.DQ, otherParameters.DQ) != 0 ) return false;
				if (dcomp.Compare(parameters.InverseQ, otherParameters.InverseQ) != 0 ) return false;
				if (dcomp.Compare(parameters.P, otherParameters.P) != 0 ) return false;
				if (dcomp.Compare(parameters.Q, otherParameters.Q) != 0 ) return false;
				return true;
			} else if ( other is RSACryptoServiceProvider ) {
				RSACryptoServiceProvider otherProvider = other as RSACryptoServiceProvider;
				return Equals(otherProvider.ExportParameters(includePrivateParameters), includePrivateParameters);
			}
			return base.Equals (other);
		}
		#endregion
	}
}
