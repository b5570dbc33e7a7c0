using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Processors.SourceProfile.Profiles;
using DataStream.Engine.Job.Processors.SourceProfile.Shared;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using System;
using System.Linq;
using System.Xml.Serialization;

namespace DataStream.Engine.Job.Rules.SourceProfile.Profiles
{
  /// <summary>
  /// Source profile that reads the tables listed in its table markers.
  /// </summary>
  public class RuleProfile_SQLTable : RuleProfile_Base
  {
    #region Members

    private readonly TableMarkerCollection _tableMarkers;

    #endregion
    #region Constructors

    public RuleProfile_SQLTable()
    {
      // Setup default settings.

      _tableMarkers = new TableMarkerCollection(this);
    }
    public RuleProfile_SQLTable(IDefaultValues defaultValues)
      : this()
    {
      // Setup the specific settings for this element.
    }
    // Private constructor used strictly to copy the
    // rule without copying the rule container.

    private RuleProfile_SQLTable(RuleProfile_SQLTable ruleCopy) : base(ruleCopy)
    {
      // Setup and copy container settings.

      _tableMarkers = new TableMarkerCollection(this, ruleCopy.Tables);
    }

    #endregion
    #region Properties

    [XmlIgnore]
    public override string TypeName => "SQL Table";
    public TableMarkerCollection Tables => _tableMarkers;

    #endregion
    #region Overrides

    /// <summary>
    /// The rule needs the base checks, at least one marker, and no marker with a null or empty
    /// TableName. Whitespace-only table names still pass.
    /// </summary>
    public override bool CanExecute()
    {
      // Determine if we have a container and no missing table names.

      return base.CanExecute() && _tableMarkers.Count > 0 && _tableMarkers.Count(mark => string.IsNullOrEmpty(mark.TableName)) == 0;
    }
    public override object Clone()
    {
      // Create a clone of the current rule.

      return new RuleProfile_SQLTable(this);
    }
    public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment)
    {
      // Create the processor used to process this rule profile.

      return new ProcessorProfile_SQLTable(this);
    }
    protected override Guid CleanContainer(IJobRuleRoot rootElement, Guid containerID)
    {
      // Determine if we even have a container.

      if (rootElement.ResolveSourceContainer(containerID) is RuleSource_Base container)
        return container.ID;

      // Not a valid container.

      return Guid.Empty;
    }

    #endregion
  }
}
