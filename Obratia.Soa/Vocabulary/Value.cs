using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net.Mail;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Obratia.Soa.Xml;

namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// A typed value kept as invariant text (ValueString), which is what XML and data contracts
    /// carry. Subclasses cache the typed object in the value field and give the type.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://Obratia.Vantage.Sdk/2010/07")]
    public abstract class Value : Element
    {
        /// <summary>
        /// The CLR type of each type code. WPF's Color is named by text so that this table also
        /// loads where PresentationCore does not; there it has no type.
        /// </summary>
        private static readonly Dictionary<TypeCode, Type> types = new Dictionary<TypeCode, Type>
        {
            { TypeCode.Boolean, typeof(bool) },
            { TypeCode.Char, typeof(char) },
            { TypeCode.SByte, typeof(sbyte) },
            { TypeCode.Byte, typeof(byte) },
            { TypeCode.ByteArray, typeof(byte[]) },
            { TypeCode.Int16, typeof(short) },
            { TypeCode.UInt16, typeof(ushort) },
            { TypeCode.Int32, typeof(int) },
            { TypeCode.UInt32, typeof(uint) },
            { TypeCode.Int64, typeof(long) },
            { TypeCode.UInt64, typeof(ulong) },
            { TypeCode.Single, typeof(float) },
            { TypeCode.Double, typeof(double) },
            { TypeCode.Decimal, typeof(decimal) },
            { TypeCode.DateTime, typeof(DateTime) },
            { TypeCode.Guid, typeof(Guid) },
            { TypeCode.String, typeof(string) },
            { TypeCode.Uri, typeof(Uri) },
            { TypeCode.Color, Type.GetType("System.Windows.Media.Color, PresentationCore, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35") },
            { TypeCode.Image, typeof(Image) },
            { TypeCode.TimeSpan, typeof(TimeSpan) },
            { TypeCode.TimeCode, typeof(Obratia.Soa.Media.TimeCode) },
            { TypeCode.MailAddressCollection, typeof(MailAddressCollection) },
            { TypeCode.Complex, typeof(Complex) },
            { TypeCode.Priority, typeof(Priority) },
        };

        protected object value;

        private string valueString;

        public static Type TypeCodeToType(TypeCode code)
        {
            Type type;
            types.TryGetValue(code, out type);
            return type;
        }

        /// <summary>
        /// A null type is Empty; a type with no code throws.
        /// </summary>
        public static TypeCode TypeToTypeCode(Type type)
        {
            if (type == null)
            {
                return TypeCode.Empty;
            }
            foreach (KeyValuePair<TypeCode, Type> pair in types)
            {
                if (pair.Value != null && pair.Value.IsAssignableFrom(type))
                {
                    return pair.Key;
                }
            }
            throw new UnsupportedValueConversionException(type.FullName);
        }

        [XmlIgnore]
        public abstract Type ValueType { get; set; }

        [XmlIgnore]
        public abstract string ValueTypeString { get; }

        [DataMember]
        [XmlText]
        public string ValueString
        {
            get { return valueString; }
            set
            {
                if (valueString == value)
                {
                    return;
                }
                valueString = value;
                // The cached object is read again from the new text.
                this.value = null;
                OnPropertyChanged("ValueString");
            }
        }

        [XmlIgnore]
        public bool HasValue
        {
            get { return !string.IsNullOrEmpty(valueString); }
        }

        /// <summary>
        /// Stores the value as text, written by the converter of its own type.
        /// </summary>
        public void SetValue(object value)
        {
            valueString = ToText(value);
            OnPropertyChanged("ValueString");
        }

        /// <summary>
        /// Reads the text as a ValueType object; null when there is no text.
        /// </summary>
        public object GetValue()
        {
            Type type = ValueType;
            if (valueString == null || type == null)
            {
                return null;
            }
            if (type == typeof(byte[]))
            {
                return Convert.FromBase64String(valueString);
            }
            if (typeof(Image).IsAssignableFrom(type))
            {
                return new ImageConverter().ConvertFrom(Convert.FromBase64String(valueString));
            }
            if (typeof(Value).IsAssignableFrom(type))
            {
                return new XmlSerializer(type, NamespaceUris.Core).Deserialize(new StringReader(valueString));
            }
            if (type == typeof(MailAddressCollection))
            {
                MailAddressCollection addresses = new MailAddressCollection();
                if (valueString.Length > 0)
                {
                    addresses.Add(valueString);
                }
                return addresses;
            }
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(valueString);
        }

        private static string ToText(object value)
        {
            if (value == null)
            {
                return null;
            }
            if (value is byte[])
            {
                return Convert.ToBase64String((byte[])value);
            }
            if (value is Image)
            {
                return Convert.ToBase64String((byte[])new ImageConverter().ConvertTo(value, typeof(byte[])));
            }
            if (value is Value)
            {
                // Written without indentation, so no whitespace is read back as text.
                StringWriter text = new StringWriter();
                new XmlSerializer(value.GetType(), NamespaceUris.Core).Serialize(new XmlTextFragmentWriter(text), value);
                return text.ToString();
            }
            if (value is MailAddressCollection)
            {
                return value.ToString();
            }
            return TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
        }
    }
}
