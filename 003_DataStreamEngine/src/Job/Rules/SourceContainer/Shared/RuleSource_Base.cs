using DataStream.Engine.Job.Constant;
using System.Xml.Serialization;

namespace DataStream.Engine.Job.Rules.SourceContainer.Shared
{
  /// <summary>
  /// Abstract class for a source container rule.
  /// </summary>
  public abstract class RuleSource_Base : JobRule_Base
  {
    #region Constructors

    // Set this to protected so the derived classes are the
    // only creatable classes based on this base class.

    protected RuleSource_Base()
    {
      // Left for documentation purposes such that
      // protected constructors are used.
    }

    // Protected constructor used strictly to copy the
    // rule without copying the rule container.

    protected RuleSource_Base(RuleSource_Base ruleCopy)
      : base(ruleCopy)
    {
    }

    #endregion
    #region Overrides

    /// <summary>
    /// Every source container reports the same class. XmlIgnore keeps these computed values out of
    /// serialized output.
    /// </summary>
    [XmlIgnore]
    public override JobClass JobClass => JobClass.SourceContainer;
    [XmlIgnore]
    public override string ClassName => "Source Container";

    #endregion
  }
}
