using System;

namespace Obratia.Soa
{
	/// <summary>
	/// Flags an action as an advanced action.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class AdvancedAttribute : Attribute
	{
		private bool advanced;

		/// <summary>
		/// The flag is taken as given, so marking a type with false is allowed and means not
		/// advanced.
		/// </summary>
		public AdvancedAttribute(bool advanced)
		{
			this.advanced=advanced;
		}

		/// <summary>
		/// Gets the value of the attribute.
		/// </summary>
		public bool Advanced
		{
			get
			{
				return this.advanced;
			}
		}
	}
}
