using System;

namespace Obratia.Soa {
	using System;
	
	/// <summary>
	/// Resource unique identifier attribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly|AttributeTargets.Class)]
	public class ResourceIdentifierAttribute : Attribute {
		private Guid identifier = Guid.Empty;
		/// <summary>
		/// Supplied the unique identifier as a string.
		/// </summary>
        public ResourceIdentifierAttribute(string identifier)
		{
			this.identifier = new Guid(identifier);
		}
		/// <summary>
		/// Get back the actual guid.
		/// </summary>
		public Guid Identifier { get { return identifier; } }
	}

	/// <summary>
	/// Resource kind attribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly|AttributeTargets.Class)]
	public class ResourceKindAttribute : Attribute {
		private Guid kind = Guid.Empty;
		/// <summary>
		/// Supplied the unique kind identifier as a string.
		/// </summary>
		public ResourceKindAttribute(string kind)
		{
			this.kind = new Guid(kind);
		}
		/// <summary>
		/// Get back the actual kind as a guid.
		/// </summary>
		public Guid Kind { get { return kind; } }
	}

	/// <summary>
	/// Resource name attribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly|AttributeTargets.Class)]
	public class ResourceNameAttribute : Attribute {
		private string name = string.Empty;
		/// <summary>
		/// Supplies the Name string.
		/// </summary>
		public ResourceNameAttribute(string name)
		{
			this.name = name;
		}
		/// <summary>
		/// Get back the name set through the attribute tag.
		/// </summary>
		public string Name { get { return name; } }
	}

	/// <summary>
	/// Resouce Description attribute.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly|AttributeTargets.Class)]
	public class ResourceDescriptionAttribute : Attribute {
		private string description = string.Empty;
		/// <summary>
		/// Supplies the Description string.
		/// </summary>
		public ResourceDescriptionAttribute(string description)
		{
			this.description = description;
		}
		/// <summary>
		/// Get back the description set through the attribute tag.
		/// </summary>
		public string Description { get { return description; } }
	}
}
