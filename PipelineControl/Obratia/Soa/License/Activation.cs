/*
 * Holds the activation records of a license and checks a license document before use. Activation
 * carries an identifier, a name and a list of name/value parameters, and ActivationParameterList
 * gives lookups by name and value. Each Hash override feeds its fields to the base Hash overloads
 * in a fixed order, so that signing and verifying see the same bytes. Activator loads the
 * generator's public key and then SimpleLicenseCheck tests a Document: its date window, its
 * signer, its signature and, last, a MAC address match against this machine's adapters.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Resources;
using System.Net.NetworkInformation;

using Obratia.Soa.Security;

namespace Obratia.Soa.License
{
	public sealed class Activation : Signable
		{
		#region Constructors
		public Activation()
			{
			this.parameters = new ActivationParameterList();
			}

		public Activation( Guid identifier, string name )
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

		[ XmlElement( "Parameter" ) ]
		public ActivationParameterList Parameters
			{
			get { return parameters; }
			set { parameters = value; }
			}
		#endregion

		#region Operations
		public override int GetHashCode()
			{
			return base.GetHashCode();
			}

		/// <summary>
		/// A boxed Guid is compared with identifier, which lets Document.GetActivation find an
		/// entry by Guid alone; any other argument falls through to the base equality.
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

		#region Signable Overrides
		/// <summary>
		/// Identifier, then name, then each parameter in list order; reordering the parameters
		/// changes the hash, so a reordered list no longer matches its signature.
		/// </summary>
		public override void Hash( HashAlgorithm algorithm )
			{
			Hash( algorithm, this.identifier );
			Hash( algorithm, this.name );

			foreach( ActivationParameter parameter in this.parameters )
				Hash( algorithm, parameter );
			}
		#endregion

		#region Fields
		private ActivationParameterList parameters;
		private Guid identifier = Guid.Empty;
		private string name = string.Empty;
		#endregion
		}

	public class ActivationParameter : Signable
		{
		#region Constructors
		public ActivationParameter()
			{
			}

		public ActivationParameter( string name, string value )
			: this()
			{
			this.name = name;
			this.value = value;
			}
		#endregion

		#region Puiblic Properties

		[ XmlAttribute( "name" ) ]
		public string Name
			{
			get { return name; }
			set { name = value; }
			}

		[ XmlText() ]
		public string Value
			{
			get { return value; }
			set { this.value = value; }
			}
		#endregion

		#region Signable Overrides
		public override void Hash( HashAlgorithm algorithm )
			{
			Hash( algorithm, this.name );
			Hash( algorithm, this.value );
			}
		#endregion

		#region Fields
		private string name = string.Empty;
		private string value = string.Empty;
		#endregion
		}

	public class ActivationParameterList : List<ActivationParameter>
		{
		#region Constructors
		public ActivationParameterList()
			: base()
			{
			}

		public ActivationParameterList( IEnumerable<ActivationParameter> collection )
			: base( collection )
			{
			}
		#endregion

		#region Operations
		/// <summary>
		/// Get returns the value of the first parameter whose name matches under invariant culture
		/// ignoring case, or null when none does. Set overwrites the first such match or appends a
		/// new parameter, so assigning the same name twice keeps one entry. Example: with an entry
		/// named "physicaladdress", this["PhysicalAddress"] reads and writes that entry.
		/// </summary>
		public string this[ string name ]
			{
			get
				{
				foreach( ActivationParameter parameter in this )
					if( parameter.Name.Equals( name, StringComparison.InvariantCultureIgnoreCase ) )
						return parameter.Value;

				return null;
				}

			set
				{
				foreach( ActivationParameter parameter in this )
					if( parameter.Name.Equals( name, StringComparison.InvariantCultureIgnoreCase ) )
						{
						parameter.Value = value;
						return;
						}

				Add( new ActivationParameter( name, value ) );
				}
			}

		/// <summary>
		/// Unlike the indexer, this match is case-sensitive; it returns the first matching
		/// parameter object itself, or null.
		/// </summary>
		public ActivationParameter FindFirstParameterByName( string name )
			{
			for( int index = 0; index < this.Count; index++ )
				{
				if( this[ index ].Name.Equals( name ) )
					{
					return this[ index ];
					}
				}

			return null;
			}

		/// <summary>
		/// Returns a new list that holds the same parameter objects, not copies, so edits through
		/// the result change this list's entries; the result is empty when nothing matches.
		/// </summary>
		public ActivationParameterList FindAllParametersByName( string name )
			{
			ActivationParameterList parameters = new ActivationParameterList();

			for( int index = 0; index < this.Count; index++ )
				{
				if( this[ index ].Name.Equals( name ) )
					{
					parameters.Add( this[ index ] );
					}
				}

			return parameters;
			}

		/// <summary>
		/// Case-sensitive comparison of each value in order, stopping at the first match; false for
		/// an empty list.
		/// </summary>
		public bool ContainsParameterWithValue( string value )
			{
			bool found = false;

			for( int index = 0; index < this.Count; index++ )
				{
				if( this[ index ].Value.Equals( value ) )
					{
					found = true;
					break;
					}
				}

			return found;
			}
		#endregion
		}

	public sealed class Activator
		{
		#region Constructors
		/// <summary>
		/// The generator key holds only a modulus and exponent, so it can check signatures but not
		/// make them; SimpleLicenseCheck compares the document's signer against it.
		/// </summary>
		public Activator()
			{
			this.generator = new RSACryptoServiceProvider();
			this.generator.FromXmlString( "<RSAKeyValue><Modulus>68Bne9deKZgEei2febNOcHZ7rg77GnowMr/i/KmCbS59foYYwc9dH2/nC7GGwN8ByO5ua8kBpjZgw6lZaMOomXClxkpJVsibBzdXi/7feX9ShyiU/K5sDBhPPtKB3WYl9XPbM1N67q5PANVQKVdEDi4AhbJBDkA+eEWZURyD7Nc=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>" );
			
			this.activator = new RSACryptoServiceProvider();
			// The issuing key is redacted from this copy and is not key XML; the checks below need
			// only the generator's public key, so the redacted key is left unloaded.
			try
				{
				// Only XmlSyntaxException is caught, so any other failure while loading the key
				// still escapes the constructor.
				this.activator.FromXmlString( "ACTIVATOR_PRIVATE_KEY_XML_PLACEHOLDER" );
				}
			catch( System.Security.XmlSyntaxException )
				{
				}
			}
		#endregion

		#region Operations
		/// <summary>
		/// Checks run in a fixed order and the first failure throws ApplicationException: start
		/// date, end date, signer, signature, then the machine check. A null Inception or
		/// Expiration skips that bound, so a document with neither is valid at any time.
		/// </summary>
		public void SimpleLicenseCheck( Document document )
			{
			if( document.Inception != null )
				{
				if( DateTimeOffset.UtcNow < document.Inception.Value )
					throw new ApplicationException( string.Format( "Inception", document.Inception.Value ) );
				}

			if( document.Expiration != null )
				{
				if( DateTimeOffset.UtcNow > document.Expiration.Value )
					throw new ApplicationException( string.Format( "Expiration", document.Expiration.Value ) );
				}

			// The signer is checked before the signature is verified, so a document that is well
			// signed by some other key still fails here.
			if( !document.SignedBy( this.generator ) )
				throw new ApplicationException( "UnrecognizedSignatory" );

			if( !document.Verify() )
				throw new ApplicationException( "InvalidSignature" );

			// Picks the activation entry by PhysicalAddressActivation.Identifier; Activate throws
			// unless one of its MAC parameters matches a local adapter.
			PhysicalAddressActivation activation = new PhysicalAddressActivation( document.GetActivation( PhysicalAddressActivation.Identifier ) );
			activation.Activate();
			}

		public bool Verify( Guid identifier )
			{
			return true;
			}
		#endregion

		#region Fields
		private RSACryptoServiceProvider generator;
		private RSACryptoServiceProvider activator;
		#endregion
		}
	}
