/*
 * Defines XML-serializable data classes for procedures, methods, services, selections and
 * parameter sets, all under the urn:obratia.net:soa:core namespace; Procedure and Context can also
 * go through DataContract serialization. Most setters skip unchanged values and otherwise call
 * OnPropertyChanged with the property's name. Child collections attached through a setter get a
 * CollectionChanged handler that re-raises the parent property's name, so a change deep inside a
 * list reaches the parent's listeners. Service.EvaluateContext scores a Context's conditions
 * against its evaluations. ParameterSetCollection builds new parameter sets by cloning a template,
 * with Max as an upper bound.
 */
#pragma warning disable 1591

namespace Obratia.Soa.Vocabulary {
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using System.Collections;
    using System.Xml.Schema;
    using System.Runtime.Serialization;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    
    
    /// <summary>
    /// Serialized as a Method root element that holds an action, an order value and repeated
    /// Moniker and Condition elements.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute("Method", Namespace="urn:obratia.net:soa:core")]
    public class Method : Unique {
        
        private GuidField actionField;

        private MonikerList monikersField;

        private ConditionList conditionsField;

        /// <summary>
        /// Written to XML under the element name "Order" rather than "RelativeOrder".
        /// </summary>
        private Field<double> relativeOrderField;

        /// <summary>
        /// Both lists are assigned to their fields directly rather than through the Monikers and
        /// Conditions setters.
        /// </summary>
        public Method() {
            this.monikersField = new MonikerList();
            this.conditionsField = new ConditionList();
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:obratia.net:soa:core")]
        public GuidField Action {
            get {
                return this.actionField;
            }
            set {
                this.actionField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Order", Namespace="urn:obratia.net:soa:core")]
        public Field<double> RelativeOrder {
            get {
                return this.relativeOrderField;
            }
            set {
                this.relativeOrderField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Moniker", Namespace="urn:obratia.net:soa:core")]
        public MonikerList Monikers {
            get {
                return this.monikersField;
            }
            // Assigning the same reference returns before any notification is raised. A new list
            // raises "Monikers" once, and then has its CollectionChanged relayed. Assigning null
            // raises the notification but attaches no handler.
            set {
                if ((this.monikersField == value)) {
                    return;
                }
                this.monikersField = value;
                this.OnPropertyChanged("Monikers");
                if ((this.monikersField == null)) {
                    return;
                }
                this.monikersField.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.MonikersCollectionChanged);
            }
        }
        
        /// <summary>
        /// Turns any add, remove or reset in the monikers list into a "Monikers" property change on
        /// this method.
        /// </summary>
        protected void MonikersCollectionChanged(System.Object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            this.OnPropertyChanged("Monikers");
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Condition", Namespace="urn:obratia.net:soa:core")]
        public ConditionList Conditions {
            get {
                return this.conditionsField;
            }
            set {
                if ((this.conditionsField == value)) {
                    return;
                }
                // Mirrors the Monikers setter: an unchanged reference is ignored, null is stored
                // and announced, and a non-null list gets the relay handler.
                this.conditionsField = value;
                this.OnPropertyChanged("Conditions");
                if ((this.conditionsField == null)) {
                    return;
                }
                this.conditionsField.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.ConditionsCollectionChanged);
            }
        }
        
        protected void ConditionsCollectionChanged(System.Object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            this.OnPropertyChanged("Conditions");
        }
    }
    
    /// <summary>
    /// Holds two Guid links, written as the "previous" and "next" attributes. Neither setter raises
    /// a change notification.
    /// </summary>
    [System.SerializableAttribute()]
    public class Sequence : Element {
        
        /// <summary>
        /// Both links stay Guid.Empty unless the two-argument constructor or a setter assigns them.
        /// </summary>
        private System.Guid previousField = System.Guid.Empty;

        private System.Guid nextField = System.Guid.Empty;

        public Sequence() {
        }
        
        public Sequence(System.Guid previous, System.Guid next) {
            this.previousField = previous;
            this.nextField = next;
        }

        [System.Xml.Serialization.XmlAttributeAttribute("previous", Namespace="urn:obratia.net:soa:core")]        
        public virtual System.Guid Previous {
            get {
                return this.previousField;
            }
            set {
                this.previousField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("next", Namespace="urn:obratia.net:soa:core")]
        public virtual System.Guid Next {
            get {
                return this.nextField;
            }
            set {
                this.nextField = value;
            }
        }
    }
    
    /// <summary>
    /// Because of DataContractAttribute, only members marked DataMember (Name, Description,
    /// Conditions) are included in DataContract serialization. XmlSerializer also writes Monikers.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute("Procedure", Namespace="urn:obratia.net:soa:core")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://Obratia.Vantage.Sdk/2010/07")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ConditionList))]
    public class Procedure : Unique {
        
        private string nameField;

        private string descriptionField;

        private MonikerList monikersField;

        private ConditionList conditionsField;

        public Procedure() {
            this.monikersField = new MonikerList();
            this.conditionsField = new ConditionList();
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("name", Namespace="urn:obratia.net:soa:core")]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                // Case-sensitive comparison, so changing only the letter case of a name is stored
                // and raises "Name". Two nulls compare equal, while null and an empty string do
                // not.
                if ((string.Compare(this.nameField, value, false) == 0)) {
                    return;
                }
                this.nameField = value;
                this.OnPropertyChanged("Name");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("description", Namespace="urn:obratia.net:soa:core")]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                // Case-insensitive comparison, so a description that differs only in letter case
                // is treated as unchanged: it is not stored and no notification is raised.
                if ((string.Compare(this.descriptionField, value, true) == 0)) {
                    return;
                }
                this.descriptionField = value;
                this.OnPropertyChanged("Description");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute("Moniker", Namespace="urn:obratia.net:soa:core")]
        [Obsolete("This property is no longer utilized.  The domain.procedure class does not populate this when a procedure is built.")]
        public MonikerList Monikers {
            get {
                return this.monikersField;
            }
            set {
                if ((this.monikersField == value)) {
                    return;
                }
                this.monikersField = value;
                this.OnPropertyChanged("Monikers");
                if ((this.monikersField == null)) {
                    return;
                }
                this.monikersField.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.MonikersCollectionChanged);
            }
        }
        
        protected void MonikersCollectionChanged(System.Object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            this.OnPropertyChanged("Monikers");
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Condition", Namespace="urn:obratia.net:soa:core")]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ConditionList Conditions {
            get {
                return this.conditionsField;
            }
            set {
                if ((this.conditionsField == value)) {
                    return;
                }
                this.conditionsField = value;
                this.OnPropertyChanged("Conditions");
                if ((this.conditionsField == null)) {
                    return;
                }
                this.conditionsField.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.ConditionsCollectionChanged);
            }
        }
        
        protected void ConditionsCollectionChanged(System.Object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            this.OnPropertyChanged("Conditions");
        }
    }
    
