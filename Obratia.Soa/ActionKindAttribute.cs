using System;

namespace Obratia.Soa
{
	/// <summary>
	/// Defines the kind of an action.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class ActionKindAttribute : Attribute
	{
		private Guid kind=Guid.Empty;

		public ActionKindAttribute(string kind)
		{
			// Throws FormatException at attribute read time if the string is not a valid GUID, not
			// at compile time.
			this.kind=new Guid(kind);
		}

		/// <summary>
		/// Gets the value of the attribute.
		/// </summary>
		public Guid Kind
		{
			get
			{
				return this.kind;
			}
		}

		static public Guid FromType(Type type)
		{
			// Inherited attributes are ignored; a derived type without its own attribute gets
			// Guid.Empty.
			object[] attrs=type.GetCustomAttributes(typeof(ActionKindAttribute), false);
			if (attrs.Length==0) return Guid.Empty;
			ActionKindAttribute kind=(attrs[0] as ActionKindAttribute);
			return kind.Kind;
		}
	}
}
