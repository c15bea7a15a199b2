/*
 * Maps a license to and from XML with root element "License" and adds the signed content for
 * SignableDocument. Version and date values are kept as typed fields and reach XML through string
 * shadow properties, while the typed properties are marked XmlIgnore. Bad Inception or Expiration
 * text turns into null, but bad version or issued text throws. Hash feeds every field, and each
 * activation and policy in list order, to the signing hash.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;

using Obratia.Soa.Security;

namespace Obratia.Soa.License
	{
	[ XmlRoot( "License" ) ]
	public sealed class Document : SignableDocument
		{
		#region Serialize/Deserialize

		/// <summary>
		/// One serializer is built per type and shared by both Deserialize overloads, since
		/// building an XmlSerializer is costly.
		/// </summary>
		private static XmlSerializer serializer = new XmlSerializer( typeof( Document ) );

		public static Document Deserialize( String xml )
			{
			StringReader reader = new StringReader( xml );
			return serializer.Deserialize( reader ) as Document;
			}

		public static Document Deserialize( Stream stream )
			{
			return serializer.Deserialize( stream ) as Document;
			}

		#endregion

		#region Constructors
		/// <summary>
		/// Defaults of version 1.0 and the current local time stay in place unless the XML carries
		/// version or issued attributes.
		/// </summary>
		public Document()
			{
			this.version = new Version( 1, 0 );
			this.issued = DateTimeOffset.Now;

			this.activations = new List<Activation>();
			this.policies = new List<Policy>();
			}
		#endregion

		#region Public Properties
		[ XmlAttribute( "identifier" ) ]
		public Guid Identifier
			{
			get { return identifier; }
			set { identifier = value; }
			}

		[ XmlAttribute( "name" ) ]
		public string Name
			{
			get { return name; }
			set { name = value; }
			}

		[ XmlIgnore ]
		public Version Version
			{
			get { return this.version; }
			set { this.version = value; }
			}

		[ XmlAttribute( "version" ) ]
		public string VersionString
			{
			get
				{
				if( this.version == null )
					return null;
				else
					return this.version.ToString();
				}

			set
				{
				// new Version throws on null or malformed text such as "1", so one bad attribute
				// fails the whole deserialize.
				this.version = new Version( value );
				}
			}

		[ XmlIgnore ]
		public DateTimeOffset Issued
			{
			get { return this.issued; }
			set { this.issued = value; }
			}

		[ XmlAttribute( "issued" ) ]
		public string IssuedString
			{
			get
				{
				return XmlConvert.ToString( issued );
				}

			set
				{
				// XmlConvert.ToDateTimeOffset throws on malformed text; there is no fallback here,
				// unlike Inception and Expiration.
				issued = XmlConvert.ToDateTimeOffset( value );
				}
			}

		[ XmlIgnore ]
		public DateTimeOffset? Inception
			{
			get { return this.inception; }
			set { this.inception = value; }
			}

		[ XmlElement( "Inception" ) ]
		public string InceptionString
			{
			get
				{
				if( inception == null )
					return null;
				else
					return XmlConvert.ToString( inception.Value );
				}

			// Unparseable text becomes null, which SimpleLicenseCheck treats as having no start
			// bound.
			set
				{
				try
					{
					this.inception = XmlConvert.ToDateTimeOffset( value );
					}
				catch( Exception )
					{
					this.inception = null;
					}
				}
			}

		[ XmlIgnore ]
		public DateTimeOffset? Expiration
			{
			get { return this.expiration; }
			set { this.expiration = value; }
			}

		[ XmlElement( "Expiration" ) ]
		public string ExpirationString
			{
			get
				{
				if( expiration == null )
					return null;
				else
					return XmlConvert.ToString( expiration.Value );
				}

			// Unparseable text becomes null, which SimpleLicenseCheck treats as having no end
			// bound.
			set
				{
				try
					{
					this.expiration = XmlConvert.ToDateTimeOffset( value );
					}
				catch( Exception )
					{
					this.expiration = null;
					}
				}
			}

		[ XmlElement( "Maintenance" ) ]
		public Maintenance Maintenance
			{
			get { return this.maintenance; }
			set { this.maintenance = value; }
			}

		[ XmlElement( "Activation" ) ]
		public List<Activation> Activations
			{
			get { return this.activations; }
			set { this.activations = value; }
			}

		[ XmlElement( "Policy" ) ]
		public List<Policy> Policies
			{
			get { return this.policies; }
			set { this.policies = value; }
			}
		#endregion

		#region Operations

		public Activation AddActivation( Guid identifier, string name )
			{
			Activation activation = new Activation( identifier, name );
			this.activations.Add( activation );
			return activation;
			}

		/// <summary>
		/// Passes the Guid to Activation.Equals(object), which compares identifiers; returns the
		/// first match, or null.
		/// </summary>
		public Activation GetActivation( Guid identifier )
			{
			foreach( Activation activation in this.activations )
				if( activation.Equals( identifier ) )
					return activation;

			return null;
			}

		public Policy AddPolicy( Guid identifier, string name )
			{
			Policy policy = new Policy( identifier, name );
			this.policies.Add( policy );
			return policy;
			}
		#endregion

		#region SignableDocument Overrides

		/// <summary>
		/// Field order is fixed: identity, version and issue time, dates, maintenance, then
		/// activations and policies in list order; a change to the order or to any field alters the
		/// hash.
		/// </summary>
		public override void Hash( HashAlgorithm algorithm )
			{
			Hash( algorithm, this.identifier );
			Hash( algorithm, this.name );

			Hash( algorithm, this.version );
			Hash( algorithm, this.issued );

			Hash( algorithm, this.inception );
			Hash( algorithm, this.expiration );

			Hash( algorithm, this.maintenance );

			foreach( Activation activation in this.activations )
				Hash( algorithm, activation );

			foreach( Policy policy in this.policies )
				Hash( algorithm, policy );
			}
		#endregion

		#region Fields

		private Version version;
		private DateTimeOffset issued;

		private Guid identifier = Guid.Empty;
		private string name = string.Empty;

		private DateTimeOffset? inception = null;
		private DateTimeOffset? expiration = null;

		private Maintenance maintenance;

		private List<Activation> activations;
		private List<Policy> policies;
		#endregion
		}
	}
