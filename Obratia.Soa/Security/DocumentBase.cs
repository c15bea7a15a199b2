using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;

using Obratia.Soa.Xml;

namespace Obratia.Soa.Security {

	/// <summary>
	///	Base class for signable serializable management documents.
	/// </summary>
	public abstract class DocumentBase {

		public abstract EnvelopeBase GetEnvelope();

		/// <summary>
		/// Parses a <c>DateTime</c> string representation of the format <br/>
		/// <c>#yyyyMMdd HH:mm:ssZ#</c> into a C# <c>DateTime</c> instance.
		/// </summary>
		/// <param name="s">the <c>System.String</c> to convert.</param>
		/// <returns>the <c>System.DateTime</c> result</returns>
		/// <exception cref="System.ArgumentNullException">if <c>s</c> is <c>null</c></exception>
		/// <exception cref="System.FormatException">if <c>s</c> cannot be parsed</exception>
		public static DateTime ParseDateTime(string s) {
			IFormatProvider provider = CultureInfo.InvariantCulture;

			// Formats are tried from most to least precise; the first that parses wins, and each
			// failure is swallowed.
			foreach (string format in DateTimeFormats) {
				try {
					// AdjustToUniversal keeps the trailing Z values as UTC.
					return DateTime.ParseExact(s, format, provider, DateTimeStyles.AdjustToUniversal);
				}
				catch (Exception) {
					;
				}
			}
			// Reached only when no format matches; a null input also ends up here, since its
			// exception is swallowed in the loop.
			throw new FormatException();
		}

		/// <summary>
		/// Deserializes the given <c>string</c> into an object using the given
		/// <c>XmlSerializer</c>
		/// </summary>
		/// <param name="serializer">the serializier to use</param>
		/// <param name="xml">the XML string to deserialize</param>
		/// <returns>a <c>DocumentBase</c> instance</returns>
		public static DocumentBase Deserialize(XmlSerializer serializer, string xml) {
			StringReader reader = new StringReader(xml);
			XmlReaderSettings settings = new XmlReaderSettings();
			// DTDs are refused and no resolver is set, so the input cannot pull in external
			// entities.
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.XmlResolver = null;
			using (XmlReader xmlReader = XmlReader.Create(reader, settings)) {
				return (DocumentBase)serializer.Deserialize(xmlReader);
			}
		}
		
		/// <summary>
		/// Date time formats used to attempt to reassemble a <c>DateTime</c> object from its
		/// string representation.
		/// </summary>
		public static string[] DateTimeFormats = {
			"\\#yyyyMMdd HH\\:mm\\:ss\\Z\\#",
			"\\#yyyyMMdd HH\\:mm\\Z\\#",
			"\\#yyyyMMdd HH\\Z\\#",
			"\\#yyyyMMdd\\Z\\#",
		};

		public DocumentBase() { }

		[XmlIgnore]
		public RSACryptoServiceProvider Signatory {
			get {
				return signatory;
			}
			set {
				signatory = value;
			}
		}

		[XmlIgnore]
		public Version Version {
			get {
				return version;
			}
			set {
				version = value;
			}
		}

		[XmlAttribute("version")]
		public string VersionString {
			get {
				if (this.version == null)
					return null;
				return this.version.ToString();
			}
			set {
				// A null or malformed version attribute makes the Version constructor throw during
				// deserialization.
				this.version = new Version(value);
			}
		}

		public Signature Signature {
			get {
				return signature;
			}
			set {
				signature = value;
			}
		}
		
		public virtual string Serialize()
		{
			XmlSerializer s = new XmlSerializer(this.GetType());
			return this.Serialize(s);
		}

		public virtual string Serialize(XmlSerializer serializer) {
			StringWriter streamWriter = new StringWriter();
			XmlTextWriter xmlWriter = new XmlTextFragmentWriter(streamWriter);
			
			XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
			ns.Add(String.Empty, String.Empty);

			serializer.Serialize(xmlWriter, this, ns);

			return streamWriter.ToString();
		}

		/// <summary>
		/// Signing silently does nothing when no signatory is set or no envelope is available,
		/// leaving any earlier signature in place.
		/// </summary>
		public void Sign() {
			if (signatory == null)
				return;

			EnvelopeBase env = GetEnvelope();
			if (env == null)
				return;

			// A fresh Signature replaces any previous one, so signing twice keeps only the latest.
			signature = new Signature();
			signature.Sign(signatory, env);
		}

		public bool SignedBy(RSACryptoServiceProvider signatory) {
			if (signature == null)
				return false;

			return signature.SignedBy(signatory);
		}

		public bool Verify() {

			// The envelope, not the whole document, is what is signed and verified, so it must be
			// rebuilt the same way each time.
			EnvelopeBase env = GetEnvelope();
			if (env == null)
				return false;

			// An unsigned document never verifies.
			if (signature == null)
				return false;

			return signature.Verify(env);
		}

		private RSACryptoServiceProvider signatory;
		private Signature signature;
		protected Version version;
	}

}
