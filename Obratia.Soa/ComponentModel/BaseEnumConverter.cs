/*
 * Enum values and display names are converted both ways by reflection over the enum's public
 * static fields. ConvertFrom scans those fields for a matching NameAttribute and returns that
 * field's value. ConvertTo finds the member name for the value and returns its NameAttribute name.
 * When no attribute applies, both hand the call to EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Obratia.Soa.ComponentModel
{
    /// <summary>
    /// Converts enumerations to and from the names given by their NameAttribute; members without
    /// one are converted as plain enum names.
    /// </summary>
    public class BaseEnumConverter : EnumConverter
    {
        public BaseEnumConverter( Type type )
            : base( type )
        {
        }

        public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value )
        {
            // Display names are matched ignoring case; anything else goes to the enum converter.
            string text = value as string;
            if( text != null )
            {
                // Fields are tried in the order reflection lists them, and the first match is
                // returned, so two members with the same display name resolve to whichever comes
                // first.
                foreach( FieldInfo field in EnumType.GetFields( BindingFlags.Public | BindingFlags.Static ) )
                {
                    NameAttribute name = (NameAttribute)Attribute.GetCustomAttribute( field, typeof( NameAttribute ) );
                    if( name != null && string.Compare( text, name.Name, StringComparison.OrdinalIgnoreCase ) == 0 )
                    {
                        return field.GetValue( null );
                    }
                }
            }
            return base.ConvertFrom( context, culture, value );
        }

        public override object ConvertTo( ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType )
        {
            // The type check is exact, so integers or values of another enum type go straight to
            // the base converter.
            if( destinationType == typeof( string ) && value != null && value.GetType() == EnumType )
            {
                string member = Enum.GetName( EnumType, value );
                // GetName gives null for a value with no single member, such as a combination of
                // flags, and the base converter formats that value instead.
                if( member != null )
                {
                    NameAttribute name = (NameAttribute)Attribute.GetCustomAttribute( EnumType.GetField( member ), typeof( NameAttribute ) );
                    if( name != null )
                    {
                        return name.Name;
                    }
                }
            }
            return base.ConvertTo( context, culture, value, destinationType );
        }
    }
}
