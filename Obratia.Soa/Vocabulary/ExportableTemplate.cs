/*
 * Holds a template string with kind and facility Guids on top of the identity, name and
 * description that Component supplies. ExportableTemplateList adds a lookup by identifier to a
 * plain list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{	[Serializable]
	[XmlRoot("ExportableTemplate",Namespace="urn:obratia.net:soa:core")]
	public class ExportableTemplate : Component
	{
		private string template;
		private Guid kind = Guid.Empty;
		private Guid facility = Guid.Empty;

		#region ExportableTemplate Members

		public ExportableTemplate()
			: base()
		{
		}
		
		/// <summary>
		/// Template, kind and facility go straight into fields, while identifier, name and
		/// description go through the inherited properties.
		/// </summary>
		public ExportableTemplate(string template, Guid identifier, Guid kind, Guid facility, string name, string description)
			: base()
		{
			this.template = template;
			this.Identifier = identifier;
			this.kind = kind;
			this.facility = facility;
			this.Name = name;
			this.Description = description;
		}
		
		[XmlAttribute("template",Namespace="urn:obratia.net:soa:core")]
		public string Template
		{
			get
			{
				return template;
			}

			set
			{ 
				// The value is assigned without raising PropertyChanged, so bound listeners are
				// not told of the change.
				template = value;
			} 
		}


		[XmlAttribute("facility",Namespace="urn:obratia.net:soa:core")]
		public Guid Facility
		{
			get
			{
				return facility;
			}

			set
			{ 
				facility = value;
			} 
		}

		[XmlAttribute("kind",Namespace="urn:obratia.net:soa:core")]
		public Guid Kind
		{
			get
			{
				return kind;
			}

			set
			{ 
				kind = value;
			} 
		}

		#endregion	

	}

	[Serializable]
	public class ExportableTemplateList : List<ExportableTemplate>
	{
		public ExportableTemplateList()
			: base()
		{
		}

		/// <summary>
		/// Scans in order and returns true at the first Identifier match. An empty list gives
		/// false.
		/// </summary>
		public bool Contains(Guid identifier)
		{
			foreach (ExportableTemplate item in this)
			{
				if (item.Identifier == identifier)
				{
					return true;
				}
			}
			return false;
		}
	}
}
