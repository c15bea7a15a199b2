/*
 * Describes one licensed feature by identifier, name and an optional maximum. Int32.MaxValue marks
 * "no maximum": the XML getter returns null, so the serializer writes no Maximum element, and Hash
 * skips the value. Text that cannot be parsed sets the maximum to 0 instead of leaving it
 * unlimited. Equals accepts a Guid and compares it with the identifier.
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
	/// <summary>
	/// Features are licensed capabilities of the engine.
	/// 
	/// Each feature can be licensed with a maximum concurrency.
	/// </summary>
	public sealed class Feature : Signable
		{
		#region Constructors
		public Feature()
			: base()
			{
			}

		public Feature( Guid identifier, string name )
			: this()
			{
			this.identifier = identifier;
			this.name = name;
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

		[ XmlIgnore() ]
		public Int32 Maximum
			{
			get { return maximum; }
			set { maximum = value; }
			}

		[ XmlElement( "Maximum" ) ]
		public string MaximumString
			{
			get
				{
				// Example: maximum 5 serializes as "5"; Int32.MaxValue gives null, so no element
				// is written and a reload keeps the unlimited default.
				if( maximum == Int32.MaxValue )
					return null;
				else
					return XmlConvert.ToString( maximum );
				}

			set
				{
				try
					{
					maximum = XmlConvert.ToInt32( value );
					}
				catch( Exception )
					{
					// A malformed Maximum such as "ten" gives 0 here.
					this.maximum = 0;
					}
				}
			}
		#endregion

		#region Operations
		public override int GetHashCode()
			{
			return base.GetHashCode();
			}

		/// <summary>
		/// A boxed Guid is compared with identifier; any other argument falls back to base
		/// equality.
		/// </summary>
		public override bool Equals( object obj )
			{
			if( obj is Guid )
				{
				Guid identifier = (Guid) obj;
				return this.identifier.Equals( identifier );
				}
			else
				return base.Equals( obj );
			}
		#endregion

		#region Signable Members
		public override void Hash( HashAlgorithm algorithm )
			{
			Hash( algorithm, this.identifier );
			Hash( algorithm, this.name );

			// An unlimited maximum leaves the hash unchanged, so a feature without a Maximum
			// element hashes only its identifier and name.
			if( maximum != Int32.MaxValue )
				Hash( algorithm, this.maximum );
			}
		#endregion

		#region Fields
		private Guid identifier;
		private string name = string.Empty;
		private Int32 maximum = Int32.MaxValue;
		#endregion
		}
	}
