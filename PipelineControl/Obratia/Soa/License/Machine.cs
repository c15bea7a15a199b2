/*
 * Describes a machine-count limit and the network addresses it covers. Machine holds an optional
 * maximum, with Int32.MaxValue as the "none" value left out of XML and hash, and a list of
 * MachineAddress entries. MachineAddress stores a PhysicalAddress with a type attribute that
 * defaults to "MAC". It reaches XML as text through PhysicalAddress.ToString and Parse. Both Hash
 * overrides feed their data in a fixed order.
 */
using System;
using System.Collections.Generic;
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
	/// The Machine license option limits the number of machines that can operate a product.
	/// </summary>
	public sealed class Machine : Signable
		{
		#region Constructors
		public Machine()
			: base()
			{
			this.addresses = new List<MachineAddress>();
			}
		#endregion

		#region Public Properties
		[XmlIgnore()]
		public Int32 Maximum
			{
			get { return maximum; }
			set { maximum = value; }
			}

		[XmlElement( "Maximum" )]
		public string MaximumString
			{
			get
				{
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
					// A malformed Maximum becomes 0 rather than unlimited.
					this.maximum = 0;
					}
				}
			}

		[ XmlElement( "Address" ) ]
		public List<MachineAddress> Addresses
			{
			get { return this.addresses; }
			set { this.addresses = value; }
			}
		#endregion

		#region Operations
		/// <summary>
		/// Wraps the address in a new MachineAddress with type "MAC", appends it and returns it for
		/// further setup.
		/// </summary>
		public MachineAddress AddAddress( PhysicalAddress address )
			{
			MachineAddress a = new MachineAddress( address );
			addresses.Add( a );
			return a;
			}
		#endregion

		#region Signable Members
		/// <summary>
		/// The maximum is skipped when unlimited; then each address follows in list order, so
		/// reordering addresses changes the hash.
		/// </summary>
		public override void Hash( HashAlgorithm algorithm )
			{
			if( maximum != Int32.MaxValue )
				Hash( algorithm, this.maximum );

			foreach( MachineAddress address in this.addresses )
				Hash( algorithm, address );
			}
		#endregion

		#region Fields
		private List<MachineAddress> addresses;
		private Int32 maximum = Int32.MaxValue;
		#endregion
		}

	public class MachineAddress : Signable
		{
		#region Constructors
		public MachineAddress()
			{
			}

		public MachineAddress( PhysicalAddress address )
			: base()
			{
			this.address = address;
			}
		#endregion

		#region Public Properties

		[ XmlAttribute( "type" ) ]
		public string AddressType
			{
			get { return type; }
			set { type = value; }
			}

		[ XmlIgnore() ]
		public PhysicalAddress PhysicalAddress
			{
			get { return address; }
			set { address = value; }
			}

		[ XmlText() ]
		public string PhysicalAddressString
			{
			// ToString gives bare hex digits, e.g. bytes 00-1A-2B-3C-4D-5E become "001A2B3C4D5E",
			// and Parse accepts that form on reload.
			get { return address.ToString(); }
			set { address = PhysicalAddress.Parse( value ); }
			}
		#endregion

		#region Operations
		/// <summary>
		/// Compares the addresses byte by byte through PhysicalAddress.Equals; this is an overload,
		/// not an override of Equals(object).
		/// </summary>
		public bool Equals( PhysicalAddress address )
			{
			return this.address.Equals( address );
			}
		#endregion

		#region Signable Overrides
		public override void Hash( HashAlgorithm algorithm )
			{
			Hash( algorithm, this.type );
			// The type string is hashed before the raw address bytes, so the same bytes under
			// another type hash differently.
			Hash( algorithm, this.address.GetAddressBytes() );
			}
		#endregion

		#region Fields
		private PhysicalAddress address;
		private string type = "MAC";
		#endregion
		}
	}