    /// <summary>
    /// A document that carries the set of conditions which Service.EvaluateContext looks up by
    /// evaluation identifier.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute("Context", Namespace="urn:obratia.net:soa:core")]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://Obratia.Vantage.Sdk/2010/07")]
    [System.Runtime.Serialization.KnownTypeAttribute(typeof(ConditionList))]
    public class Context : Document {
        
        private ConditionList conditionsField;

        public Context() {
            this.conditionsField = new ConditionList();
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Condition", Namespace="urn:obratia.net:soa:core")]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ConditionList Conditions {
            get {
                return this.conditionsField;
            }
            // Plain assignment with no change notification and no handler on the new list, unlike
            // the Conditions setters on Method and Procedure.
            set {
                this.conditionsField = value;
            }
        }
    }
    
    /// <summary>
    /// Bundles a Procedure with its methods, actions, templates and sequences as repeated child
    /// elements, plus expiry flags as attributes.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute("ExportableProcedure", Namespace="urn:obratia.net:soa:core")]
    public class ExportableProcedure : Document {
        
        private Procedure procedureField;

        private bool expiresField;

        private bool simpleModeField;

        private int expirationTimeField;

        /// <summary>
        /// The four lists get their values from field initializers, so they exist after either
        /// constructor runs. They become null only if null is assigned to them.
        /// </summary>
        private List<ExportableAction> actions = new List<ExportableAction>();

        private List<Sequence> sequences = new List<Sequence>();

        private List<ExportableMethod> methods = new List<ExportableMethod>();

        private ExportableTemplateList templates = new ExportableTemplateList();

        public ExportableProcedure() {
        }
        
