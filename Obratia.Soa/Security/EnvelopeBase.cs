using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using Obratia.Soa.Xml;

namespace Obratia.Soa.Security {

	/// <summary>
	///	Base class for signable serializable management documents.
	/// </summary>
	public abstract class EnvelopeBase : Signable {

		public EnvelopeBase() { }

		/// <summary>
		/// Gets a byte array representation of the envelope object, which includes the XML serialization,
		/// including the names and attributes of fields, but excluding the XML declaration and XML
		/// namespace information.
		/// </summary>
		/// <returns>a UTF-8 byte array encoding of the serialized object</returns>
		public virtual Byte[] GetBytes() {
			XmlSerializer serializer = new XmlSerializer(GetType());
			StringWriter streamWriter = new StringWriter();
			XmlTextWriter xmlWriter = new XmlTextFragmentWriter(streamWriter);

			XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
			// An empty prefix mapped to an empty namespace stops the serializer from emitting
			// xmlns declarations, keeping the signed bytes stable.
			ns.Add(String.Empty, String.Empty);

			serializer.Serialize(xmlWriter, this, ns);

			// The bytes are UTF-8 regardless of the encoding the StringWriter reports, so signers
			// and verifiers agree on one encoding.
			return Encoding.UTF8.GetBytes(streamWriter.ToString());
		}

		/// <summary>
		/// The signed digest covers the bytes of GetBytes.
		/// </summary>
		public override void Hash(HashAlgorithm algorithm) {
			Hash(algorithm, GetBytes());
		}

	}

}
