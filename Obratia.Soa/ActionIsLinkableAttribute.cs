using System;

namespace Obratia.Soa
{
	/// <summary>
	/// Defines the linkable value of an action.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ActionIsLinkableAttribute : Attribute
	{
		private bool linkage;

		/// <summary>
		/// Standard constructor.
		/// </summary>
		/// <param name="linkage">The linkability of the action.</param>
		public ActionIsLinkableAttribute(bool linkage)
		{
			// True marks the action as linkable; the attribute carries no other rule about
			// linkage.
			this.linkage=linkage;
		}

		/// <summary>
		/// Gets the value of the attribute.
		/// </summary>
		public bool Linkage
		{
			get
			{
				return this.linkage;
			}
		}
	}
}
