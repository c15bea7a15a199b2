/*
 * Stores an evaluation's operator, qualifier, merit and operand as XML attributes, and each setter
 * raises PropertyChanged only when the value really changes. Evaluate turns the operand text into
 * a value of the condition's type. It settles equality and inequality with Equals, and the four
 * ordering operators by the sign of the condition's CompareTo against that value.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Obratia.Soa.Vocabulary
{
    /// <summary>
    /// A test of one condition, named by Identifier: the condition's value is compared with Operand
    /// by Operator. A passed evaluation scores its Merit; a required one that fails fails the
    /// whole context.
    /// </summary>
    [Serializable]
    [XmlRoot("Evaluation", Namespace = "urn:obratia.net:soa:core")]
    public class Evaluation : Unique
    {
        private Operator @operator;
        private QualifierType qualifier;
        private int merit;
        private string operand;

        [XmlAttribute("operator", Namespace = "urn:obratia.net:soa:core")]
        public Operator Operator
        {
            get { return @operator; }
            set
            {
                // Unchanged values raise nothing; the other three setters follow the same rule.
                if (@operator == value)
                {
                    return;
                }
                @operator = value;
                OnPropertyChanged("Operator");
            }
        }

        [XmlAttribute("qualifier", Namespace = "urn:obratia.net:soa:core")]
        public QualifierType Qualifier
        {
            get { return qualifier; }
            set
            {
                if (qualifier == value)
                {
                    return;
                }
                qualifier = value;
                OnPropertyChanged("Qualifier");
            }
        }

        [XmlIgnore]
        public bool IsRequired
        {
            // True only for QualifierType.Required; every other qualifier reads false.
            get { return qualifier == QualifierType.Required; }
        }

        [XmlAttribute("merit", Namespace = "urn:obratia.net:soa:core")]
        public int Merit
        {
            get { return merit; }
            set
            {
                if (merit == value)
                {
                    return;
                }
                merit = value;
                OnPropertyChanged("Merit");
            }
        }

        /// <summary>
        /// The value compared with, as invariant text of the condition's value type.
        /// </summary>
        [XmlAttribute("operand", Namespace = "urn:obratia.net:soa:core")]
        public string Operand
        {
            get { return operand; }
            set
            {
                if (operand == value)
                {
                    return;
                }
                operand = value;
                OnPropertyChanged("Operand");
            }
        }

        /// <summary>
        /// A missing condition or a condition without a value fails.
        /// </summary>
        public bool Evaluate(Condition condition)
        {
            // These checks come first, so no conversion is attempted when there is no value to
            // compare.
            if (condition == null || condition.Value == null)
            {
                return false;
            }
            // The operand text becomes a value of the condition's own type, so Equals and
            // CompareTo compare like with like: with an Int32 value type, "5" gives the boxed int
            // 5, which equals a condition value of 5.
            object other = TypeDescriptor.GetConverter(condition.ValueType).ConvertFromInvariantString(operand);
            if (@operator == Operator.Equality)
            {
                return condition.Value.Equals(other);
            }
            if (@operator == Operator.Inequality)
            {
                return !condition.Value.Equals(other);
            }
            // Only the sign matters: for order 0, GreaterThanOrEqual and LessThanOrEqual hold
            // while GreaterThan and LessThan fail.
            int order = condition.CompareTo(other);
            switch (@operator)
            {
                case Operator.GreaterThan:
                    return order > 0;
                case Operator.LessThan:
                    return order < 0;
                case Operator.GreaterThanOrEqual:
                    return order >= 0;
                // Covers LessThanOrEqual and any other operator value not matched above.
                default:
                    return order <= 0;
            }
        }
    }
}
