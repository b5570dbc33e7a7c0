/*
 * Binds an output delimiter set to a parent rule element. The before-change hook reports the
 * property name and old value to the root element's OnValueChanging, and the after-change hook
 * asks the parent to refresh its executable state. IJobRuleElement calls are forwarded to the
 * parent.
 */
using System.Xml.Serialization;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using WelmeLio.Core.TextTable.Shared;

namespace DataStream.Engine.Job.Rules.Model
{
    public class DelimetersOutputRule : DelimetersOutput, IJobRuleElement
    {

        internal DelimetersOutputRule(IJobRuleElement ruleElement)
            : this( ruleElement, DelimeterSet.CreateCSV() )
        {

        }

        /// <summary>
        /// Chains to the DelimetersOutput copy constructor, so both flags are copied along with the
        /// four chars.
        /// </summary>
        internal DelimetersOutputRule(IJobRuleElement ruleElement, DelimetersOutput tokenSet)
            : base(tokenSet)
        {
            _ruleElement = ruleElement;
        }

        internal DelimetersOutputRule(IJobRuleElement ruleElement, DelimeterSet tokenSet)
            : base(tokenSet)
        {
            _ruleElement = ruleElement;
        }


        private readonly IJobRuleElement _ruleElement;


        [XmlIgnore]
        IJobRuleElement IJobRuleElement.Parent => _ruleElement;

        void IJobRuleElement.RefreshExecutable()
        {
            _ruleElement.RefreshExecutable();
        }

        protected override void NotifyBeforeChange(string propertyName, object oldValue)
        {
            // The null-conditional skips the report when the parent has no root; the parent itself
            // must be non-null here.
            _ruleElement.GetRootElement()?.OnValueChanging( this, propertyName, oldValue );
        }

        protected override void NotifyAfterChange(string propertyName, object newValue)
        {
            _ruleElement.RefreshExecutable();
        }
    }
}
