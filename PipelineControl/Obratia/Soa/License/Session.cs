/*
 * Describes limits on user sessions as three optional integers: maximum, average and per-machine.
 * Int32.MaxValue marks a limit as unset, so its element is left out of XML and out of the hash.
 * Unparseable text sets that limit to 0. Hash feeds the set values in a fixed order: maximum,
 * average, per-machine.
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
	/// Sessions are interactive user sessions, constrained by:
	/// 
	/// Maximum - If present, the maximum allowable sessions.
	/// Average - If present, the average number of sessions per day.
	/// PerMachine - If present, the maximum allowable sessions per machine.
	/// </summary>
	public sealed class Session : Signable
		{
		#region Constructors
		public Session()
			: base()
			{
			}
		#endregion

		#region Public Properties
		[ XmlIgnore() ]
		public int Maximum
			{
			get { return maximum; }
			set { maximum = value; }
			}

		[ XmlElement( "Maximum" ) ]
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
					// A malformed Maximum gives 0, not the unlimited default.
					this.maximum = 0;
					}
				}
			}

		[ XmlIgnore() ]
		public int Average
			{
			get { return this.average; }
			set { this.average = value; }
			}

		[ XmlElement( "Average" ) ]
		public string AverageString
			{
			get
				{
				if( average == Int32.MaxValue )
					return null;
				else
					return XmlConvert.ToString( average );
				}

			set
				{
				try
					{
					average = XmlConvert.ToInt32( value );
					}
				catch( Exception )
					{
					// A malformed Average gives 0, not the unlimited default.
					this.average = 0;
					}
				}
			}

		[ XmlIgnore() ]
		public int PerMachine
			{
			get { return this.machine; }
			set { this.machine = value; }
			}

		/// <summary>
		/// The PerMachine XML element is carried by this property and stored in the field named
		/// machine.
		/// </summary>
		[ XmlElement( "PerMachine" ) ]
		public string MachineString
			{
			get
				{
				if( machine == Int32.MaxValue )
					return null;
				else
					return XmlConvert.ToString( machine );
				}

			set
				{
				try
					{
					machine = XmlConvert.ToInt32( value );
					}
				catch( Exception )
					{
					// A malformed PerMachine gives 0, not the unlimited default.
					this.machine = 0;
					}
				}
			}
		#endregion

		#region Signable Members
		/// <summary>
		/// Unset limits are skipped, so a session with only a maximum hashes the same as before any
		/// other limit was defined.
		/// </summary>
		public override void Hash( HashAlgorithm algorithm )
			{
			if( maximum != Int32.MaxValue )
				Hash( algorithm, this.maximum );

			if( average != Int32.MaxValue )
				Hash( algorithm, this.average );

			if( machine != Int32.MaxValue )
				Hash( algorithm, this.machine );
			}
		#endregion

		#region Fields
		private int maximum = Int32.MaxValue;
		private int average = Int32.MaxValue;
		private int machine = Int32.MaxValue;
		#endregion
		}
	}
