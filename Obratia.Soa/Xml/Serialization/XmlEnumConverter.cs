/*
 * Converts enum values to and from text, using XmlEnumAttribute names where present and member
 * names otherwise. Parse and ToString build a converter for the given type on each call and
 * convert with the invariant culture. ConvertFrom matches either name form ignoring case, and
 * ConvertTo prefers the XML name. TokenFormatStringAttribute derives from XmlEnumAttribute, so
 * TokenFormat members marked with it convert through their friendly name.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Xml.Serialization;

namespace Obratia.Soa.Xml.Serialization
{
    /// <summary>
    /// Used to convert enumerations to and from 
    /// their xml attribute counterparts
    /// </summary>
    public class XmlEnumConverter : EnumConverter
    {
        /************************************************************/
        public static object Parse( Type type, string text )
        {
            XmlEnumConverter converter = new XmlEnumConverter( type );
            return converter.ConvertFromInvariantString( text );
        }
        /************************************************************/
        public static string ToString( Type type, object value )
        {
            XmlEnumConverter converter = new XmlEnumConverter( type );
            return converter.ConvertToInvariantString( value );
        }
        /************************************************************/
        public XmlEnumConverter( Type type )
            : base( type )
        {
        }
        /************************************************************/
        public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
        {
            // Non-string input skips the search and goes straight to the base EnumConverter.
            if( value is string )
            {
                string stringValue = value as string;

                // GetValues and GetNames are both ordered by underlying value, so index i pairs
                // each name with its value.
                Array values = Enum.GetValues( EnumType );
                string[] names = Enum.GetNames( EnumType );

                // Members are tried in that order, and the first match by member name or XML name
                // wins.
                for( int i = 0; i < names.Length; i++ )
                {
                    if( string.Compare( stringValue, names[i], StringComparison.InvariantCultureIgnoreCase ) == 0 )
                    {
                        return values.GetValue( i );
                    }

                    // Search for the xml name attribute
                    FieldInfo fi = EnumType.GetField( names[i] );
                    // The lookup also finds derived attributes such as TokenFormatStringAttribute.
                    object[] attributes = fi.GetCustomAttributes( typeof( XmlEnumAttribute ), false );
                    if( attributes.Length > 0 )
                    {
                        XmlEnumAttribute xmlEnumAttribute = attributes[0] as XmlEnumAttribute;
                        if( string.Compare( stringValue, xmlEnumAttribute.Name, StringComparison.InvariantCultureIgnoreCase ) == 0 )
                        {
                            return values.GetValue( i );
                        }
                    }
                    
                }

            }

            // We didn't find it here, just call the base converter
            return base.ConvertFrom( context, culture, value );
        }
        /************************************************************/
        public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type target )
        {
            // The target type and culture are not consulted, and the result is always a string.
            // The value must be a defined member, because Enum.GetName returns null otherwise and
            // GetField then throws.
            string enumName = Enum.GetName( EnumType, value );
            FieldInfo fi = EnumType.GetField( enumName );
            object[] attributes = fi.GetCustomAttributes( typeof( XmlEnumAttribute ), false );
            if( attributes.Length > 0 )
            {
                XmlEnumAttribute xmlEnumAttribute = attributes[0] as XmlEnumAttribute;
                return xmlEnumAttribute.Name;
            }

            return enumName;
        }
        /************************************************************/
    }
}
