using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Processors.SourceProfile.Profiles;
using DataStream.Engine.Job.Processors.SourceProfile.Shared;
using DataStream.Engine.Job.Rules.Model;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using System;
using System.Xml.Serialization;

namespace DataStream.Engine.Job.Rules.SourceProfile.Profiles
{
  /// <summary>
  /// Reads tables from XML text files; the file filter defaults to *.xml.
  /// </summary>
  public class RuleProfile_XML : RuleProfile_Base
  {
    #region Members

    private readonly TextFileSourceRule _textFile;
    private string _containerPath;
    private string _elementName;

    #endregion
    #region Constructors

    public RuleProfile_XML()
    {
      // Setup default settings.

      _textFile = new TextFileSourceRule(this, "*.xml");
      _containerPath = "*/records";
      _elementName = "record";
    }
    public RuleProfile_XML(IDefaultValues defaultValues)
      : this()
    {
      // Setup the specific settings for this element.

      _textFile.Encoding = defaultValues.Encoding;
    }
    // Private constructor used strictly to copy the
    // rule without copying the rule container.

    private RuleProfile_XML(RuleProfile_XML ruleCopy) : base(ruleCopy)
    {
      // Setup and copy container settings.

      _textFile = new TextFileSourceRule(this, ruleCopy.TextFile);
      _containerPath = ruleCopy._containerPath;
      _elementName = ruleCopy._elementName;
    }

    #endregion
    #region Properties

    [XmlIgnore]
    public override string TypeName => "XML Table";
    public TextFileSourceRule TextFile => _textFile;
    public string ContainerPath
    {
      get => _containerPath;
      set { if (SetAndNotifyChanging(ref _containerPath, value, nameof(ContainerPath), NotifyBeforeChange)) RefreshExecutable(); }
    }
    public string ElementName
    {
      get => _elementName;
      set { if (SetAndNotifyChanging(ref _elementName, value, nameof(ElementName), NotifyBeforeChange)) RefreshExecutable(); }
    }

    #endregion
    #region Overrides

    public override bool CanExecute()
    {
      // Needs the base checks plus a non-blank file filter and element name; ContainerPath may be
      // empty.
      return
        base.CanExecute() &&
        !string.IsNullOrWhiteSpace(_textFile.FileNameFilter) &&
        !string.IsNullOrWhiteSpace(_elementName);
    }
    public override object Clone()
    {
      // Create a clone of the current rule.

      return new RuleProfile_XML(this);
    }
    public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment)
    {
      // Create the processor used to process this rule profile.

      return new ProcessorProfile_XML(this);
    }
    /// <summary>
    /// Keeps the ID only if it resolves to a source container rule; otherwise Guid.Empty marks that
    /// no container is valid.
    /// </summary>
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
