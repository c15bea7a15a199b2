/*
 * Describes a limit on concurrent jobs as an optional maximum and average. Int32.MaxValue means
 * "not set": the string getter returns null, so the element is not written, and Hash skips the
 * value. Unparseable element text sets the value to 0. Hash feeds the maximum before the average,
 * so both orders of setting them sign the same.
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
	/// Processors are licenses that refer to concurrent simultaneous jobs. Each tag represents an allowable
	/// concurrent job.
	/// </summary>
	public sealed class Processor : Signable
		{
		#region Constructors
		public Processor()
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
		#endregion

		#region Signable Members
		public override void Hash( HashAlgorithm algorithm )
			{
			if( maximum != Int32.MaxValue )
				Hash( algorithm, this.maximum );

			if( average != Int32.MaxValue )
				Hash( algorithm, this.average );
			}
		#endregion

		#region Fields
		private int maximum = Int32.MaxValue;
		private int average = Int32.MaxValue;
		#endregion
		}
	}
