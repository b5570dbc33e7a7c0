namespace DataStream.Engine.Job.Rules.SourceContainer.Shared
{
  public class RuleSourceContainerCollection : JobRuleCollection_Base<RuleSource_Base>
  {
    internal RuleSourceContainerCollection(JobRules rsOwner)
      : base(rsOwner)
    {
    }
    /// <summary>
    /// Each rule is cloned so the copy shares no rule instances; the counter reset makes the new
    /// collection start unchanged.
    /// </summary>
    internal RuleSourceContainerCollection(JobRules rsOwner, RuleSourceContainerCollection rulesCopy)
      : base(rsOwner)
    {
      // Copy the rule list and do not notify the change counter.

      foreach (RuleSource_Base rule in rulesCopy)
        Add((RuleSource_Base)rule.Clone());

      // Reset the change counter.

      ChangeCountReset();
    }
  }
}
