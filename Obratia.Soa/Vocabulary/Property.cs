/*
 * A typed value whose identity is a Guid: Equals, the == and != operators and GetHashCode all
 * compare Identifier only, ignoring type, value and condition. The declared type is kept twice, as
 * a Type and as a TypeCode. The TypeCode is what gets serialized, and the Type is rebuilt from it
 * lazily through Value.TypeCodeToType. Most setters return early when nothing changes and
 * otherwise raise OnPropertyChanged with the property's name.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Xml.Serialization;


namespace Obratia.Soa.Vocabulary
{
    [Serializable]
    [DataContract(Namespace = NamespaceUris.Message)]
    [KnownType(typeof(TypeCode))]
    public class Property : Value, IBindableValue
    {
        protected Guid identifier;
        protected Type type;
        protected TypeCode code;
        private Boolean bindable;
        private GuidField condition;

        /// <summary>
        /// The object casts keep the null checks from calling this operator again.
        /// </summary>
        public static bool operator ==(Property a, Property b)
        {
            // If both are null, return true.
            if ((object) a == null && (object) b == null)
            {
                return true;
            }

            // If one is null, but not both, return false.
            if ((object) a == null || (object) b == null)
            {
                return false;
            }

            return a.Identifier.Equals(b.Identifier);
        }

        public static bool operator !=(Property a, Property b)
        {
            // If both are null, return false.
            if ((object) a == null && (object) b == null)
            {
                return false;
            }

            // If one is null, but not both, return true.
            if ((object) a == null || (object) b == null)
            {
                return true;
            }

            bool equals = a.Identifier.Equals(b.Identifier);
            return !equals;
        }

        /// <summary>
        /// A fresh Guid is issued, and the type stays unknown with code TypeCode.Empty until
        /// TypeCode or ValueType is set.
        /// </summary>
        public Property()
        {
            identifier = System.Guid.NewGuid();
            type = null;
            code = TypeCode.Empty;
        }

        public Property(Guid identifier, Type type)
        {
            this.identifier = identifier;
            this.type = type;
            this.code = Obratia.Soa.Vocabulary.Value.TypeToTypeCode(type);
        }

        public Property(Guid identifier, Type type, bool bindable)
        {
            this.identifier = identifier;
            this.type = type;
            this.code = Obratia.Soa.Vocabulary.Value.TypeToTypeCode(type);
            this.bindable = bindable;
        }

        [XmlAttribute("type", Namespace = NamespaceUris.Core)]
        [DataMember]
        public virtual TypeCode TypeCode
        {
            get
            {
                return code;
            }

            // Clearing type forces ValueType to rebuild it from the new code on its next read,
            // which keeps the two forms in step.
            set
            {
                if (this.code == value)
                    return;

                this.type = null;
                this.code = value;
                OnPropertyChanged("TypeCode");
            }
        }

        [DataMember]
        [XmlAttribute("identifier", Namespace = NamespaceUris.Core)]
        public Guid Identifier
        {
            get { return identifier; }
            // Changing the identifier changes GetHashCode and equality, so a Property must not be
            // re-identified while it sits in a hashed collection.
            set 
            {
                if (identifier.Equals(value))
                    return;

                identifier = value;
                OnPropertyChanged("Identifier");
            }
        }

        [XmlIgnore]
        public override Type ValueType
        {
            get
            {
                if (this.type == null)
                    this.type = Obratia.Soa.Vocabulary.Value.TypeCodeToType(this.code);
                return this.type;
            }

            // Sets both forms at once, recomputing the code from the new type through
            // Value.TypeToTypeCode.
            set
            {
                if (this.type == value)
                    return;

                this.type = value;
                this.code = Obratia.Soa.Vocabulary.Value.TypeToTypeCode(this.type);
                OnPropertyChanged("ValueType");
            }
        }

        [XmlIgnore]
        public override string ValueTypeString
        {
            get
            {
                // Turns the enum into its name through the TypeCode converter, so TypeCode.Int32
                // yields "Int32".
                TypeConverter converter = TypeDescriptor.GetConverter(typeof (TypeCode));
                return converter.ConvertToString(this.code);
            }
        }

        [XmlIgnore]
        public virtual Object Value
        {
            // While the cached value is null, every read calls GetValue again.
            get
            {
                if (this.value == null)
                    this.value = GetValue();

                return this.value;
            }

            set 
            {
                // An equal value is ignored; otherwise the value is cached, passed to SetValue and
                // announced. Assigning null always goes through, because the check needs a
                // non-null current value.
                if (this.value != null && this.value.Equals(value))
                    return;

                this.value = value;
                SetValue(value);
                OnPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Neither serializer writes this property itself; XML carries the flag through
        /// BindableValue.
        /// </summary>
        [XmlIgnore]
        public Boolean Bindable
        {
            get { return bindable; }
            set 
            {
                if (this.bindable == value)
                    return;

                this.bindable = value;
                OnPropertyChanged("Bindable");
            }
        }

        [XmlAttribute("bindable", Namespace=NamespaceUris.Core)]
        public string BindableValue
        {
            // Returns "True" when set and null otherwise, so a false flag leaves the bindable
            // attribute out of the XML.
            get
            {
                if (bindable)
                    return Convert.ToString(bindable);
                else
                    return null;
            }
            // A missing attribute gives Convert.ToBoolean a null string and so false, and text it
            // cannot parse also ends as false. This path sets the field directly and raises no
            // change notice.
            set
            {
                try
                {
                    bindable = Convert.ToBoolean(value);                    
                }
                catch (Exception)
                {
                    bindable = false;
                }
            }
        }



        /// <summary>
        /// Written as an XML element but has no DataMember, so the data-contract form omits it.
        /// </summary>
        [XmlElement(Namespace = NamespaceUris.Core)]
        public GuidField Condition
        {
            get { return condition; }
            set 
            {
                if (this.condition == value)
                    return;

                this.condition = value;
                OnPropertyChanged("Condition");
            }
        }

        public override int GetHashCode()
        {
            return identifier.GetHashCode();
        }


        /// <summary>
        /// A Guid is compared with Identifier directly, so a Property equals its own Guid; any
        /// other object falls back to the base comparison.
        /// </summary>
        public override bool Equals(Object other)
        {
            if (other is Guid)
            {
                return this.identifier.Equals((Guid)other);
            }
            else if (other is Property)
            {
                return this.identifier.Equals(((Property)other).Identifier);
            }
            else
            {
                return base.Equals(other);
            }
        }

    }
}
