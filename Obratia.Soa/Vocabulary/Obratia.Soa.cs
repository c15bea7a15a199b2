/*
 * Models the vocabulary's configurable parameters, typed bindable values, wildcard patterns and
 * conditions, plus a few marker attributes and list types. Parameter keeps display metadata and
 * Constraint objects for default, minimum, maximum, increment and options, and each Constraint
 * adopts the parameter as its Parent. String shim properties mirror the typed settings so the XML
 * serializer can read and write them. The nested PropertyDescriptor and TypeConverter present one
 * parameter to System.ComponentModel and read its value and options from the live parameter on
 * each call. Pattern builds on BindableField<string> to match text against '|'-separated
 * wildcards, and Condition pairs a value type with a ConditionValue that points back to it.
 */
namespace Obratia.Soa.Vocabulary {
    
    
    /// <summary>
    /// Most typed setters return early when nothing changes and otherwise raise OnPropertyChanged
    /// with the property's name, so listeners hear only real changes. The string setters compare
    /// case-insensitively, so changing only the letter case of Name, Description, Unit or
    /// EditorDetail is ignored. Among this class's own members, only Name, Description, Unit and
    /// CategoryValue are data members; everything else travels only through XML serialization.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://Obratia.Vantage.Sdk/2010/07")]
    public class Parameter : Obratia.Soa.Vocabulary.Property, Obratia.Soa.Vocabulary.ISoaBindablePropertyMap {
        
        /// <summary>
        /// Built on the first read of Descriptor and reused afterwards, so the attributes it
        /// carries are a snapshot taken at that moment.
        /// </summary>
        private Parameter.PropertyDescriptor descriptor;
        
        private string name;
        
        private string description;
        
        private string unit;
        
        /// <summary>
        /// Guid.Empty means no category is set; CategoryValue then writes no XML attribute.
        /// </summary>
        private System.Guid category;
        
        private Obratia.Soa.Vocabulary.EditorType editor;
        
        private string editorDetail;
        
        private bool @readonly;
        
        private bool exclusive;
        
        private bool password;
        
        /// <summary>
        /// Each of these constraints is either created with this parameter as owner or has its
        /// Parent pointed at this parameter when assigned.
        /// </summary>
        private Constraint @default;
        
        private Constraint minimum;
        
        private Constraint maximum;
        
        private Constraint step;
        
        /// <summary>
        /// AddOptionalValue replaces this with a new, longer array each time; the existing array is
        /// never grown in place.
        /// </summary>
        private Constraint[] options;
        
        private string map;
        
        /// <summary>
        /// Builds a Complex-valued parameter with three Complex options named Pass, Fail and
        /// Ignore, added in that order. Each option holds one int Property under its own fixed
        /// GUID, with values 2, 3 and 1. Pass is also the initial Value, and it is the same
        /// instance as the first option, not a copy. IsExclusive stays false, so the wrapped
        /// TypeConverter offers the three options as standard values without declaring them the
        /// only allowed values.
        /// </summary>
        public static Parameter CreateStateSelectionParameter(System.Guid identifier, string name, string description) {
            Parameter parameter = new Parameter(name, identifier, typeof(Complex));
            parameter.Description = description;
            
            Complex pass = new Complex();
            pass.Name = "Pass";
            Property processedParameter = new Property(new System.Guid("{DC0DE581-80C5-4d0d-B8DF-2DA8356637C0}"), typeof(int));
            processedParameter.Value = 2;
            pass.Properties.Add(processedParameter);
            
            parameter.Value = pass;
            parameter.AddOptionalValue(pass);
            
            Complex fail = new Complex();
            fail.Name = "Fail";
            processedParameter = new Property(new System.Guid("{EC4A53FF-20C9-4a4d-95D0-DC7352941D4D}"), typeof(int));
            processedParameter.Value = 3;
            fail.Properties.Add(processedParameter);
            
            parameter.AddOptionalValue(fail);
            
            Complex ignore = new Complex();
            ignore.Name = "Ignore";
            processedParameter = new Property(new System.Guid("{A6A8EEC8-47A0-4de5-81C4-4DF48EBA415A}"), typeof(int));
            processedParameter.Value = 1;
            ignore.Properties.Add(processedParameter);
            parameter.AddOptionalValue(ignore);
            
            return parameter;
        }
        
        /// <summary>
        /// The XML serializer needs this parameterless constructor and then fills the parameter
        /// through its public properties.
        /// </summary>
        public Parameter() {
        }
        
        public Parameter(System.Guid identifier, System.Type type) : 
                base(identifier, type) {
        }
        
        /// <summary>
        /// Only this overload sets the name; the other constructors leave Name null until it is
        /// assigned.
        /// </summary>
        public Parameter(string name, System.Guid identifier, System.Type type) : 
                base(identifier, type) {
            this.name = name;
        }
        
        public Parameter(System.Guid identifier, System.Type type, bool bindable) : 
                base(identifier, type, bindable) {
        }
        
