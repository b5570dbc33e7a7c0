using DataApp.Shared.Engine.Helper;
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Processors.SourceContainer.Containers;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;
using System.Xml.Serialization;

namespace DataStream.Engine.Job.Rules.SourceContainer.Containers
{
  /// <summary>
  /// Rule for supporting Azure Blob container.
  /// </summary>
  public class RuleSource_AzureBlob : RuleSource_Base
  {
    #region Members

    private string _connectionString = string.Empty;
    private string _containerName = string.Empty;
    private string _directoryPath = string.Empty;

    #endregion
    #region Constructors

    public RuleSource_AzureBlob()
    {
      // Left for documentation purposes that a parameterless
      // constructor is required for serialization purposes.
    }
    public RuleSource_AzureBlob(IDefaultValues defaultValues)
      : this()
    {
      // Setup the specific settings for this element.
    }
    // Private constructor used strictly to copy the
    // rule without copying the rule container.

    private RuleSource_AzureBlob(RuleSource_AzureBlob ruleCopy) : base(ruleCopy)
    {
      // Setup and copy container settings.

      _connectionString = ruleCopy.ConnectionString;
      _containerName = ruleCopy.ContainerName;
      _directoryPath = ruleCopy.DirectoryPath;
    }

    #endregion
    #region Properties

    [XmlIgnore]
    public override string TypeName => "Azure Blob Source Container";
    public string ConnectionString
    {
      get => _connectionString;
      // CanExecute depends on the connection string, so a real change re-evaluates whether the
      // rule can run.
      set { if (SetAndNotifyChanging(ref _connectionString, value, nameof(ConnectionString), NotifyBeforeChange)) RefreshExecutable(); }
    }
    public string ContainerName
    {
      get => _containerName;
      // The cleaned container name is what gets stored and compared, not the raw value passed in.
      set { if (SetAndNotifyChanging(ref _containerName, PathHelper.CleanContainerName(value), nameof(ContainerName), NotifyBeforeChange)) RefreshExecutable(); }
    }
    public string DirectoryPath
    {
      get => _directoryPath;
      // The directory path plays no part in CanExecute, so changing it does not refresh the
      // executable state.
      set => SetAndNotifyChanging(ref _directoryPath, PathHelper.CleanRemoteFilePath(value), nameof(DirectoryPath), NotifyBeforeChange);
    }

    #endregion
    #region Overrides

    public override bool CanExecute()
    {
      // Both the connection string and the container name must be non-empty; an empty directory
      // path is allowed.
      return !string.IsNullOrEmpty(_connectionString) && !string.IsNullOrEmpty(_containerName);
    }
    public override object Clone()
    {
      // Create a clone of the current rule.

      return new RuleSource_AzureBlob(this);
    }
    public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment)
    {
      // Create the processor used to process this rule profile.

      return new ProcessorSource_AzureBlob(this);
    }

    #endregion
  }
}
