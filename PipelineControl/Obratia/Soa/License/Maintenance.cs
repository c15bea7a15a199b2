/*
 * Holds optional maintenance terms, a version and an expiration date, kept as typed fields and
 * mapped to XML elements through string properties. Malformed text for either element becomes null
 * rather than throwing. Hash feeds the version and then the expiration, even when they are null.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Security.Cryptography;
using Obratia.Soa.Security;
using System.Resources;
using System.Net.NetworkInformation;

namespace Obratia.Soa.License
	{
	public sealed class Maintenance : Signable
		{
		#region Constructors
		public Maintenance()
			: base()
			{
			}

		public Maintenance( DateTimeOffset expiration )
			: this()
			{
			this.expiration = expiration;
			}
		#endregion

		#region Public Properties
		[ XmlIgnore ]
		public Version Version
			{
			get { return this.version; }
			set { this.version = value; }
			}

		[ XmlElement( "Version" ) ]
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
				try
					{
					// new Version needs two to four numeric parts, so "2" or "abc" lands in the
					// catch and clears the version.
					this.version = new Version( value );
					}
				catch( Exception )
					{
					this.version = null;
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
		#endregion

		#region Signable Members

		public override void Hash( HashAlgorithm algorithm )
			{
			Hash( algorithm, this.version );
			Hash( algorithm, this.expiration );
			}
		#endregion

		#region Fields
		private Version version;
		private DateTimeOffset? expiration = null;
		#endregion
		}
	}
