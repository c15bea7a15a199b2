using System;

namespace Obratia.Soa
{
	/// <summary>
	/// Associated description with a particular action.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ActionDescriptionAttribute : Attribute
	{
		private string description=String.Empty;

		/// <summary>
		/// Standard constructor.
		/// </summary>
		/// <param name="description">A description of the action.</param>
		public ActionDescriptionAttribute(string description)
		{
			// Stored as given; no check for null or empty text is made here.
			this.description=description;
		}

		/// <summary>
		/// Gets the value of the attribute.
		/// </summary>
		public string Description
		{
			get
			{
				return this.description;
			}
		}
	}
}
