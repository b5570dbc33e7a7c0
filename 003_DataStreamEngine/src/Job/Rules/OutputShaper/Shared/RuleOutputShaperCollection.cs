namespace DataStream.Engine.Job.Rules.OutputShaper.Shared
{
    /// <summary>
    /// Ordered set of output-shaper rules belonging to one JobRules owner.
    /// </summary>
    public class RuleOutputShaperCollection :
        JobRuleCollection_Base<RuleShaper_Base>
    {
        #region Instance . . .
        /// <summary>
        /// Initializes a new instance of the <see cref="RuleOutputShaperCollection"/> class.
        /// </summary>
        /// <param name="rsOwner">The rule set owner.</param>
        internal RuleOutputShaperCollection(JobRules rsOwner) :
            base(rsOwner)
        { }



        /// <summary>
        /// Initializes a new instance of the <see cref="RuleOutputShaperCollection"/> class.
        /// </summary>
        /// <param name="rsOwner">The rule set owner.</param>
        /// <param name="rulesCopy">The rules copy.</param>
        internal RuleOutputShaperCollection(JobRules rsOwner, RuleOutputShaperCollection rulesCopy) :
            base(rsOwner)
        {
            // DEEP COPY ALL THE RULES
            foreach (RuleShaper_Base jobRule in rulesCopy)
            {
                // Each rule is cloned, so the new collection holds no rule objects in common with
                // rulesCopy. The reset follows the loop, which clears whatever these Add calls
                // recorded.
                Add((RuleShaper_Base)jobRule.Clone());
            }

            // RESET THE STATE COUNTERS
            ChangeCountReset();
        }
        #endregion
    }
}
