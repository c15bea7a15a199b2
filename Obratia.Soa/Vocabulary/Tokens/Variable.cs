/*
 * A token for the value of a bound variable, carrying a GuidField condition. BindableTypes lists
 * the five TypeCodes accepted for binding.
 */
using System;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary.Tokens
{
    public class Variable : Token, IBindableValue
    {
        private GuidField condition;

        public Variable() : this(null) { }

        public Variable( ITokenFormatProvider formatProvider ) : base( formatProvider ) { }
     
        [XmlIgnore]
        static public TypeCode[] BindableTypes
        {
            get
            {
                // A new array is returned on each read, so a caller cannot change the list that
                // others see.
                return new TypeCode[]
                {
                    TypeCode.Boolean,
                    TypeCode.Int32,
                    TypeCode.Int64,
                    TypeCode.Double,
                    TypeCode.String
                };
            }
        }

        [XmlIgnore]
        public override string ToolTipString
        {
            get
            {
                return "This token represents the value of a bound variable";
            }
        }

        public bool Bindable
        {
            get
            {
                return true;
            }
        }
        
        [XmlElement( Namespace = "urn:obratia.net:soa:core" )]
        public GuidField Condition
        {
            get { return condition; }
            set { 
                // GuidField == compares Guid values, so assigning another instance with the same
                // Guid keeps the current one and raises no notification.
                if( condition == value ) return;
                condition = value;
                OnPropertyChanged("Condition");
            }
        }
    }
}
