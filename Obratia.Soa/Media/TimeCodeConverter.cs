/*
 * Converts between strings and TimeCode values so that component-model tooling can edit them as
 * text. ConvertFrom parses a string with TimeCode.Parse, and ConvertTo formats a TimeCode with
 * ToString. String is the only type supported in either direction. Unsupported inputs return null
 * rather than throwing. Standard values, sub-properties and instance creation are all reported as
 * unsupported.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Obratia.Soa.Media
{
    public class TimeCodeConverter : System.ComponentModel.TypeConverter
    {
        public TimeCodeConverter()
        {
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type type)
        {
            // Only an exact string type is accepted as a source; every other type reports false.
            if (type.Equals(typeof(System.String)))
            {
                return true;
            }
            return false;
        }
        
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Any non-string value yields null instead of falling back to the base converter,
            // which would throw NotSupportedException.
            if (value is System.String)
            {
                return TimeCode.Parse((String)value);
            }
            return null;
        }
        
        public override bool CanConvertTo(ITypeDescriptorContext context, Type type)
        {
            if (type.Equals(typeof(System.String)))
            {
                return true;
            }
            return false;
        }
        
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type type)
        {
            // Any target type other than string yields null.
            if (!type.Equals(typeof(System.String)))
            {
                return null;
            }
            
            // The as-cast yields null for values that are not TimeCode, so those also return null
            // and are never formatted.
            TimeCode timecode = value as TimeCode;
            if (timecode == null)
            {
                return null;
            }

            return timecode.ToString();
        }
        
        /// <summary>
        /// Each override from here on reports the feature as unsupported. GetStandardValues and
        /// GetProperties return null to match their false flags.
        /// </summary>
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return false;
        }
        
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return false;
        }
        
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return false;
        }
        
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return null;
        }
        
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return false;
        }
        
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            return null;
        }
    }
}
