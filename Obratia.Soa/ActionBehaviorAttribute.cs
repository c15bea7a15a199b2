using System;

namespace Obratia.Soa
{
	/// <summary>
	/// Defines the behavior of an action.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ActionBehaviorAttribute : Attribute
	{
		private ActionBehavior behavior;

		/// <summary>
		/// Standard constructor.
		/// </summary>
		/// <param name="behavior">The behavior of the action.</param>
		public ActionBehaviorAttribute(ActionBehavior behavior)
		{
			this.behavior=behavior;
		}

		/// <summary>
		/// Gets the value of the attribute.
		/// </summary>
		public ActionBehavior Behavior
		{
			get
			{
				return this.behavior;
			}
		}

		/// <summary>
		/// Returns the value from a custom attribute.
		/// </summary>
		/// <param name="type">The type to inspect for the custom attribute.</param>
		static public ActionBehavior FromType(Type type)
		{
			// Only the type's own attribute counts (inherit is false), and AllowMultiple defaults
			// to false, so at most one is found.
			object[] attrs=type.GetCustomAttributes(typeof(ActionBehaviorAttribute), false);
			// Types without the attribute report Unknown rather than throwing.
			if (attrs.Length==0) return ActionBehavior.Unknown;
			ActionBehaviorAttribute behavior=(attrs[0] as ActionBehaviorAttribute);
			return behavior.Behavior;
		}
	}
}