        /// <summary>
        /// Built lazily through GetPropertyDescriptor and cached. Later changes to Description,
        /// Default, IsBrowsable or IsPassword therefore do not reach an existing descriptor's
        /// attributes. The descriptor's IsReadOnly, the value and the options, by contrast, are
        /// read from the parameter on every call.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Parameter.PropertyDescriptor Descriptor {
            get {
                if ((this.descriptor == null)) {
                    this.descriptor = this.GetPropertyDescriptor();
                }
                return this.descriptor;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlAttributeAttribute("name", Namespace="urn:obratia.net:soa:core")]
        public string Name {
            get {
                return this.name;
            }
            set {
                // The comparison ignores case, so going from "Speed" to "speed" counts as no
                // change: the old casing is kept and no notification fires. string.Compare treats
                // two nulls as equal, so assigning null over null is also a no-op.
                if ((string.Compare(this.name, value, true) == 0)) {
                    return;
                }
                this.name = value;
                this.OnPropertyChanged("Name");
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlAttributeAttribute("description", Namespace="urn:obratia.net:soa:core")]
        public string Description {
            get {
                return this.description;
            }
            set {
                if ((string.Compare(this.description, value, true) == 0)) {
                    return;
                }
                this.description = value;
                this.OnPropertyChanged("Description");
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlAttributeAttribute("unit", Namespace="urn:obratia.net:soa:core")]
        public string Unit {
            get {
                return this.unit;
            }
            set {
                if ((string.Compare(this.unit, value, true) == 0)) {
                    return;
                }
                this.unit = value;
                this.OnPropertyChanged("Unit");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.Guid Category {
            get {
                return this.category;
            }
            set {
                if ((this.category == value)) {
                    return;
                }
                this.category = value;
                this.OnPropertyChanged("Category");
            }
        }
        
        /// <summary>
        /// String form of Category, used by both serializers. The getter returns null for
        /// Guid.Empty so the XmlSerializer omits the attribute; any other GUID is written by
        /// XmlConvert in the usual hyphenated form.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlAttributeAttribute("category", Namespace="urn:obratia.net:soa:core")]
        public string CategoryValue {
            get {
                if ((this.category == System.Guid.Empty)) {
                    return null;
                }
                return System.Xml.XmlConvert.ToString(this.category);
            }
            // Writes the field directly, so unlike Category this raises no change notification. An
            // empty string maps to Guid.Empty. Text that XmlConvert cannot parse also falls back
            // to Guid.Empty instead of throwing, so a malformed attribute quietly clears the
            // category.
            set {
                try {
                    if ((value == string.Empty)) {
                        this.category = System.Guid.Empty;
                    }
                    else {
                        this.category = System.Xml.XmlConvert.ToGuid(value);
                    }
                }
                catch (System.Exception ) {
                    this.category = System.Guid.Empty;
                }
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public Obratia.Soa.Vocabulary.EditorType Editor {
            get {
                return this.editor;
            }
            set {
                if ((this.editor == value)) {
                    return;
                }
                this.editor = value;
                this.OnPropertyChanged("Editor");
            }
        }
        
        /// <summary>
        /// Same shim pattern for Editor, converted through XmlEnumConverter. EditorType.Default is
        /// written as no attribute, and any text the converter rejects falls back to Default
        /// instead of failing the read.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("editor", Namespace="urn:obratia.net:soa:core")]
        public string EditorValue {
            get {
                if ((this.editor == Obratia.Soa.Vocabulary.EditorType.Default)) {
                    return null;
                }
                return Obratia.Soa.Xml.Serialization.XmlEnumConverter.ToString(typeof(Obratia.Soa.Vocabulary.EditorType), this.editor);
            }
            set {
                try {
                    this.editor = ((Obratia.Soa.Vocabulary.EditorType)(Obratia.Soa.Xml.Serialization.XmlEnumConverter.Parse(typeof(Obratia.Soa.Vocabulary.EditorType), value)));
                }
                catch (System.Exception ) {
                    this.editor = Obratia.Soa.Vocabulary.EditorType.Default;
                }
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("editordetail", Namespace="urn:obratia.net:soa:core")]
        public string EditorDetail {
            get {
                return this.editorDetail;
            }
            set {
                if ((string.Compare(this.editorDetail, value, true) == 0)) {
                    return;
                }
                this.editorDetail = value;
                this.OnPropertyChanged("EditorDetail");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsReadOnly {
            get {
                return this.@readonly;
            }
            set {
                if ((this.@readonly == value)) {
                    return;
                }
                this.@readonly = value;
                this.OnPropertyChanged("IsReadOnly");
            }
        }
        
        /// <summary>
        /// False is the default and is written as no attribute; true is written by XmlConvert as
        /// "true". Reading accepts what XmlConvert.ToBoolean accepts, such as "true", "false", "1"
        /// and "0", and any other text yields false.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("readonly", Namespace="urn:obratia.net:soa:core")]
        public string IsReadOnlyValue {
            get {
                if ((this.@readonly == false)) {
                    return null;
                }
                return System.Xml.XmlConvert.ToString(this.@readonly);
            }
            set {
                try {
                    this.@readonly = System.Xml.XmlConvert.ToBoolean(value);
                }
                catch (System.Exception ) {
                    this.@readonly = false;
                }
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsExclusive {
            get {
                return this.exclusive;
            }
            set {
                if ((this.exclusive == value)) {
                    return;
                }
                this.exclusive = value;
                this.OnPropertyChanged("IsExclusive");
            }
        }
        
        /// <summary>
        /// Same encoding as IsReadOnlyValue: false is written as no attribute, and unparsable text
        /// reads back as false.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("exclusive", Namespace="urn:obratia.net:soa:core")]
        public string IsExclusiveValue {
            get {
                if ((this.exclusive == false)) {
                    return null;
                }
                return System.Xml.XmlConvert.ToString(this.exclusive);
            }
            set {
                try {
                    this.exclusive = System.Xml.XmlConvert.ToBoolean(value);
                }
                catch (System.Exception ) {
                    this.exclusive = false;
                }
            }
        }
        
        /// <summary>
        /// Starts true, unlike the other flags. IsBrowsableValue therefore omits the attribute when
        /// the value is true, writes "false" only for hidden parameters, and restores true when
        /// parsing fails.
        /// </summary>
        private bool browsable = true;
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsBrowsable {
            get {
                return this.browsable;
            }
            set {
                if ((this.browsable == value)) {
                    return;
                }
                this.browsable = value;
                this.OnPropertyChanged("IsBrowsable");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("browsable", Namespace="urn:obratia.net:soa:core")]
        public string IsBrowsableValue {
            get {
                if ((this.browsable == true)) {
                    return null;
                }
                return System.Xml.XmlConvert.ToString(this.browsable);
            }
            set {
                try {
                    this.browsable = System.Xml.XmlConvert.ToBoolean(value);
                }
                catch (System.Exception ) {
                    this.browsable = true;
                }
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsPassword {
            get {
                return this.password;
            }
            set {
                if ((this.password == value)) {
                    return;
                }
                this.password = value;
                this.OnPropertyChanged("IsPassword");
            }
        }
        
        /// <summary>
        /// Same encoding as IsReadOnlyValue: false is written as no attribute, and unparsable text
        /// reads back as false.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("password", Namespace="urn:obratia.net:soa:core")]
        public string IsPasswordValue {
            get {
                if ((this.password == false)) {
                    return null;
                }
                return System.Xml.XmlConvert.ToString(this.password);
            }
            set {
                try {
                    this.password = System.Xml.XmlConvert.ToBoolean(value);
                }
                catch (System.Exception ) {
                    this.password = false;
                }
            }
        }
        
        /// <summary>
        /// Assigning a Constraint adopts it by pointing its Parent at this parameter. Reassigning
        /// the instance already held is a no-op, tested by reference.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Default", Namespace="urn:obratia.net:soa:core")]
        public Constraint Default {
            get {
                return this.@default;
            }
            set {
                if (((object)this.@default == (object)value)) {
                    return;
                }
                this.@default = value;
                this.@default.Parent = this;
                this.OnPropertyChanged("Default");
            }
        }
        
        /// <summary>
        /// Convenience wrapper over Default. It reads null when no constraint exists. On write it
        /// first creates a Constraint owned by this parameter if needed, then stores the value in
        /// it. The notification is raised as DefaultValue, not Default, even when a new constraint
        /// was just created.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public object DefaultValue {
            get {
                if ((this.@default == null)) {
                    return null;
                }
                return this.@default.Value;
            }
            set {
                if ((this.@default == null)) {
                    this.@default = new Constraint(this);
                }
                this.@default.Value = value;
                this.OnPropertyChanged("DefaultValue");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Minimum", Namespace="urn:obratia.net:soa:core")]
        public Constraint Minimum {
            get {
                return this.minimum;
            }
            set {
                if (((object)this.minimum == (object)value)) {
                    return;
                }
                this.minimum = value;
                this.minimum.Parent = this;
                this.OnPropertyChanged("Minimum");
            }
        }
        
        /// <summary>
        /// Same lazy-create pattern as DefaultValue, applied to the Minimum constraint.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public object MinimumValue {
            get {
                if ((this.minimum == null)) {
                    return null;
                }
                return this.minimum.Value;
            }
            set {
                if ((this.minimum == null)) {
                    this.minimum = new Constraint(this);
                }
                this.minimum.Value = value;
                this.OnPropertyChanged("MinimumValue");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Maximum", Namespace="urn:obratia.net:soa:core")]
        public Constraint Maximum {
            get {
                return this.maximum;
            }
            set {
                if (((object)this.maximum == (object)value)) {
                    return;
                }
                this.maximum = value;
                this.maximum.Parent = this;
                this.OnPropertyChanged("Maximum");
            }
        }
        
        /// <summary>
        /// Same lazy-create pattern as DefaultValue, applied to the Maximum constraint.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public object MaximumValue {
            get {
                if ((this.maximum == null)) {
                    return null;
                }
                return this.maximum.Value;
            }
            set {
                if ((this.maximum == null)) {
                    this.maximum = new Constraint(this);
                }
                this.maximum.Value = value;
                this.OnPropertyChanged("MaximumValue");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Increment", Namespace="urn:obratia.net:soa:core")]
        public Constraint Increment {
            get {
                return this.step;
            }
            set {
                if (((object)this.step == (object)value)) {
                    return;
                }
                this.step = value;
                this.step.Parent = this;
                this.OnPropertyChanged("Increment");
            }
        }
        
        /// <summary>
        /// Same lazy-create pattern as DefaultValue, applied to the Increment constraint held in
        /// step.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public object IncrementValue {
            get {
                if ((this.step == null)) {
                    return null;
                }
                return this.step.Value;
            }
            set {
                if ((this.step == null)) {
                    this.step = new Constraint(this);
                }
                this.step.Value = value;
                this.OnPropertyChanged("IncrementValue");
            }
        }
        
        /// <summary>
        /// Serialized as repeated Option elements. Assigning an array adopts every element as a
        /// child of this parameter, so every element must be non-null, because each one's Parent is
        /// set.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Option", Namespace="urn:obratia.net:soa:core")]
        public Constraint[] Options {
            get {
                return this.options;
            }
            set {
                this.options = value;
                if ((this.options == null)) {
                    return;
                }
                for (int i = 0; (i < this.options.Length); i = (i + 1)) {
                    Constraint constraint = this.options[i];
                    constraint.Parent = this;
                }
                this.OnPropertyChanged("Options");
            }
        }
        
        /// <summary>
        /// Appends one option: the current array is copied into a list, a new Constraint owned by
        /// this parameter and holding value is added, and a fresh array is stored. An array
        /// obtained earlier from Options therefore keeps its old length. Duplicates are not
        /// checked, so adding 5 twice gives two options that both hold 5. The new Constraint is
        /// returned so the caller can adjust it further.
        /// </summary>
        public Constraint AddOptionalValue(object value) {
            System.Collections.Generic.List<Constraint> options = new System.Collections.Generic.List<Constraint>();
            if ((this.options != null)) {
                options.AddRange(this.options);
            }
            Constraint option = new Constraint(this);
            option.Value = value;
            options.Add(option);
            this.options = options.ToArray();
            this.OnPropertyChanged("Options");
            return option;
        }
        
        /// <summary>
        /// Turns the parameter's settings into System.ComponentModel attributes. ReadOnly,
        /// Browsable and PasswordPropertyText are always present with the current flag values.
        /// Description is added only when a description is set, and DefaultValue only when a
        /// Default constraint exists, carrying its Value. For example, a read-only parameter with
        /// description "Gain" and no default yields four attributes.
        /// </summary>
        protected Parameter.PropertyDescriptor GetPropertyDescriptor() {
            System.Collections.Generic.List<System.Attribute> attributes = new System.Collections.Generic.List<System.Attribute>();
            attributes.Add(new System.ComponentModel.ReadOnlyAttribute(this.@readonly));
            attributes.Add(new System.ComponentModel.BrowsableAttribute(this.browsable));
            attributes.Add(new System.ComponentModel.PasswordPropertyTextAttribute(this.password));
            if ((this.description != null)) {
                attributes.Add(new System.ComponentModel.DescriptionAttribute(this.description));
            }
            if ((this.@default != null)) {
                attributes.Add(new System.ComponentModel.DefaultValueAttribute(this.@default.Value));
            }
            return new Parameter.PropertyDescriptor(this, attributes.ToArray());
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("map", Namespace="urn:obratia.net:soa:core")]
        public string Map {
            get {
                return this.map;
            }
            set {
                if ((string.Compare(this.map, value, true) == 0)) {
                    return;
                }
                this.map = value;
            }
        }
        
        /// <summary>
        /// Wraps the converter that ComponentModel would otherwise use for the value type. Only the
        /// standard-values and validity queries change: whenever the parameter has at least one
        /// option, they are answered from its Options. Every conversion and every other query goes
        /// straight to the wrapped converter. Options are read from the parameter on each call, so
        /// options added after this converter was created are still seen.
        /// </summary>
        public class TypeConverter : System.ComponentModel.TypeConverter {
            
            private Obratia.Soa.Vocabulary.Parameter parameter;
            
            private System.ComponentModel.TypeConverter converter;
            
            public TypeConverter(Obratia.Soa.Vocabulary.Parameter parameter, System.ComponentModel.TypeConverter converter) : 
                    base() {
                this.parameter = parameter;
                this.converter = converter;
            }
            
            public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Type type) {
                return this.converter.CanConvertFrom(context, type);
            }
            
            public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value) {
                return this.converter.ConvertFrom(context, culture, value);
            }
            
            public override bool CanConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Type type) {
                return this.converter.CanConvertTo(context, type);
            }
            
            public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, System.Type type) {
                return this.converter.ConvertTo(context, culture, value, type);
            }
            
            public override bool GetCreateInstanceSupported(System.ComponentModel.ITypeDescriptorContext context) {
                return this.converter.GetCreateInstanceSupported(context);
            }
            
            /// <summary>
            /// A non-empty Options array is enough to offer standard values, even when the wrapped
            /// converter has none, as with a plain string parameter given two options.
            /// </summary>
            public override bool GetStandardValuesSupported(System.ComponentModel.ITypeDescriptorContext context) {
                Constraint[] options = this.parameter.Options;
                if (((options != null) 
                            && (options.Length > 0))) {
                    return true;
                }
                return this.converter.GetStandardValuesSupported(context);
            }
            
            /// <summary>
            /// When options exist, exclusivity comes from IsExclusive. True declares the option
            /// list to be the complete set of allowed values; false allows values outside it.
            /// </summary>
            public override bool GetStandardValuesExclusive(System.ComponentModel.ITypeDescriptorContext context) {
                Constraint[] options = this.parameter.Options;
                if (((options == null) 
                            || (options.Length == 0))) {
                    return this.converter.GetStandardValuesExclusive(context);
                }
                return this.parameter.IsExclusive;
            }
            
            /// <summary>
            /// Returns the options' Value objects in array order, for the state-selection parameter
            /// Pass, Fail and then Ignore. With no options it defers to the wrapped converter.
            /// </summary>
            public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(System.ComponentModel.ITypeDescriptorContext context) {
                Constraint[] options = this.parameter.Options;
                if (((options == null) 
                            || (options.Length == 0))) {
                    return this.converter.GetStandardValues(context);
                }
                System.Collections.Generic.List<object> values = new System.Collections.Generic.List<object>();
                for (int i = 0; (i < options.Length); i = (i + 1)) {
                    object value = options[i].Value;
                    values.Add(value);
                }
                return new System.ComponentModel.TypeConverter.StandardValuesCollection(values);
            }
            
            /// <summary>
            /// Whenever options exist, every value is reported valid, whether or not it appears
            /// among them. Only parameters without options get the wrapped converter's check.
            /// </summary>
            public override bool IsValid(System.ComponentModel.ITypeDescriptorContext context, object value) {
                Constraint[] options = this.parameter.Options;
                if (((options != null) 
                            && (options.Length > 0))) {
                    return true;
                }
                return this.converter.IsValid(context, value);
            }
            
            public override bool GetPropertiesSupported(System.ComponentModel.ITypeDescriptorContext context) {
                return this.converter.GetPropertiesSupported(context);
            }
            
            public override System.ComponentModel.PropertyDescriptorCollection GetProperties(System.ComponentModel.ITypeDescriptorContext context, object value, System.Attribute[] attributes) {
                return this.converter.GetProperties(context, value, attributes);
            }
        }
        
        /// <summary>
        /// Presents one Parameter as a component property. The name and attribute array are fixed
        /// at construction from the parameter; the value, value type and read-only state are read
        /// from the parameter on each call.
        /// </summary>
        public class PropertyDescriptor : System.ComponentModel.PropertyDescriptor {
            
            private Obratia.Soa.Vocabulary.Parameter parameter;
            
            private System.ComponentModel.TypeConverter converter;
            
            public PropertyDescriptor(Obratia.Soa.Vocabulary.Parameter parameter, System.Attribute[] attributes) : 
                    base(parameter.Name, attributes) {
                this.parameter = parameter;
            }
            
            public Obratia.Soa.Vocabulary.Parameter Parameter {
                get {
                    return this.parameter;
                }
            }
            
            /// <summary>
            /// Reports Component as the owning type, whatever object the descriptor is actually
            /// used with.
            /// </summary>
            public override System.Type ComponentType {
                get {
                    return typeof(Obratia.Soa.Vocabulary.Component);
                }
            }
            
            public override System.Type PropertyType {
                get {
                    return this.parameter.ValueType;
                }
            }
            
            /// <summary>
            /// Created once per descriptor around base.Converter, the default converter the base
            /// class resolves for PropertyType. It is then reused on every later read.
            /// </summary>
            public override System.ComponentModel.TypeConverter Converter {
                get {
                    if ((this.converter != null)) {
                        return this.converter;
                    }
                    this.converter = new Parameter.TypeConverter(this.parameter, base.Converter);
                    return this.converter;
                }
            }
            
            public override bool IsReadOnly {
                get {
                    return this.parameter.IsReadOnly;
                }
            }
            
            public override object GetEditor(System.Type editorBaseType) {
                return base.GetEditor(editorBaseType);
            }
            
            /// <summary>
            /// The component argument is ignored: reads and writes always go to the bound
            /// parameter, so the descriptor gives the same value for any component passed in.
            /// </summary>
            public override object GetValue(object component) {
                return this.parameter.Value;
            }
            
            public override void SetValue(object component, object value) {
                this.parameter.Value = value;
            }
            
            /// <summary>
            /// Reset is offered only when a Default constraint exists. A Default whose Value is
            /// null still counts, and resetting then sets the parameter's Value to null.
            /// </summary>
            public override bool CanResetValue(object component) {
                return (this.parameter.Default != null);
            }
            
            public override void ResetValue(object component) {
                if ((this.parameter.Default == null)) {
                    return;
                }
                this.parameter.Value = this.parameter.Default.Value;
            }
            
            /// <summary>
            /// Always false, so any consumer that saves only properties reporting true never saves
            /// the parameter's value through this descriptor.
            /// </summary>
            public override bool ShouldSerializeValue(object component) {
                return false;
            }
            
            public override System.ComponentModel.PropertyDescriptorCollection GetChildProperties(object instance, System.Attribute[] attributes) {
                return base.GetChildProperties(instance, attributes);
            }
        }
        
        /// <summary>
        /// Matches parameters by identifier alone; name and value play no part. This Equals is an
        /// overload taking a Parameter, not an override of object.Equals, and passing null throws.
        /// </summary>
        public class Predicate {
            
            private System.Guid identifier;
            
            public Predicate(System.Guid identifier) {
                this.identifier = identifier;
            }
            
            public bool Equals(Obratia.Soa.Vocabulary.Parameter parameter) {
                return (parameter.identifier == this.identifier);
            }
        }
    }
    
    /// <summary>
    /// Typed view over the Value base class. Value keeps a cached object in the inherited value
    /// field, fills it lazily from GetValue and passes changes through to SetValue. The type is
    /// fixed by T, so assigning ValueType throws.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://Obratia.Vantage.Sdk/2010/07")]
    public class BindableField<T> : Obratia.Soa.Vocabulary.Value, Obratia.Soa.Vocabulary.IBindableValue {
        
        private GuidField condition;
        
        public BindableField() {
        }
        
        /// <summary>
        /// Caches the value and pushes it through SetValue without raising a change notification.
        /// </summary>
        public BindableField(T value) {
            this.value = value;
            this.SetValue(value);
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override System.Type ValueType {
            get {
                return typeof(T);
            }
            set {
                throw new System.InvalidOperationException();
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override string ValueTypeString {
            get {
                return typeof(T).ToString();
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public T Value {
            // A null cache is refilled from GetValue on every read, since null is never kept as a
            // loaded result. For a value-type T a result that is still null throws
            // InvalidOperationException, as with a BindableField<int> that has nothing stored. For
            // a reference type such as string it simply returns null.
            get {
                if ((this.value == null)) {
                    this.value = this.GetValue();
                }
                if ((this.value == null) 
                            && typeof(T).IsValueType) {
                    throw new System.InvalidOperationException();
                }
                return ((T)(this.value));
            }
            set {
                // The write is skipped only when the cached value is non-null and Equals the new
                // one. A null cache always writes, so setting null twice notifies twice.
                if (((this.value != null) 
                            && this.value.Equals(value))) {
                    return;
                }
                this.value = value;
                this.SetValue(value);
                this.OnPropertyChanged("Value");
            }
        }
        
        public bool Bindable {
            get {
                return true;
            }
        }
        
        /// <summary>
        /// Optional GUID reference to a condition, serialized as a ConditionReference element.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ConditionReference", Namespace="urn:obratia.net:soa:core")]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public GuidField Condition {
            get {
                return this.condition;
            }
            set {
                if ((this.condition == value)) {
                    return;
                }
                this.condition = value;
                this.OnPropertyChanged("Condition");
            }
        }
    }
    
    /// <summary>
    /// Bindable string holding one or more wildcard patterns separated by '|'. Match ignores case,
    /// while Equals compares the text exactly and also compares Behavior and Condition, which
    /// matching does not use.
    /// </summary>
    [System.SerializableAttribute()]
    public class Pattern : Obratia.Soa.Vocabulary.BindableField<string> {
        
        private Obratia.Soa.Vocabulary.PatternBehavior behavior;
        
        /// <summary>
        /// Two nulls are equal, a single null is unequal, and otherwise Equals decides. The casts
        /// to object keep these null checks from calling this operator again.
        /// </summary>
        public static bool operator ==(Obratia.Soa.Vocabulary.Pattern a, Obratia.Soa.Vocabulary.Pattern b) {
            if ((((object)a == null) 
                        && ((object)b == null))) {
                return true;
            }
            if ((((object)a == null) 
                        || ((object)b == null))) {
                return false;
            }
            return a.Equals(b);
        }
        
        public static bool operator !=(Obratia.Soa.Vocabulary.Pattern a, Obratia.Soa.Vocabulary.Pattern b) {
            if ((((object)a == null) 
                        && ((object)b == null))) {
                return false;
            }
            if ((((object)a == null) 
                        || ((object)b == null))) {
                return true;
            }
            return !a.Equals(b);
        }
        
        public Pattern() {
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Behavior", Namespace="urn:obratia.net:soa:core")]
        public Obratia.Soa.Vocabulary.PatternBehavior Behavior {
            get {
                return this.behavior;
            }
            set {
                if ((this.behavior == value)) {
                    return;
                }
                this.behavior = value;
                this.OnPropertyChanged("Behavior");
            }
        }
        
        /// <summary>
        /// Two Patterns are equal when behavior, condition reference and pattern text all agree.
        /// The text comparison uses string ==, which is ordinal and case-sensitive, unlike
        /// matching. Objects that are not Patterns fall back to the base comparison.
        /// </summary>
        public override bool Equals(object obj) {
            if ((obj == null)) {
                return false;
            }
            if ((obj is Obratia.Soa.Vocabulary.Pattern)) {
                Obratia.Soa.Vocabulary.Pattern that = (obj as Obratia.Soa.Vocabulary.Pattern);
                if ((this.behavior != that.behavior)) {
                    return false;
                }
                if ((this.Condition != that.Condition)) {
                    return false;
                }
                return (this.Value == that.Value);
            }
            return base.Equals(obj);
        }
        
        public override int GetHashCode() {
            return base.GetHashCode();
        }
        
        /// <summary>
        /// A null or empty pattern matches any input, null included. Otherwise Value is split on
        /// '|' and each alternative is tried in order until one succeeds. Leading spaces are
        /// trimmed, so "*.txt| *.log" behaves like "*.txt|*.log", but trailing spaces stay and must
        /// match. An empty alternative, as in "a||b", matches only the empty string, and a null
        /// input matches nothing.
        /// </summary>
        public bool Match(string patternString) {
            if (((this.Value == null) 
                        || (this.Value == string.Empty))) {
                return true;
            }
            string[] patterns = this.Value.Split(new char[] {
                        '|'});
            for (int i = 0; (i < patterns.Length); i = (i + 1)) {
                string pattern = patterns[i];
                if (pattern.StartsWith(" ")) {
                    pattern = pattern.TrimStart(' ');
                }
                if (this.MatchInternal(patternString, pattern, false)) {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Matches the whole of patternString against pattern. '?' matches one character, '*'
        /// matches any run, '~' at the start of an alternative turns case sensitivity off, and '|'
        /// separates alternatives tried left to right. indx walks the pattern and j the input. On a
        /// mismatch, indx jumps past the next '|' and matching restarts at input position 0.
        /// </summary>
        internal bool MatchInternal(string patternString, string pattern, bool sensitive) {
            if ((patternString == null)) {
                return false;
            }
            int indx = 0;
            while (true) {
                // '~' is recognised only where indx points at the first character of an
                // alternative; the increment at the bottom of the outer loop then steps past it.
                if (((pattern.Length > 0) 
                            && (pattern[indx] == '~'))) {
                    sensitive = false;
                }
                else {
                    bool patternIsOut = false;
                    bool search = false;
                    int j = 0;
                    while (true) {
                        // Once j reaches the end of the input, patternIsOut stays true, because j
                        // only grows.
                        if ((j >= patternString.Length)) {
                            patternIsOut = true;
                        }
                        // search marks the end of the current alternative, either at the end of
                        // the pattern or at a '|'.
                        if (((indx >= pattern.Length) 
                                    || (pattern[indx] == '|'))) {
                            search = true;
                        }
                        // The input and the alternative ending together means a full match. For
                        // example, "ab" against "a?": 'a' matches, '?' consumes 'b', and both
                        // sides end at once.
                        if ((search && patternIsOut)) {
                            return true;
                        }
                        // With the input used up, any remaining '?' or '*' is skipped as matching
                        // nothing. So "ab" also matches "ab?" and "ab*": at j=2 the '?' or '*' is
                        // stepped over, and then both sides are exhausted.
                        if (((patternIsOut && !search) 
                                    && ((pattern[indx] == '*') 
                                    || (pattern[indx] == '?')))) {
                            j = (j + 1);
                            indx = (indx + 1);
                            continue;
                        }
                        // Only one side has ended, so this alternative fails.
                        if ((patternIsOut || search)) {
                            break;
                        }
                        // Literal character. When case is ignored, both sides are lowered with the
                        // current-culture char.ToLower, so 'A' matches 'a'.
                        if (((pattern[indx] != '?') 
                                    && (pattern[indx] != '*'))) {
                            char a = pattern[indx];
                            char b = patternString[j];
                            if ((sensitive == false)) {
                                a = char.ToLower(a);
                                b = char.ToLower(b);
                            }
                            if ((a != b)) {
                                break;
                            }
                        }
                        else if ((pattern[indx] == '*')) {
                            // The rest of the alternative after '*', up to the next '|' or the
                            // end, must match some suffix of the input that starts at j or later.
                            // k counts down from the input length, so the empty suffix is tried
                            // first, then longer ones. For "*.txt" against "Report.TXT" the
                            // suffixes "", "T", "XT" and "TXT" fail, and k=6 gives ".TXT", which
                            // matches ".txt" case-insensitively.
                            indx = (indx + 1);
                            int next = pattern.IndexOf('|', indx);
                            if ((next == -1)) {
                                next = pattern.Length;
                            }
                            for (int k = patternString.Length; (k >= j); k = (k - 1)) {
                                if (this.MatchInternal(patternString.Substring(k), pattern.Substring(indx, (next - indx)), sensitive)) {
                                    return true;
                                }
                            }
                            // No suffix fitted, so the alternative fails. Any later '*' in it was
                            // already explored inside the recursive calls.
                            break;
                        }
                        j = (j + 1);
                        indx = (indx + 1);
                    }
                    // Moves to the '|' that ends this alternative; without one, there is nothing
                    // left to try.
                    indx = pattern.IndexOf('|', indx);
                    if ((indx == -1)) {
                        return false;
                    }
                }
                // Steps past a '~' or a '|' onto the next character to examine.
                indx = (indx + 1);
            }
        }
    }
    
    /// <summary>
    /// Tags a property with a GUID given as text. The constructor parses it with the Guid(string)
    /// constructor, which throws FormatException for text that is not a GUID.
    /// </summary>
    [System.AttributeUsageAttribute(System.AttributeTargets.Property)]
    public class PropertyIdentifierAttribute : System.Attribute {
        
        private System.Guid identifier = System.Guid.Empty;
        
        public PropertyIdentifierAttribute(string identifier) {
            this.identifier = new System.Guid(identifier);
        }
        
        public System.Guid Identifier {
            get {
                return this.identifier;
            }
        }
        
        /// <summary>
        /// Looks up a public property by exact name through reflection and returns the GUID from
        /// its PropertyIdentifierAttribute. A missing property throws ArgumentException naming the
        /// type and the property. A property without the attribute yields Guid.Empty instead of
        /// throwing.
        /// </summary>
        public static System.Guid FromType(System.Type type, string name) {
            System.Reflection.PropertyInfo propertyInfo = type.GetProperty(name);
            if ((propertyInfo == null)) {
                throw new System.ArgumentException(string.Format("Type \'{0}\' does not define a property named \'{1}\'", type, name));
            }
            object[] attributes = propertyInfo.GetCustomAttributes(typeof(PropertyIdentifierAttribute), false);
            if ((attributes.Length == 0)) {
                return System.Guid.Empty;
            }
            PropertyIdentifierAttribute attribute = (attributes[0] as PropertyIdentifierAttribute);
            return attribute.Identifier;
        }
    }
    
    /// <summary>
    /// XML-rooted document carrying one free-form string in its Data attribute, stored exactly as
    /// given.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute("LogEntry", Namespace="urn:obratia.net:soa:core")]
    public class LogEntry : Obratia.Soa.Vocabulary.Document {
        
        private string entryData;
        
        public LogEntry() {
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("Data", Namespace="urn:obratia.net:soa:core")]
        public string Data {
            get {
                return this.entryData;
            }
            set {
                this.entryData = value;
            }
        }
    }
    
    /// <summary>
    /// Marker with no data; only its presence on a method or property carries meaning.
    /// </summary>
    [System.AttributeUsageAttribute(((System.AttributeTargets.Method | System.AttributeTargets.Property)))]
    public class SoaSelectionAccessorAttribute : System.Attribute {
        
        public SoaSelectionAccessorAttribute() {
        }
    }
    
    /// <summary>
    /// Marker with no data; only its presence on a method or property carries meaning.
    /// </summary>
    [System.AttributeUsageAttribute(((System.AttributeTargets.Method | System.AttributeTargets.Property)))]
    public class SoaExclusiveCollectionAttribute : System.Attribute {
        
        public SoaExclusiveCollectionAttribute() {
        }
    }
    
    /// <summary>
    /// Holds the core XML namespace and its prefix as constants. The namespace matches the string
    /// written out literally in this file's serialization attributes.
    /// </summary>
    public abstract class Root {
        
        public const string Namespace = "urn:obratia.net:soa:core";
        
        public const string NamespacePrefix = "soa";
        
        protected Root() {
        }
    }
    
    /// <summary>
    /// Marker with no data; only its presence on a class carries meaning.
    /// </summary>
    [System.AttributeUsageAttribute(System.AttributeTargets.Class)]
    public class SoaVocabularyObjectAttribute : System.Attribute {
        
        public SoaVocabularyObjectAttribute() {
        }
    }
    
    [System.SerializableAttribute()]
    public class DuplicateEntryException : System.ApplicationException {
        
        public DuplicateEntryException() {
        }
        
        public DuplicateEntryException(string message) : 
                base(message) {
        }
        
        public DuplicateEntryException(string message, System.Exception inner) : 
                base(message, inner) {
        }
    }
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute("Moniker", Namespace="urn:obratia.net:soa:core")]
    [ComponentKindAttribute("{54B037BF-A306-4745-A8B7-B3BF5B7B8639}")]
    public class Moniker : Obratia.Soa.Vocabulary.Component {
        
        /// <summary>
        /// Returns a new instance on every call, named "Empty" with Guid.Empty as its identifier.
        /// Two calls therefore give equal content but not the same reference.
        /// </summary>
        public static Obratia.Soa.Vocabulary.Moniker Empty() {
            return new Obratia.Soa.Vocabulary.Moniker() {
                Name = "Empty", 
                Identifier = System.Guid.Empty};
        }
        
        public Moniker() {
        }
    }
    
    public class MonikerList : Obratia.Soa.Vocabulary.UniqueList<Obratia.Soa.Vocabulary.Moniker> {
        
        public MonikerList() {
        }
    }
    
    /// <summary>
    /// The value type is held both as a System.Type and as a vocabulary TypeCode, and the setters
    /// keep the two in step. Only the code is serialized, so the Type is rebuilt from it lazily.
    /// Value falls back to the ConditionValue's default when no explicit value is set.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute("Condition", Namespace="urn:obratia.net:soa:core")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Obratia.Soa.Vocabulary.TypeCode))]
    [ComponentKindAttribute("{CE9C1AFF-E707-4091-91D9-4F0FB28F4DC3}")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://Obratia.Vantage.Sdk/2010/07")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Obratia.Soa.Vocabulary.ConditionValue))]
    public class Condition : Obratia.Soa.Vocabulary.Component, System.IComparable {
        
        private System.Type type;
        
        private Obratia.Soa.Vocabulary.TypeCode code;
        
        private Obratia.Soa.Vocabulary.ConditionValue value;
        
        /// <summary>
        /// Compares a's effective value with b's through a's CompareTo. Both conditions must be
        /// non-null, and a's Value must implement IComparable.
        /// </summary>
        public static int Compare(Obratia.Soa.Vocabulary.Condition a, Obratia.Soa.Vocabulary.Condition b) {
            System.IComparable comparable = a;
            return comparable.CompareTo(b.Value);
        }
        
        public Condition() {
        }
        
        /// <summary>
        /// Derives the TypeCode from type and starts with a ConditionValue that has no
        /// back-reference; the first assignment to Value replaces it with one bound to this
        /// condition.
        /// </summary>
        public Condition(System.Type type) {
            this.type = type;
            this.code = Obratia.Soa.Vocabulary.Value.TypeToTypeCode(type);
            value = new Obratia.Soa.Vocabulary.ConditionValue();
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("type", Namespace="urn:obratia.net:soa:core")]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public virtual Obratia.Soa.Vocabulary.TypeCode TypeCode {
            get {
                return this.code;
            }
            // Clears the cached Type so that ValueType rebuilds it from the new code on the next
            // read. Deserialization restores the type through this setter, because ValueType
            // itself is not serialized.
            set {
                this.type = null;
                this.code = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.Type ValueType {
            get {
                if ((this.type == null)) {
                    this.type = Obratia.Soa.Vocabulary.Value.TypeCodeToType(this.code);
                }
                return this.type;
            }
            set {
                this.type = value;
                this.code = Obratia.Soa.Vocabulary.Value.TypeToTypeCode(this.type);
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string ValueTypeString {
            get {
                // Text form of the TypeCode, produced by whatever TypeConverter ComponentModel
                // resolves for that type.
                System.ComponentModel.TypeConverter converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(Obratia.Soa.Vocabulary.TypeCode));
                return converter.ConvertToString(this.code);
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlElementAttribute("Value", Namespace="urn:obratia.net:soa:core")]
        public Obratia.Soa.Vocabulary.ConditionValue ConditionValue {
            get {
                return this.value;
            }
            set {
                // Adopts the incoming holder by setting its back-reference, which the Value setter
                // relies on to decide whether to reuse the holder.
                this.value = value;
                this.value.ReferencedCondition = this;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public object Value {
            // The explicit value comes first, then the holder's default, else null. For example, a
            // condition with default 10 and no value reads 10, and after Value = 20 it reads 20.
            get {
                if ((this.value == null)) {
                    return null;
                }
                if ((this.value.Value != null)) {
                    return this.value.Value;
                }
                return this.value.DefaultValue;
            }
            set {
                // Returns early only when a bound holder already holds an equal, non-null value. A
                // missing holder, or one without a back-reference, is replaced by a new bound one,
                // so a default stored in the replaced instance no longer applies. The write goes
                // through ConditionValue.Value, which calls SetValue before caching.
                if ((((this.value != null) 
                            && (this.value.ReferencedCondition != null)) 
                            && ((this.value.Value != null) 
                            && this.value.Value.Equals(value)))) {
                    return;
                }
                if (((this.value == null) 
                            || (this.value.ReferencedCondition == null))) {
                    this.value = new Obratia.Soa.Vocabulary.ConditionValue(this);
                }
                this.value.Value = value;
                this.OnPropertyChanged("Value");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public virtual string ValueString {
            // Empty string when there is no holder; otherwise the value's text, or the default's
            // text when no explicit value is set.
            get {
                if ((this.value == null)) {
                    return string.Empty;
                }
                if ((this.value.Value != null)) {
                    return this.value.ValueString;
                }
                return this.value.DefaultValueString;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public object DefaultValue {
            get {
                if ((this.value == null)) {
                    return null;
                }
                return this.value.DefaultValue;
            }
            set {
                // Creates a bound holder only when none exists; an existing holder without a
                // back-reference is kept and receives the default.
                if ((this.value == null)) {
                    this.value = new Obratia.Soa.Vocabulary.ConditionValue(this);
                }
                this.value.DefaultValue = value;
            }
        }
        
        public string DefaultValueString {
            get {
                if ((this.value == null)) {
                    return string.Empty;
                }
                return this.value.DefaultValueString;
            }
        }
        
        /// <summary>
        /// Null-aware comparison of effective values, defaults included. Two absent values are
        /// equal and a single absent one is unequal. Otherwise object.Equals decides, so a boxed
        /// int 5 and a boxed long 5 differ.
        /// </summary>
        public bool ValueEquals(Obratia.Soa.Vocabulary.Condition other) {
            if ((other == null)) {
                return false;
            }
            if (((this.Value == null) 
                        && (other.Value == null))) {
                return true;
            }
            if (((this.Value == null) 
                        || (other.Value == null))) {
                return false;
            }
            return this.Value.Equals(other.Value);
        }
        
        /// <summary>
        /// Unwraps a Condition argument to its effective Value, then casts this condition's Value
        /// to IComparable, so both sides must hold comparable values of compatible types. For
        /// example, a condition valued 3 compared with one valued 7 gives a negative result. A null
        /// or non-comparable own value throws.
        /// </summary>
        public int CompareTo(object obj) {
            if ((obj is Obratia.Soa.Vocabulary.Condition)) {
                obj = ((Obratia.Soa.Vocabulary.Condition)(obj)).Value;
            }
            return ((System.IComparable)(this.Value)).CompareTo(obj);
        }
    }
    
    /// <summary>
    /// Value holder for one Condition. Its type and type string come from the referenced condition,
    /// and its Default is a Constraint owned by this holder. The back-reference is not serialized;
    /// after deserialization it is restored when the holder is assigned through
    /// Condition.ConditionValue.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://Obratia.Vantage.Sdk/2010/07")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Obratia.Soa.Vocabulary.Condition))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Obratia.Soa.Vocabulary.Constraint))]
    public class ConditionValue : Obratia.Soa.Vocabulary.Value, Obratia.Soa.Vocabulary.IBindableValue {
        
        private Obratia.Soa.Vocabulary.Condition condition;
        
        private Obratia.Soa.Vocabulary.Constraint @default;
        
        private GuidField conditionReference;
        
        public ConditionValue() {
        }
        
        public ConditionValue(Obratia.Soa.Vocabulary.Condition condition) {
            this.condition = condition;
        }
        
        [System.Xml.Serialization.XmlIgnore()]
        public Obratia.Soa.Vocabulary.Condition ReferencedCondition {
            get {
                return this.condition;
            }
            set {
                this.condition = value;
            }
        }
        
        /// <summary>
        /// Reads through the referenced condition, so a back-reference must be set first; assigning
        /// the type here throws.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override System.Type ValueType {
            get {
                return this.condition.ValueType;
            }
            set {
                throw new System.InvalidOperationException();
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override string ValueTypeString {
            get {
                return this.condition.ValueTypeString;
            }
        }
        
        /// <summary>
        /// A null cache is refilled from GetValue on every read. The setter pushes the value to
        /// SetValue before caching it and raises no notification of its own; Condition.Value raises
        /// it instead.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public virtual object Value {
            get {
                if ((this.value == null)) {
                    this.value = this.GetValue();
                }
                return this.value;
            }
            set {
                this.SetValue(value);
                this.value = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        [System.Xml.Serialization.XmlElementAttribute("Default", Namespace="urn:obratia.net:soa:core")]
        public Obratia.Soa.Vocabulary.Constraint Default {
            get {
                return this.@default;
            }
            set {
                // Points the new default's Parent at this holder.
                this.@default = value;
                this.@default.Parent = this;
            }
        }
        
        /// <summary>
        /// Reads null when no Default exists. On the first write it creates a Constraint owned by
        /// this holder and stores the value in it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public object DefaultValue {
            get {
                if ((this.@default == null)) {
                    return null;
                }
                return this.@default.Value;
            }
            set {
                if ((this.@default == null)) {
                    this.@default = new Obratia.Soa.Vocabulary.Constraint(this);
                }
                this.@default.Value = value;
            }
        }
        
        /// <summary>
        /// Returns an empty string, not null, when no Default exists.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string DefaultValueString {
            get {
                if ((this.@default == null)) {
                    return string.Empty;
                }
                return this.@default.ValueString;
            }
        }
        
        public bool Bindable {
            get {
                return true;
            }
        }
        
        /// <summary>
        /// GUID reference serialized as an element and stored separately from ReferencedCondition,
        /// which holds the Condition object itself. Neither setter updates the other.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:obratia.net:soa:core")]
        public GuidField Condition {
            get {
                return this.conditionReference;
            }
            set {
                this.conditionReference = value;
            }
        }
    }
    
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.CollectionDataContractAttribute()]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Obratia.Soa.Vocabulary.UniqueList<Obratia.Soa.Vocabulary.Condition>))]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(Obratia.Soa.Vocabulary.Condition))]
    public class ConditionList : Obratia.Soa.Vocabulary.UniqueList<Obratia.Soa.Vocabulary.Condition> {
        
        public ConditionList() {
        }
    }
}
