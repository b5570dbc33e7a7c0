using DataApp.Shared.Engine.Helper;
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Processors.SourceContainer.Containers;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;
using WelmeLio.Core.IO;
using System.IO;
using System.Xml.Serialization;

namespace DataStream.Engine.Job.Rules.SourceContainer.Containers
{
  /// <summary>
  /// Rule for a directory container.
  /// </summary>
  public class RuleSource_Directory : RuleSource_Base, IJobRulePathDependent
  {
    #region Members

    /// <summary>
    /// Cache for ResolvedPath; null means it is rebuilt on the next read.
    /// </summary>
    private string _resolvedPath;
    private string _directoryPath = string.Empty;
    /// <summary>
    /// New rules recurse into subdirectories by default.
    /// </summary>
    private bool _recurseDirectory = true;

    #endregion
    #region Constructors

    public RuleSource_Directory()
    {
      // Left for documentation purposes that a parameterless
      // constructor is required for serialization purposes.
    }
    public RuleSource_Directory(IDefaultValues defaultValues)
      : this()
    {
      // Setup the specific settings for this element.
    }
    // Private constructor used strictly to copy the
    // rule without copying the rule container.

    private RuleSource_Directory(RuleSource_Directory ruleCopy) : base(ruleCopy)
    {
      // Setup and copy container settings.

      _directoryPath = ruleCopy.DirectoryPath;
      // The resolved path is not copied, so the clone resolves it again against its own parent.
      _recurseDirectory = ruleCopy.RecurseDirectory;
    }

    #endregion
    #region Properties

    [XmlIgnore]
    public override string TypeName => "Directory Source Container";
    public string DirectoryPath
    {
      get => _directoryPath;
      // A change clears the cache and re-evaluates CanExecute, because CanExecute depends on the
      // resolved path.
      set 
      {
        // Set the local file path such that 
        // any .\ or ..\ are cleaned accordingly.
        value = PathHelper.CleanLocalFilePath(value);
        
        // Save and clean the path location.
        if (SetAndNotifyChanging(ref _directoryPath, value, nameof(DirectoryPath), NotifyBeforeChange))
        {
          // Destroy the "resolved" file path to force 
          // recreation for next use.

          _resolvedPath = null;

          // Notify the environment it needs to update.

          RaisePropertyChanged(nameof(ResolvedPath));

          // Tell the engine of the change.

          RefreshExecutable();
        }
      }
    }
    public bool RecurseDirectory
    {
      get => _recurseDirectory;
      // Recursion plays no part in CanExecute, so no refresh is needed.
      set => SetAndNotifyChanging(ref _recurseDirectory, value, nameof(RecurseDirectory), NotifyBeforeChange);
    }
    [XmlIgnore]
    public string ResolvedPath
    {
      get
      {
        // Determine if we have a resolved path.

        if (_resolvedPath is null)
          _resolvedPath = CreateFullPath();

        // Provide the resolved path to the caller.

        return _resolvedPath;
      }
    }

    #endregion
    #region Overrides

    public override bool CanExecute()
    {
      // Access the files in a directory - does it exist?

      return Directory.Exists(ResolvedPath);
    }
    public override object Clone()
    {
      // Create a clone of the current rule.

      return new RuleSource_Directory(this);
    }
    public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment)
    {
      // Create the processor used to process this rule profile.

      return new ProcessorSource_Directory(this);
    }

    #endregion
    #region IJobRulePathDependent

    // Provide the ability to refresh after a job path change. We know
    // the job path location after the module has been loaded. Thus we need to
    // refresh any path locations prior to journaling.

    public void RefreshPath()
    {
      // Force a refresh of the full path.

      _resolvedPath = null;

      // Notify the environment it needs to update.

      RaisePropertyChanged(nameof(ResolvedPath));
    }

    #endregion
    #region Methods

    /// <summary>
    /// A relative directory path is resolved against the job file location when a root element
    /// exists.
    /// </summary>
    private string CreateFullPath()
    {
      // Resolve the directory path with the job location
      // to create the full directory path.

      var rule = Parent.GetRootElement();

      // Determine if we are a job file or module file.

      return rule is null
        ? _directoryPath  // Module Execution
        : LocalPath.FullPath(rule.FilePath, _directoryPath); // Job Execution
    }

    #endregion
  }
}
