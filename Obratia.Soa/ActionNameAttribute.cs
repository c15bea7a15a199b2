using System;

namespace Obratia.Soa
{
	/// <summary>
	/// Specifies a name for an action.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ActionNameAttribute : Attribute
	{
		/// <summary>
		/// Defaults to empty, but the constructor always overwrites it, so a null argument leaves
		/// Name null.
		/// </summary>
		private string name=String.Empty;

		/// <summary>
		/// Standard constructor.
		/// </summary>
		/// <param name="name">A name for the action.</param>
		public ActionNameAttribute(string name)
		{
			this.name=name;
		}

		/// <summary>
		/// Gets the value of the attribute.
		/// </summary>
		public string Name
		{
			get
			{
				return this.name;
			}
		}

	}
}
