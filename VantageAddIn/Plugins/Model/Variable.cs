/*
 * Wraps a Condition as a read-only bindable item, exposing its identifier, name, value text and
 * type name for display.
 */
using System;
using Obratia.Soa.Application.Pipeline.Plugins.VantageSdkClient;
using Obratia.Soa.Vocabulary;


namespace Obratia.Soa.Application.Pipeline.Plugins.Model
{
    public class Variable : SdkModelBase
    {
        private Condition condition;

        /// <summary>
        /// Always uses the VantageWcfSdkClient singleton for the base class; a null condition
        /// throws.
        /// </summary>
        internal Variable(Condition condition)
            : base(VantageWcfSdkClient.Instance)
        {
            if (condition == null)
            {
                throw new ArgumentNullException("condition");
            }
            this.condition = condition;
        }

        public Condition Condition
        {
            get
            {
                return this.condition;
            }
        }

        public Guid Identifier
        {
            get
            {
                return this.condition.Identifier;
            }
        }

        public String Name
        {
            get
            {
                return this.condition.Name;
            }
        }

        public String Value
        {
            get
            {
                return this.condition.ValueString;
            }
        }

        /// <summary>
        /// The type is shown as the name of the condition's TypeCode enum value.
        /// </summary>
        public String ValueDataType
        {
            get
            {
                return this.condition.TypeCode.ToString();
            }
        }
    }
}
