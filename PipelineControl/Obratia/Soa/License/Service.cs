/*
 * Declares two license exception types built on ApplicationException. Each has the usual
 * constructors: none, message, message with inner exception, and the protected SerializationInfo
 * constructor that, together with Serializable, lets the exception be serialized.
 */
using System;

using System.Runtime.Serialization;
using System.Net.NetworkInformation;

namespace Obratia.Soa.License
	{
	#region Exceptions
	[ Serializable ]
	public class LicensePresentButNotOnThisMachineException : ApplicationException
		{
		public LicensePresentButNotOnThisMachineException()
			{
			}

		public LicensePresentButNotOnThisMachineException( string message )
			: base( message )
			{
			}

		/// <summary>
		/// Needed for deserializing the exception; it passes the stored data to the base class.
		/// </summary>
		protected LicensePresentButNotOnThisMachineException( SerializationInfo info, StreamingContext context )
			: base( info, context )
			{
			}

		public LicensePresentButNotOnThisMachineException( string message, Exception inner )
			: base( message, inner )
			{
			}
		}

	[ Serializable ]
	public class LicenseUnavailableException : ApplicationException
		{
		public LicenseUnavailableException()
			{
			}

		public LicenseUnavailableException( string message )
			: base( message )
			{
			}

		/// <summary>
		/// Needed for deserializing the exception; it passes the stored data to the base class.
		/// </summary>
		protected LicenseUnavailableException( SerializationInfo info, StreamingContext context )
			: base( info, context )
			{
			}

		public LicenseUnavailableException( string message, Exception inner )
			: base( message, inner )
			{
			}
		}
	#endregion
	}
