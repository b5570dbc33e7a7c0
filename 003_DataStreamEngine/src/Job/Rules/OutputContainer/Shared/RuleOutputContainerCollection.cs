/*
 * Holds the output container rules of a JobRules owner. The copy constructor adds a Clone of each
 * source rule rather than the rule itself, then calls ChangeCountReset once all adds are done.
 */
namespace DataStream.Engine.Job.Rules.OutputContainer.Shared
{
    public class RuleOutputContainerCollection : JobRuleCollection_Base<RuleOutput_Base>
    {
        #region Constructors and Destructor

        internal RuleOutputContainerCollection(JobRules rsOwner) : base(rsOwner)
        {
        }

        internal RuleOutputContainerCollection(JobRules rsOwner, RuleOutputContainerCollection rulesCopy) : base(rsOwner)
        {
            foreach ( RuleOutput_Base ri in rulesCopy )
            {
                Add((RuleOutput_Base)ri.Clone());
            }

            ChangeCountReset();
        }

        #endregion

    }
}
