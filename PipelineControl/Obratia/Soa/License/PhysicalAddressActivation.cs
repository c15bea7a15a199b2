/*
 * Ties a license to this machine through MAC addresses stored as "PhysicalAddress" parameters on
 * the Activation. Activation succeeds when any stored address equals the address of a local
 * network interface, and deactivation uses the same test with a different message. The
 * PhysicalAddress property reads the first such parameter through the case-insensitive indexer,
 * while the Try methods collect parameters with the case-sensitive FindAllParametersByName.
 */
using System;
using System.Net.NetworkInformation;

namespace Obratia.Soa.License
	{
	/// <summary>
	/// Physical Address Activation requires one or more MAC addresses to be embedded in the license document as
	/// "Parameters".
	/// </summary>
	public sealed class PhysicalAddressActivation : ActivationMethod
		{
		public static readonly Guid Identifier = new Guid( "{016A615C-89AC-40fc-BFD5-B9BE1688A56F}" );
		public static readonly string Name = "MAC Address";
		private readonly string PhysicalAddressParameterName = "PhysicalAddress";
		#region Constructors

		public PhysicalAddressActivation()
			: base( Identifier, Name )
			{
			}

		public PhysicalAddressActivation( Activation activation )
			: base( activation )
			{
			}

		#endregion

		#region Public Properties

		/// <summary>
		/// No presentation of evidence is required.
		/// </summary>
		public override string Evidence
			{
			get { return null; }
			set { }
			}

		public PhysicalAddress PhysicalAddress
			{
			get
				{
				try
					{
					// Any failure in the lookup or in the parse returns null instead of throwing.
					string physicalAddress = Activation.Parameters[ PhysicalAddressParameterName ];
					return PhysicalAddress.Parse( physicalAddress );
					}
				catch( Exception )
					{
					return null;
					}
				}
			set
				{
				// Each assignment appends another parameter rather than replacing one, so an
				// activation can carry several addresses, and TryActivate tests every one of them.
				Activation.Parameters.Add( new ActivationParameter( PhysicalAddressParameterName, value.ToString() ) );
				}
			}
		#endregion

		#region Operations

		/// <summary>
		/// Scans every interface the runtime reports, including inactive ones, and returns true on
		/// the first whose address bytes are equal.
		/// </summary>
		public static bool IsLocalAddress( PhysicalAddress address )
			{
			NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();

			foreach( NetworkInterface nic in nics )
				if( address.Equals( nic.GetPhysicalAddress() ) )
					return true;

			return false;
			}
		#endregion

		#region ActivationMethod Overrides

		public override Exception TryActivate()
			{
			// Only parameters named exactly "PhysicalAddress" are found here; the name must match
			// case.
			ActivationParameterList parameters = Activation.Parameters.FindAllParametersByName( PhysicalAddressParameterName );

			foreach( ActivationParameter parameter in parameters )
				{
				// A malformed value throws from Parse instead of being skipped. Example: with
				// values "00-11-22-33-44-55" and "AABBCCDDEEFF", where only the second belongs to
				// a local adapter, the loop returns null on the second one.
				PhysicalAddress address = PhysicalAddress.Parse( parameter.Value );

				if( address != null && IsLocalAddress( address ) )
					return null;
				}

			// Reached when no parameters exist or none match, so an activation without addresses
			// always fails.
			return new Exception( "The MAC address does not match any of the network adapters on this machine." );
			}

		public override void Activate()
			{
			Exception exception = TryActivate();

			if( exception != null )
				throw exception;
			}

		public override Exception TryDeactivate()
			{
			ActivationParameterList parameters = Activation.Parameters.FindAllParametersByName( PhysicalAddressParameterName );

			foreach( ActivationParameter parameter in parameters )
				{
				PhysicalAddress address = System.Net.NetworkInformation.PhysicalAddress.Parse( parameter.Value );

				if( address != null && IsLocalAddress( address ) )
					return null;
				}

			return new Exception( "The license was not activated on this machine" );
			}

		public override void Deactivate()
			{
			Exception exception = TryDeactivate();

			if( exception != null )
				throw exception;
			}
		#endregion
		}
	}
