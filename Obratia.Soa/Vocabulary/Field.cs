/*
 * Typed value holders built on Value, with equality operators based on the held value. Field<T>
 * reports typeof(T) as a fixed value type and caches its value in the inherited field. The cache
 * is filled from GetValue on first read, and writes go through SetValue. GuidField and UriField
 * redefine == and != for their own types. Their Equals overrides route to those operators when the
 * argument has the same type and fall back to base Equals otherwise.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    [Serializable]
    [System.Runtime.Serialization.DataContract( Namespace = "http://Obratia.Vantage.Sdk/2010/07" )]
    public class Field<T> : Value
    {
        /// <summary>
        /// Null checks go through object casts so the operator does not call itself. Two fields
        /// match when their value types agree and their values are both null or Equals returns
        /// true. For example, two separate Field&lt;string&gt; instances holding "a" compare equal.
        /// </summary>
        public static bool operator ==( Field<T> a, Field<T> b )
        {
            if( (object)a == null && (object)b == null ) return true;
            if( (object)a == null || (object)b == null ) return false;
            if( a.ValueType != b.ValueType ) return false;
            if( a.Value == null && b.Value == null ) return true;
            if( a.Value == null || b.Value == null ) return false;
            return a.Value.Equals( b.Value );
        }

        public static bool operator !=( Field<T> a, Field<T> b )
        {
            if( (object)a == null && (object)b == null ) return false;
            if( (object)a == null || (object)b == null ) return true;
            if( a.ValueType != b.ValueType ) return false;
            if( a.Value == null && b.Value == null ) return false;
            if( a.Value == null || b.Value == null ) return true;
            return !a.Value.Equals( b.Value );
        }

        public Field()
        {
        }

        /// <summary>
        /// Fills the cache and calls SetValue, so later reads return this value without calling
        /// GetValue.
        /// </summary>
        public Field( T value )
        {
            this.value = value;
            SetValue( value );
        }

        [XmlIgnore]
        public override Type ValueType
        {
            get
            {
                return typeof( T );
            }
            // The type is fixed by T, and any assignment throws InvalidOperationException.
            set
            {
                throw new InvalidOperationException();
            }
        }

        [XmlIgnore]
        public override string ValueTypeString
        {
            get
            {
                Type type = typeof( T );
                string typeAsString = type.ToString();
                return typeAsString;
            }
        }

        /// <summary>
        /// A read fills the cache from GetValue only while the cache is null. For value types, a
        /// result that is still null throws InvalidOperationException instead of returning a
        /// default. For example, reading a Field&lt;int&gt; with nothing stored throws.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public T Value
        {
            get
            {
                if( value == null )
                {
                    value = GetValue();
                }
                if( value == null && typeof( T ).IsValueType )
                {
                    throw new InvalidOperationException();
                }
                return (T)value;
            }
            set
            {
                this.value = value;
                SetValue( value );
            }
        }

        /// <summary>
        /// Hashing and Equals defer to Value, so the == operators are not used here.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals( object obj )
        {
            return base.Equals( obj );
        }
    }

    [Serializable]
    public class GuidField : Field<Guid>
    {
        public GuidField()
        {
        }

        public GuidField( Guid value )
            : base( value )
        {
        }
        
        /// <summary>
        /// Compares only the two Guid values, with no type check. Reading Value on an unset
        /// GuidField throws, as Field&lt;T&gt;.Value requires.
        /// </summary>
        public static bool operator ==( GuidField a, GuidField b )
        {
            if( (object)a == null && (object)b == null ) return true;
            if( (object)a == null || (object)b == null ) return false;
            return a.Value == b.Value;
        }

        public static bool operator !=( GuidField a, GuidField b )
        {
            if( (object)a == null && (object)b == null ) return false;
            if( (object)a == null || (object)b == null ) return true;
            return a.Value != b.Value;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Only another GuidField goes through ==, and every other object falls back to base
        /// Equals.
        /// </summary>
        public override bool Equals( object obj )
        {
            if( obj is GuidField )
                return this == (GuidField)obj;
            return base.Equals( obj );
        }
    }

    [Serializable]
    [System.Runtime.Serialization.DataContract( Namespace = "http://Obratia.Vantage.Sdk/2010/07" )]
    [System.Runtime.Serialization.KnownType( typeof( BindableField<Uri> ) ) ]
    public class UriField : BindableField<Uri>
    {
        public UriField() : base() { }
        public UriField( Uri value ) : base( value ) { }

        /// <summary>
        /// Two UriFields are equal when their Condition values match and the URI strings match
        /// ignoring case. For example, two URIs that differ only in letter case compare equal.
        /// </summary>
        public static bool operator ==( UriField a, UriField b )
        {
            if( (object)a == null && (object)b == null ) return true;
            if( (object)a == null || (object)b == null ) return false;
            if( a.Condition != b.Condition ) return false;
            if( a.Value == null && b.Value == null ) return true;
            if( a.Value == null || b.Value == null ) return false;
            return string.Compare( a.Value.ToString(), b.Value.ToString(), true ) == 0;
        }

        public static bool operator !=( UriField a, UriField b )
        {
            if( (object)a == null && (object)b == null ) return false;
            if( (object)a == null || (object)b == null ) return true;
            if( a.Condition != b.Condition ) return true;
            if( a.Value == null && b.Value == null ) return false;
            if( a.Value == null || b.Value == null ) return true;
            return !( string.Compare( a.Value.ToString(), b.Value.ToString(), true ) == 0 );
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Only another UriField goes through the case-insensitive ==, and other objects use base
        /// Equals.
        /// </summary>
        public override bool Equals( object obj )
        {
            if( obj is UriField )
                return this == (UriField)obj;
            return base.Equals( obj );
        }
    }
}
