/*
 * Holds the job's source profiles. The copying constructor fills the new collection with clones of
 * another collection's profiles and then calls ChangeCountReset, so the adds made while copying
 * are passed through the same ownership and index handling as any other add.
 */
using DataStream.Engine.Job.Rules.SourceProfile.Shared;

namespace DataStream.Engine.Job.Rules.SourceProfile.Shared {
    public class RuleSourceProfileCollection : JobRuleCollection_Base<RuleProfile_Base> {

        #region Constructors (2)

        internal RuleSourceProfileCollection(JobRules rsOwner)
        : base(rsOwner) {
        }

        internal RuleSourceProfileCollection(JobRules rsOwner, RuleSourceProfileCollection rulesCopy)
        : base(rsOwner) {
            foreach (RuleProfile_Base ruleProfile in rulesCopy) {
                Add((RuleProfile_Base)ruleProfile.Clone());
            }
            ChangeCountReset();
        }

        #endregion Constructors
    }
}
