/*
 * A typed collection of logger rules whose copy constructor adds a Clone of each rule from the
 * source collection under the new owner, then calls ChangeCountReset.
 */
namespace DataStream.Engine.Job.Rules.OutputLogger.Shared
{
    public class RuleOutputLoggerCollection : JobRuleCollection_Base<RuleLogger_Base>
    {
        internal RuleOutputLoggerCollection(JobRules rsOwner)
            : base(rsOwner)
        {
        }

        internal RuleOutputLoggerCollection(JobRules rsOwner, RuleOutputLoggerCollection rulesCopy)
            : base(rsOwner)
        {
            foreach (var ruleConvert in rulesCopy)
                base.Add((RuleLogger_Base) ruleConvert.Clone());

            ChangeCountReset();
        }
    }
}
