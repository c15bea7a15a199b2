/*
 * Parses a header value into comma-separated values, each made of a token and semicolon-separated
 * parameters. WebHeader splits on commas, and WebHeaderValue splits each piece on semicolons,
 * keeping the first piece as its value. WebHeaderParameter splits each remaining piece at its
 * first equals sign. For example, "RTP/AVP;unicast;client_port=8000-8001" gives value RTP/AVP with
 * parameters unicast (null value) and client_port "8000-8001". Quotes are not recognized, so
 * commas or semicolons inside quoted text also split.
 */
using System;
using System.Collections.Generic;


namespace Obratia.Soa.Net
{
	public class WebHeader
	{
		private string name;
		private List<WebHeaderValue> values = new List<WebHeaderValue>();
  
		public WebHeader(string name, string value)
		{
			this.name = name;
			string[] list = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < list.Length; i++)
			{
				values.Add(new WebHeaderValue(list[i]));
			}
		}

		#region Read-Write-Only Properties

		public string Name
		{
			get
			{
				return name;
			}
		}

		public int ValueCount
		{
			get
			{
				return values.Count;
			}
		}

		public WebHeaderValue this[int index]
		{
			get
			{
                return values[index];
			}
		}

		#endregion

		#region WebHeaderValue

		public class WebHeaderValue
		{
			private string value = string.Empty; 
			private List<WebHeaderParameter> parameters = new List<WebHeaderParameter>();
  	
			/// <summary>
			/// Empty pieces are dropped, so the first non-empty piece becomes the value even when
			/// the text starts with a semicolon. For example, "a;;b" gives value a and one
			/// parameter b.
			/// </summary>
			public WebHeaderValue(string value)
			{
				int position = value.IndexOf(';');
				if (position < 0)
				{
					this.value = value.Trim();
				}
				else
				{
					string[] list = value.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
					if (list.Length > 0)
					{
						this.value = list[0].Trim();
					}
					for (int i = 1; i < list.Length; i++)
					{
						parameters.Add(new WebHeaderParameter(list[i]));
					}
				}
			}

			#region Read-Write-Only Properties

			public string Value
			{
				get
				{
					return value;
				}
			}

			public int ParameterCount
			{
				get
				{
					return parameters.Count;
				}
			}

			public WebHeaderParameter this[int index]
			{
				get
				{
                    return parameters[index];
				}
			}

			#endregion

			/// <summary>
			/// Returns the first parameter whose name matches, ignoring case, or null when none
			/// does.
			/// </summary>
			public WebHeaderParameter GetParameter(string name)
			{
				for (int i = 0; i < parameters.Count; i++)
				{
					if (parameters[i].Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
					{
						return parameters[i];
					}
				}
				return null;
			}
   		}

		#endregion

		#region WebHeaderParameter

		public class WebHeaderParameter
		{
			private string name;
			private string value;
  	
			/// <summary>
			/// Splits only at the first '=', so "a=b=c" gives name a and value "b=c". Without '=',
			/// Value stays null.
			/// </summary>
			public WebHeaderParameter(string parameter)
			{
				int position = parameter.IndexOf('=');
				if (position < 0)
				{
					name = parameter.Trim();
				}
				else
				{
					name = parameter.Substring(0, position).Trim();
					value = parameter.Substring(position + 1).Trim();
				}
			}

			#region Read-Write-Only Properties

			public string Name
			{
				get
				{
					return name;
				}
			}

			public string Value
			{
				get
				{
					return value;
				}
			}

			#endregion

			/// <summary>
			/// A null Value converts to 0. Text such as "8000-8001" throws FormatException.
			/// </summary>
			public int ToInt32()
			{
				return Convert.ToInt32(value);
			}
		}

		#endregion
	}
}
