/*
 * Defines the common shape of activation methods. Each Try method returns an exception, or null on
 * success, and the matching plain method throws that exception. Create chooses the subclass from
 * the activation's Guid and returns null for an identifier it does not know.
 */
using System;
using System.Net.NetworkInformation;

namespace Obratia.Soa.License
	{
	public abstract class ActivationMethod
		{
		#region Operations
		public abstract Exception TryActivate();
		public abstract void Activate();
		public abstract Exception TryDeactivate();
		public abstract void Deactivate();

		/// <summary>
		/// The Guid comparison is exact, so an Activation with any other identifier, Guid.Empty
		/// included, yields null.
		/// </summary>
		public static ActivationMethod Create( Activation activation )
			{
			if( activation.Identifier == PhysicalAddressActivation.Identifier )
				return new PhysicalAddressActivation( activation );
			else if( activation.Identifier == NullActivation.Identifier )
				return new NullActivation( activation );
			else
				return null;
			}
		#endregion

		#region Constructors
		public ActivationMethod( Guid identifier, string name )
			{
			this.activation = new Activation( identifier, name );
			}

		protected ActivationMethod( Activation activation )
			{
			this.activation = activation;
			}
		#endregion

		#region Public Properties
		public Activation Activation
			{
			get { return this.activation; }
			}

		public virtual string Evidence
			{
			get { return this.evidence; }
			set { this.evidence = value; }
			}

		/// <summary>
		/// Both dates are null here, meaning no bound, unless a subclass overrides them.
		/// </summary>
		public virtual DateTime? Inception
			{
			get { return null; }
			}

		public virtual DateTime? Expiration
			{
			get { return null; }
			}
		#endregion

		#region Fields
		private Activation activation;
		private string evidence;
		#endregion
		}
	}
