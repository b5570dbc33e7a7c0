using DataApp.Shared.Engine.Helper;
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Processors.SourceContainer.Containers;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;
using System.Linq;
using System.Xml.Serialization;

namespace DataStream.Engine.Job.Rules.SourceContainer.Containers
{
  /// <summary>
  /// Rule for an HTTP source request.
  /// </summary>
  public class RuleSource_HTTPRequest : RuleSource_Base
  {
    #region Members
    /// <summary>
    /// Created in every constructor and owned by this rule. A copy gets its own collection.
    /// </summary>
    private readonly WebResourceCollection _resourceCollection;
    private string _sourcePath = string.Empty;

    #endregion
    #region Constructors

    public RuleSource_HTTPRequest()
    {
      // Create the web resource collection.
      _resourceCollection = new WebResourceCollection(this);
    }
    public RuleSource_HTTPRequest(IDefaultValues defaultValues)
      : this()
    {
      // Setup the specific settings for this element.
    }
    // Private constructor used strictly to copy the
    // rule without copying the rule container.

    private RuleSource_HTTPRequest(RuleSource_HTTPRequest ruleCopy) : base(ruleCopy)
    {
      // Setup and copy container settings.

      _sourcePath = ruleCopy._sourcePath;
      // The clone gets a new collection of copied resources owned by the clone.
      _resourceCollection = new WebResourceCollection(this, ruleCopy.WebResources);
    }

    #endregion
    #region Properties

    [XmlIgnore]
    public override string TypeName => "HTTP Source Container";
    public string SourcePath
    {
      get => _sourcePath;
      // The value is stored in its cleaned form, so the getter may differ from what was assigned.
      // A refresh happens only when the cleaned value actually changes.
      set { if (SetAndNotifyChanging(ref _sourcePath, PathHelper.CleanRemoteFilePath(value), nameof(SourcePath), NotifyBeforeChange)) RefreshExecutable(); }
    }

    public WebResourceCollection WebResources => _resourceCollection;
    #endregion
    #region Overrides

    /// <summary>
    /// The rule is executable once at least one resource has a non-empty ResourceURL. Resources
    /// with an empty URL are ignored, and SourcePath is not checked.
    /// </summary>
    public override bool CanExecute()
    {
      // Check that we do not have an empty collection.

      return _resourceCollection.Count(resource=> !string.IsNullOrEmpty(resource.ResourceURL)) > 0;
    }
    /// <summary>
    /// The copy constructor rebuilds the resource collection, so the clone shares no WebResource
    /// objects with this rule.
    /// </summary>
    public override object Clone()
    {
      // Create a clone of the current rule.

      return new RuleSource_HTTPRequest(this);
    }
    public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment)
    {
      // Create the processor used to process this rule profile.

      return new ProcessorSource_HTTPRequest(this);
    }

    #endregion
  }
}
