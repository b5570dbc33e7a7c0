/*
 * A typed collection of output format rules whose copy constructor fills the new collection with a
 * Clone of each rule from another, then calls ChangeCountReset.
 */
namespace DataStream.Engine.Job.Rules.OutputFormat.Shared
{
    public class RuleOutputFormatCollection : JobRuleCollection_Base<RuleFormat_Base>
    {
        internal RuleOutputFormatCollection(JobRules rsOwner)
            : base(rsOwner)
        {
        }

        internal RuleOutputFormatCollection(JobRules rsOwner, RuleOutputFormatCollection rulesCopy)
            : base(rsOwner)
        {
            foreach (var ruleConvert in rulesCopy)
                base.Add((RuleFormat_Base) ruleConvert.Clone());

            ChangeCountReset();
        }
    }
}
