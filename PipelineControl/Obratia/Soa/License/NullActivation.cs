/*
 * Provides an activation method that needs no evidence and never fails: both Try methods return
 * null, so Activate and Deactivate never throw. Its Guid is the key ActivationMethod.Create
 * matches to build this type.
 */
using System;

namespace Obratia.Soa.License
	{
	/// <summary>
	/// The Null Activation Method activates and deactivates unconditionally.
	/// </summary>
	public sealed class NullActivation : ActivationMethod
		{
		public static readonly Guid Identifier = new Guid( "{5CDE2852-EFBD-49e5-83D8-D99E4EEA729B}" );
		public static readonly string Name = "Null Activation";
		#region Constructors

		public NullActivation()
			: base( Identifier, Name )
			{
			}

		public NullActivation( Activation activation )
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
			// Assignments are dropped, so Evidence always reads null.
			set { }
			}
		#endregion

		#region ActivationMethod Overrides

		public override Exception TryActivate()
			{
			return null;
			}

		public override void Activate()
			{
			Exception exception = TryActivate();

			if( exception != null )
				throw exception;
			}

		public override Exception TryDeactivate()
			{
			return null;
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