        /// <summary>
        /// Stores the given procedure by reference. A null argument is accepted and leaves
        /// Procedure null.
        /// </summary>
        public ExportableProcedure(Procedure procedure) {
            this.procedureField = procedure;
        }

        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:obratia.net:soa:core")]
        public Procedure Procedure {
            get {
                return this.procedureField;
            }
            set {
                this.procedureField = value;
            }
        }
        
        /// <summary>
        /// The shown code does not tie Expires to HoursUntilExpiration in either direction; each
        /// one is serialized as its own attribute.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("expires", Namespace="urn:obratia.net:soa:core")]
        public bool Expires {
            get {
                return this.expiresField;
            }
            set {
                this.expiresField = value;
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("simple", Namespace="urn:obratia.net:soa:core")]
        public bool Simple {
            get {
                return this.simpleModeField;
            }
            set {
                this.simpleModeField = value;
            }
        }
        
        /// <summary>
        /// Written as the "hoursuntilexpiration" attribute; the value is stored as given, without
        /// any range check.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("hoursuntilexpiration", Namespace="urn:obratia.net:soa:core")]
        public int HoursUntilExpiration {
            get {
                return this.expirationTimeField;
            }
            set {
                this.expirationTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Method", Namespace="urn:obratia.net:soa:core")]
        public List<ExportableMethod> Methods {
            get {
                return methods;
            }
            set {
                this.methods = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Action", Namespace="urn:obratia.net:soa:core")]
        public List<ExportableAction> Actions {
            get {
                return this.actions;
            }
            set {
                this.actions = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Template", Namespace="urn:obratia.net:soa:core")]
        public ExportableTemplateList Templates {
            get {
                return this.templates;
            }
            set {
                this.templates = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Sequence", Namespace="urn:obratia.net:soa:core")]
        public List<Sequence> Sequences {
            get {
                return this.sequences;
            }
            set {
                this.sequences = value;
            }
        }
    }
    
    /// <summary>
    /// Pairs a Method with an action GuidField so the method can be written to XML on its own.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute("ExportableMethod", Namespace="urn:obratia.net:soa:core")]
    public class ExportableMethod : Document {
        
        private GuidField actionField;
        
        private Method methodField;
        
        public ExportableMethod() {
        }
        
        public ExportableMethod(Method method) {
            this.methodField = method;
        }

        [System.Xml.Serialization.XmlElementAttribute(Namespace="urn:obratia.net:soa:core")]
        public Method Method {
            get {
                return this.methodField;
            }
            set {
                this.methodField = value;
            }
        }

        /// <summary>
        /// Carries no XmlElement attribute, so XmlSerializer uses its default element naming for
        /// it.
        /// </summary>
        public GuidField Action {
            get {
                return this.actionField;
            }
            set {
                this.actionField = value;
            }
        }

    }
    
    /// <summary>
    /// Names one collection out of its Collections list by storing that collection's Guid.
    /// Selections are ordered by Order through CompareTo.
    /// </summary>
    [System.SerializableAttribute()]
    public class Selection : Element, IComparable, IOrderable {
        
        private string nameField;

        private string descriptionField;

        private System.Collections.ObjectModel.ObservableCollection<Collection> collectionsField;

        private int orderField;

        private System.Guid collectionField = System.Guid.Empty;

        public Selection() {
            // Goes through the Collections setter rather than the field, so the new list gets its
            // CollectionChanged relay from the start.
            this.Collections = new System.Collections.ObjectModel.ObservableCollection<Collection>();
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("name", Namespace="urn:obratia.net:soa:core")]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                // Unlike Procedure.Name, this comparison ignores letter case, so a case-only
                // rename is neither stored nor announced.
                if ((string.Compare(this.nameField, value, true) == 0)) {
                    return;
                }
                this.nameField = value;
                this.OnPropertyChanged("Name");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("description", Namespace="urn:obratia.net:soa:core")]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                if ((string.Compare(this.descriptionField, value, true) == 0)) {
                    return;
                }
                this.descriptionField = value;
                this.OnPropertyChanged("Description");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("collection", Namespace="urn:obratia.net:soa:core")]
        public System.Guid Collection {
            get {
                return this.collectionField;
            }
            set {
                // The Guid stored here is the only state behind SelectedCollection; assigning
                // Guid.Empty means no collection matches unless an item's Equals accepts
                // Guid.Empty.
                if ((this.collectionField == value)) {
                    return;
                }
                this.collectionField = value;
                this.OnPropertyChanged("Collection");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("order", Namespace="urn:obratia.net:soa:core")]
        public int Order {
            get {
                return this.orderField;
            }
            set {
                if ((value == this.orderField)) {
                    return;
                }
                this.orderField = value;
                this.OnPropertyChanged("Order");
            }
        }
        
        /// <summary>
        /// Computed from Collections and the stored Guid, and excluded from XML. Only the
        /// "collection" attribute is persisted.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        [SoaSelectionAccessor()]
        public Collection SelectedCollection {
            get {
                if ((this.Collections == null)) {
                    return null;
                }
                // Returns the first item whose Equals accepts the stored Guid as an object. It
                // returns null when nothing matches or the list is null.
                foreach (Collection collection in this.Collections) {
                    if (collection.Equals((object)this.collectionField)) {
                        return collection;
                    }
                }
                return null;
            }
            set {
                // With no list, the selection is cleared to Guid.Empty through the Collection
                // property, which raises "Collection" only when the stored value was something
                // else.
                if ((this.Collections == null)) {
                    this.Collection = Guid.Empty;
                    return;
                }
                Guid identifier = Guid.Empty;
                // The loop does not stop at a match, so if several items accept the value, the
                // identifier of the last one wins. With no match, identifier stays Guid.Empty.
                foreach (Collection collection in this.Collections) {
                    if (collection.Equals((object)value)) {
                        identifier = collection.Identifier;
                    }
                }
                // Goes through the Collection setter, so "Collection" is raised only when the
                // resolved identifier differs from the stored one. SelectedCollection itself is
                // never announced.
                this.Collection = identifier;
            }
        }

        [SoaExclusiveCollection()]
        [System.Xml.Serialization.XmlElementAttribute("Collection", Namespace="urn:obratia.net:soa:core")]
        public System.Collections.ObjectModel.ObservableCollection<Collection> Collections {
            get {
                return this.collectionsField;
            }
            set {
                if ((this.collectionsField == value)) {
                    return;
                }
                this.collectionsField = value;
                this.OnPropertyChanged("Collections");
                if ((this.collectionsField == null)) {
                    return;
                }
                this.collectionsField.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.CollectionsCollectionChanged);
            }
        }
        
        /// <summary>
        /// Raises "Collections" for the list change, then hooks the PropertyChanged of each newly
        /// added item, so later edits inside an item are reported too.
        /// </summary>
        private void CollectionsCollectionChanged(System.Object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            this.OnPropertyChanged("Collections");
            if ((e.NewItems != null)) {
                foreach (Collection item in e.NewItems) {
                    item.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.CollectionPropertyChanged);
                }
            }
        }
        
        /// <summary>
        /// Any property change on a contained collection is reported as a change of "Collections",
        /// whatever property changed.
        /// </summary>
        private void CollectionPropertyChanged(System.Object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            this.OnPropertyChanged("Collections");
        }

        /// <summary>
        /// Orders by Order ascending against any IOrderable. For null or any other object it
        /// returns 0, which treats them as equal.
        /// </summary>
        public int CompareTo(object obj) {
            IOrderable orderable = obj as IOrderable;
            return (orderable != null) ? this.Order.CompareTo(orderable.Order) : 0;
        }
    }

    /// <summary>
    /// An observable list that rejects null and repeated items on Add, and can be searched by Guid.
    /// </summary>
    [System.SerializableAttribute()]
    public class EvaluationList : System.Collections.ObjectModel.ObservableCollection<Evaluation> {

        public EvaluationList() {
        }

        /// <summary>
        /// Linear search that returns the first evaluation with the given Identifier, or null when
        /// none matches.
        /// </summary>
        public Evaluation this[System.Guid identifier] {
            get {
                foreach (Evaluation evaluation in this) {
                    if ((evaluation.Identifier == identifier)) {
                        return evaluation;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// This hides the base Add with new instead of overriding it, so a call made through a
        /// Collection&lt;Evaluation&gt; or IList reference runs the base Add and skips both checks.
        /// </summary>
        public new void Add(Evaluation item) {
            if ((item == null)) {
                throw new ArgumentNullException("This list does not allow null items.");
            }
            // Contains relies on Evaluation's Equals, so the duplicate test is only as strict as
            // that equality.
            if (this.Contains(item)) {
                throw new ArgumentException("This list already contains an item with the same unique identifier.");
            }
            base.Add(item);
        }

        /// <summary>
        /// Adds items one at a time through the checked Add. On the first null or duplicate it
        /// throws, and items added before it stay in the list.
        /// </summary>
        public void AddRange(IEnumerable<Evaluation> collection) {
            foreach (Evaluation item in collection) {
                this.Add(item);
            }
        }

        /// <summary>
        /// Raises a Reset notification without changing the contents, so bound listeners re-read
        /// the whole list.
        /// </summary>
        public void Reset() {
            this.OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }
    }

    /// <summary>
    /// Holds the evaluations a Context is scored against and a list of conditions. Neither setter
    /// raises notifications.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRoot("Service", Namespace="urn:obratia.net:soa:core")]
    public class Service : Unique {
        private EvaluationList evaluations;

        private ConditionList conditions;
        
        public Service() {
            evaluations = new EvaluationList();
            conditions = new ConditionList();
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Evaluation", Namespace="urn:obratia.net:soa:core")]
        public EvaluationList Evaluations {
            get {
                return evaluations;
            }
            set {
                this.evaluations = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Condition", Namespace="urn:obratia.net:soa:core")]
        public ConditionList Conditions {
            get {
                return conditions;
            }
            set {
                this.conditions = value;
            }
        }

        /// <summary>
        /// Evaluates the context.
        /// </summary>
        /// <param name="context"> The context.</param>
        /// <param name="score">    
        /// The score is the cumulative value of the merit of each passed evaluation.
        /// </param>
        /// <returns>
        /// Returns true if the evaluation passes and false if it fails. An evaluation
        /// is said to pass if there are no required evaluations or if all required 
        /// evaluations pass.
        /// </returns>
        public bool EvaluateContext(Context context, out int score) {
            // Set first so every return path, including the early ones, leaves a defined score.
            score = 0;
            // If no evaluations are specified always return true to pass.
            if (this.evaluations.Count == 0) {
                // An empty evaluation list passes even when context is null, with score 0.
                return true;
            }
            // Otherwise fail if no context is passed.
            if (context == null) {
                return false;
            }
            // Now iterate through all of the evaluations
            foreach (Evaluation evaluation in this.evaluations) {
                // Find the condition that this applies to.
                Condition condition = context.Conditions[evaluation.Identifier];
                // Evaluate the condition.
                if (evaluation.Evaluate(condition)) {
                    // Add the value. This may be negative. We want the score to retain that information.
                    score = score + evaluation.Merit;
                }
                // If we didn't pass and this was required fail.
                else if (evaluation.IsRequired == true) {
                    // Returns at once, so later evaluations are never run and their merit is not
                    // added, but the partial score stays in the out value. For example, with
                    // merits 5 and -2 passing and then a required evaluation failing, the method
                    // returns false and score is 3.
                    return false;
                }
            }
            // Reached when no required evaluation failed. Optional failures add nothing, so with
            // merits 4 (passes), 7 (optional, fails) and -1 (passes), the method returns true and
            // score is 3.
            return true;
        }

    }
    /// <summary>
    /// A Guid-identified group of Parameter items whose list and item changes all surface as a
    /// "Parameters" property change.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute("ParameterSet", Namespace="urn:obratia.net:soa:core")]
    public class ParameterSet : Unique {
        
        private System.Collections.ObjectModel.ObservableCollection<Parameter> parametersField;

        public ParameterSet() {
            // Assigned through the setter, so the initial list is already hooked for change
            // relays.
            this.Parameters = new System.Collections.ObjectModel.ObservableCollection<Parameter>();
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Parameter", Namespace="urn:obratia.net:soa:core")]
        public System.Collections.ObjectModel.ObservableCollection<Parameter> Parameters {
            get {
                return this.parametersField;
            }
            set {
                if ((this.parametersField == value)) {
                    return;
                }
                this.parametersField = value;
                this.OnPropertyChanged("Parameters");
                if ((this.parametersField == null)) {
                    return;
                }
                this.parametersField.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.ParametersCollectionChanged);
            }
        }
        
        /// <summary>
        /// Raises "Parameters" and subscribes to each newly added parameter, so later edits to a
        /// single parameter are reported through its parent set.
        /// </summary>
        private void ParametersCollectionChanged(System.Object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            this.OnPropertyChanged("Parameters");
            if ((e.NewItems != null)) {
                foreach (Parameter item in e.NewItems) {
                    item.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.ParameterPropertyChanged);
                }
            }
        }
        
        private void ParameterPropertyChanged(System.Object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            this.OnPropertyChanged("Parameters");
        }
    }
    
    /// <summary>
    /// Manages a list of ParameterSets built from a template, with name, enabled flag, Min, Max,
    /// category and order. It sorts by Order through CompareTo.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlRootAttribute("ParameterSetCollection", Namespace="urn:obratia.net:soa:core")]
    public class ParameterSetCollection : Unique, IComparable, IOrderable {
        private string nameField;

        private string descriptionField;

        private System.Collections.ObjectModel.ObservableCollection<ParameterSet> parameterSetsField;

        private ParameterSet parameterSetTemplateField;

        private bool enabledField;

        private int minField;

        private int maxField;

        private System.Guid categoryField;

        private int orderField;

        public ParameterSetCollection() {
            this.ParameterSets = new System.Collections.ObjectModel.ObservableCollection<ParameterSet>();
        }
        
        /// <summary>
        /// Chains to the default constructor first, so the ParameterSets list exists and is hooked
        /// before the template is attached.
        /// </summary>
        public ParameterSetCollection(ParameterSet parameterSetTemplate) : this() {
            this.ParameterSetTemplate = parameterSetTemplate;
        }

        [System.Xml.Serialization.XmlAttributeAttribute("name", Namespace="urn:obratia.net:soa:core")]
        public string Name {
            get {
                return this.nameField;
            }
            set {
                if ((string.Compare(this.nameField, value, true) == 0)) {
                    return;
                }
                this.nameField = value;
                this.OnPropertyChanged("Name");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("description", Namespace="urn:obratia.net:soa:core")]
        public string Description {
            get {
                return this.descriptionField;
            }
            set {
                if ((string.Compare(this.descriptionField, value, true) == 0)) {
                    return;
                }
                this.descriptionField = value;
                this.OnPropertyChanged("Description");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("enabled", Namespace="urn:obratia.net:soa:core")]
        public bool Enabled {
            get {
                return this.enabledField;
            }
            set {
                if ((this.enabledField == value)) {
                    return;
                }
                this.enabledField = value;
                this.OnPropertyChanged("Enabled");
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute("min", Namespace="urn:obratia.net:soa:core")]
        public int Min {
            get {
                return this.minField;
            }
            set {
                if ((this.minField == value)) {
                    return;
                }
                this.minField = value;
                this.OnPropertyChanged("Min");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("max", Namespace="urn:obratia.net:soa:core")]
        public int Max {
            get {
                return this.maxField;
            }
            set {
                if ((this.maxField == value)) {
                    return;
                }
                this.maxField = value;
                this.OnPropertyChanged("Max");
            }
        }

        /// <summary>
        /// Excluded from XML. It is persisted only through CategoryValue as the "category"
        /// attribute.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public System.Guid Category {
            get {
                return this.categoryField;
            }
            set {
                if ((this.categoryField == value)) {
                    return;
                }
                this.categoryField = value;
                this.OnPropertyChanged("Category");
            }
        }
        
        /// <summary>
        /// The string form of Category used for XML. Returning null for Guid.Empty means
        /// XmlSerializer leaves the attribute out.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("category", Namespace="urn:obratia.net:soa:core")]
        public string CategoryValue {
            get {
                if ((this.categoryField == System.Guid.Empty)) {
                    return null;
                }
                return System.Xml.XmlConvert.ToString(this.categoryField);
            }
            // Writes the field directly, so reading this attribute back never raises a "Category"
            // notification.
            set {
                try {
                    // An empty string is mapped to Guid.Empty before parsing is attempted.
                    if ((value == "")) {
                        this.categoryField = System.Guid.Empty;
                    }
                    else {
                        this.categoryField = System.Xml.XmlConvert.ToGuid(value);
                    }
                }
                catch (Exception) {
                    // Any exception from parsing, for example text that is not a Guid, results in
                    // Guid.Empty instead of a failure.
                    this.categoryField = System.Guid.Empty;
                }
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute("order", Namespace="urn:obratia.net:soa:core")]
        public int Order {
            get {
                return this.orderField;
            }
            set {
                if ((value == this.orderField)) {
                    return;
                }
                this.orderField = value;
                this.OnPropertyChanged("Order");
            }
        }

        /// <summary>
        /// The set that Add clones. Its own property changes are relayed as "ParameterSetTemplate".
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ParameterSetTemplate", Namespace="urn:obratia.net:soa:core")]
        public ParameterSet ParameterSetTemplate {
            get {
                return this.parameterSetTemplateField;
            }
            set {
                if ((this.parameterSetTemplateField == value)) {
                    return;
                }
                this.parameterSetTemplateField = value;
                this.OnPropertyChanged("ParameterSetTemplate");
                if ((this.parameterSetTemplateField == null)) {
                    return;
                }
                this.parameterSetTemplateField.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.parameterSetTemplate_PropertyChanged);
            }
        }
        
        private void parameterSetTemplate_PropertyChanged(System.Object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            this.OnPropertyChanged("ParameterSetTemplate");
        }

        /// <summary>
        /// Besides the same-reference check, the setter hooks CollectionChanged, which in turn
        /// hooks each added set's PropertyChanged.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("ParameterSet", Namespace="urn:obratia.net:soa:core")]
        public System.Collections.ObjectModel.ObservableCollection<ParameterSet> ParameterSets {
            get {
                return this.parameterSetsField;
            }
            set {
                if ((this.parameterSetsField == value)) {
                    return;
                }
                this.parameterSetsField = value;
                this.OnPropertyChanged("ParameterSets");
                if ((this.parameterSetsField == null)) {
                    return;
                }
                this.parameterSetsField.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(this.ParameterSetsCollectionChanged);
            }
        }
        
        private void ParameterSetsCollectionChanged(System.Object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            this.OnPropertyChanged("ParameterSets");
            if ((e.NewItems != null)) {
                foreach (ParameterSet item in e.NewItems) {
                    item.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.ParameterSetPropertyChanged);
                }
            }
        }
        
        private void ParameterSetPropertyChanged(System.Object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            this.OnPropertyChanged("ParameterSets");
        }

        /// <summary>
        /// Creates and appends a copy of the template. Min is not checked here or in either Delete
        /// overload.
        /// </summary>
        public ParameterSet Add() {
            // A Max of zero or below means no limit. With Max 3 and three sets present, the call
            // throws before any clone is made.
            if ((this.Max > 0) && (this.ParameterSets.Count >= this.Max)) {
                throw new InvalidOperationException("Unable to add new ParameterSet; ParameterSets collection already contains the maximum number of entries permitted");
            }
            if ((this.ParameterSetTemplate == null)) {
                throw new InvalidOperationException("Unable to add new ParameterSet, ParameterSetTemplate is null");
            }            
            // The copy comes from the template's Clone method and is cast with as, so its contents
            // depend on how ParameterSet clones.
            ParameterSet result = this.ParameterSetTemplate.Clone() as ParameterSet;
            // Every new set starts with Guid.Empty as its identifier, so several sets added this
            // way share the same identifier until something assigns real ones.
            result.Identifier = default(Guid);
            // Adding to the observable list raises "ParameterSets" and hooks the new set's
            // PropertyChanged through ParameterSetsCollectionChanged.
            this.parameterSetsField.Add(result);
            return result;
        }

        public void Delete(ParameterSet parameterSet) {
            // Collection.Remove returns false without throwing when the set is not in the list.
            this.ParameterSets.Remove(parameterSet);
        }

        public void Delete(System.Guid identifier) {
            // Single throws InvalidOperationException when no set or more than one set has this
            // identifier, such as two freshly added sets that both still have Guid.Empty.
            this.ParameterSets.Remove(this.ParameterSets.Single(ps=>ps.Identifier == identifier));
        }

        /// <summary>
        /// Same rule as Selection.CompareTo: ascending by Order, and 0 for any argument that is not
        /// IOrderable.
        /// </summary>
        public int CompareTo(object obj) {
            IOrderable orderable = obj as IOrderable;
            return (orderable != null) ? this.Order.CompareTo(orderable.Order) : 0;
        }
    }
}

#pragma warning restore 1591
