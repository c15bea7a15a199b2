/*
 * Defines a value-conversion exception and Constraint, a Value that takes its type from a parent
 * Value. Constraint forwards ValueType and ValueTypeString to its parent. It keeps its own cached
 * value, loaded through GetValue and stored through SetValue.
 */
using System;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    [Serializable]
    public class UnsupportedValueConversionException : ApplicationException
    {
        public UnsupportedValueConversionException()
        {
        }

        public UnsupportedValueConversionException( string message )
            : base( message )
        {
        }
    }

    [Serializable]
    [System.Runtime.Serialization.DataContract( Namespace = "http://Obratia.Vantage.Sdk/2010/07" )]
    [System.Runtime.Serialization.KnownType( typeof( Value ) )]
    public class Constraint : Value
    {
        private Value parent;

        public Constraint()
        {
        }

        /// <summary>
        /// Parent must be set before ValueType or ValueTypeString is used, because both dereference
        /// it.
        /// </summary>
        public Constraint( Value parent )
        {
            this.parent = parent;
        }

        [XmlIgnore]
        public Value Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

        [XmlIgnore]
        public override Type ValueType
        {
            // Reads and writes both go to the parent, so setting the type here changes the
            // parent's type for everything that shares it.
            get
            {
                return parent.ValueType;
            }
            set
            {
                parent.ValueType = value;
            }
        }

        [XmlIgnore]
        public override string ValueTypeString
        {
            get
            {
                return parent.ValueTypeString;
            }
        }

        /// <summary>
        /// A read fills the inherited cache from GetValue only while the cache is null, so a stored
        /// null is fetched again on every read. A write updates the cache first and then passes the
        /// value to SetValue.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public virtual object Value
        {
            get
            {
                if( value == null )
                {
                    value = GetValue();
                }
                return value;
            }
            set
            {
                this.value = value;
                SetValue( value );
            }
        }
    }
}
