/*
 * Parses SDP text into one session section followed by media sections, each an ordered list of
 * typed records. SdpDocument.Read walks the text line by line and splits each "x=value" line into
 * a record type, taken from the first character, and the text after the equals sign. Records go to
 * the session section until the first media line. Each media line opens a new SdpMediaSection that
 * receives that line and every record after it. SdpSection and SdpRecord then look up attribute
 * records by name, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.IO;


namespace Obratia.Soa.Net
{
    public class SdpRecord
    {
        private SdpRecordType type;
        private string value;

        public SdpRecord(SdpRecordType type, string value)
        {
            this.type = type;
            this.value = value;
        }
		
		public SdpRecordType Type
		{
			get
			{
				return type;
			}
		}
           
        public string Value
        {
            get
            {
                return value;
            }
        }
        
		/// <summary>
		/// The attribute name is the text before the first colon, or the whole value when there is
		/// no colon, so "rtpmap:96 H264/90000" matches "rtpmap". Records that are not attributes
		/// never match.
		/// </summary>
		public bool IsAttribute(string name)
		{
			if (type != SdpRecordType.Attribute)
			{
				return false;
			}
			string attribute = this.value;
			int i = value.IndexOf(':');
			if (i > 0)
			{
				attribute = value.Substring(0, i);
			}
			return name.Equals(attribute, StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Returns the text after the first colon, an empty string for a flag attribute with no
		/// colon, and null for records that are not attributes.
		/// </summary>
		public string GetAttributeValue()
		{
      		if (type != SdpRecordType.Attribute)
			{
				return null;
			}
			int i = value.IndexOf(':');
			if (i < 0)
			{
				return string.Empty;
			}
			return value.Substring(i + 1);
		}

		/// <summary>
		/// The argument is the fallback, returned for records that are not attributes or for values
		/// with no colon. Otherwise the text after the colon is converted, so "framerate:25" gives
		/// 25, and non-numeric text throws FormatException.
		/// </summary>
		public int GetAttributeValueAsInt(int value)
		{
      		if (type != SdpRecordType.Attribute)
			{
				return value;
			}
			int i = this.value.IndexOf(':');
			if (i < 0)
			{
				return value;
			}
			return Convert.ToInt32(this.value.Substring(i + 1));
		}
    }
    
    /// <summary>
    /// The lookups below scan the records from the start. With duplicate attributes, GetAttribute
    /// and GetAttributeValue return the first match, while GetAttributes returns every match in
    /// order.
    /// </summary>
    public class SdpSection
    {
        private List<SdpRecord> records = new List<SdpRecord>();

        public SdpSection()
        {
        }

        #region Read-Write-Only Properties

		public int RecordCount
		{
			get
			{
				return records.Count;
			}
		}

		public SdpRecord this[int index]
		{
			get
			{
                return records[index];
			}
		}

        #endregion

        public void Add(SdpRecord record)
        {
            records.Add(record);
        }

        public void Add(SdpRecordType type, string value)
        {
            records.Add(new SdpRecord(type, value));
        }

		public SdpRecord GetAttribute(string name)
		{
			foreach (SdpRecord record in records)
			{
				if (record.IsAttribute(name))
				{
					return record;
				}
			}
			return null;
		}
		
		public List<SdpRecord> GetAttributes(string name)
		{
			List<SdpRecord> list = new List<SdpRecord>();
			foreach (SdpRecord record in records)
			{
				if (record.IsAttribute(name))
				{
					list.Add(record);
				}
			}
			return list;
		}

		public string GetAttributeValue(string name)
		{
			for (int i = 0; i < records.Count; i++)
			{
				if (records[i].IsAttribute(name))
				{
					return records[i].GetAttributeValue();
				}
			}
			return null;
		}
	}

    public class SdpMediaSection : SdpSection
    {
        private string type;
        private int port = -1;
        private string protocol;
        private string formats;
        

		/// <summary>
		/// Splits a trimmed media value on spaces into type, port, protocol and formats. For
		/// example, "video 0 RTP/AVP 96 97" gives type video, port 0, protocol RTP/AVP and formats
		/// "96 97". Missing trailing fields leave port at -1 and protocol or formats null. A
		/// non-numeric port throws FormatException.
		/// </summary>
		public SdpMediaSection(string value)
    	{
    		value = value.Trim();
    		int i = value.IndexOf(' ');
			if (i > 0)
			{
				type = value.Substring(0, i);
				string rest = value.Substring(i + 1);
				i = rest.IndexOf(' ');
				if (i > 0)
				{
					port = Convert.ToInt32(rest.Substring(0, i));
					string one = rest.Substring(i + 1);
					i = one.IndexOf(' ');
					if (i > 0)
					{
						protocol = one.Substring(0, i);
						formats = one.Substring(i + 1);
					}
					else
					{
						protocol = one;
					}
				}
				else
				{
					port = Convert.ToInt32(rest);
				}
			}
			else
			{
				type = value;
			}
		}

		public string Type
		{
			get
			{
				return type;
			}
		}
		
		public bool IsMediaType(string type)
		{
			return this.type.Equals(type, StringComparison.InvariantCultureIgnoreCase);
		}
	}
    
    public class SdpDocument
    {
        private SdpSection session;
        private List<SdpMediaSection> media = new List<SdpMediaSection>();
        
        public SdpDocument()
        {
        }

		#region Read-Only Properties

		public SdpSection Session
		{
			get
			{
				return session;
			}
		}

		public int MediaCount
		{
			get
			{
				return media.Count;
			}
		}

		public SdpMediaSection this[int index]
		{
			get
			{
                return media[index];
			}
		}

		#endregion

		/// <summary>
		/// Compares the enum value's name with each section's type, ignoring case, and returns the
		/// first match, or null when none matches.
		/// </summary>
		public SdpMediaSection GetMediaSection(SdpMediaType type)
		{
			for (int i = 0; i < media.Count; i++)
			{
				if (media[i].Type.Equals(type.ToString(), StringComparison.InvariantCultureIgnoreCase))
				{
					return media[i];
				}
			}
			return null;
		}
       
		/// <summary>
		/// StreamReader decodes the bytes as UTF-8 unless a byte-order mark selects another
		/// encoding.
		/// </summary>
		public void Read(byte[] buffer)
		{
            MemoryStream ms = new MemoryStream(buffer);
            StreamReader sr = new StreamReader(ms);
            Read(sr);
		}
		
		/// <summary>
		/// Each call starts a fresh session section but appends to the existing media list, so
		/// reading twice into one document keeps the media sections from both reads.
		/// </summary>
		public void Read(StreamReader reader)
		{
			session = new SdpSection();
			SdpSection section = session;
		  	for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
			{
				// Blank lines are skipped. Any other line shorter than two characters, or without
				// '=' as its second character, throws FormatException.
				if (line.Length == 0)
				{
					continue;
				}
				if (line.Length < 2 || line[1] != '=')
				{
					throw new FormatException();
				}
                // The raw first character is cast to SdpRecordType, so the enum values are
                // character codes. A letter with no named member still casts without error.
                SdpRecordType type = (SdpRecordType)line[0];
                string value = line.Substring(2);
                if (type == SdpRecordType.Media)
                {
                    SdpMediaSection next = new SdpMediaSection(value);
                    media.Add(next);
                    section = next;
                }
                // This runs after the switch above, so an m= line becomes the first record of its
                // own media section and the session section never holds it.
                section.Add(type, value);
			}
		}
	}
}
