/*
 * Describes a local folder output target. DirectoryPath is stored after local path cleaning and
 * may be relative. ResolvedPath turns it into a full path against the job root's FilePath, falling
 * back to the user's Personal folder when that directory does not exist, and caches the result
 * until RefreshPath clears it. CanExecute checks the resolved path: with CreateDirectory on, it
 * only has to be a path that could exist; otherwise the folder must already exist. Clone and
 * CreateProcessor follow the same pattern as the other containers.
 */
using System.IO;
using System.Xml.Serialization;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Rules.OutputContainer.Shared;
using WelmeLio.Core.Common;
using WelmeLio.Core.IO;
using DataApp.Shared.Engine.Helper;
using DataStream.Engine.Job.Processors.OutputContainer.Containers;

namespace DataStream.Engine.Job.Rules.OutputContainer.Containers
{
    public class RuleOutput_Directory : RuleOutput_Base, IJobRulePathDependent
    {
        #region Private Fields

        /// <summary>
        /// Cache for ResolvedPath; null means not yet computed. The copy constructor does not copy
        /// it, so a clone resolves its own path on first use.
        /// </summary>
        private string _resolvedPath = null;

        private string _directoryPath = string.Empty;
        private bool _createDirectory = true;

        #endregion

        #region Constructors and Destructor

        public RuleOutput_Directory()
        {
        }

        public RuleOutput_Directory(IDefaultValues defaultValues) : this()
        {
        }

        private RuleOutput_Directory(RuleOutput_Directory ruleCopy) : base(ruleCopy)
        {
            _directoryPath = ruleCopy.DirectoryPath;
            _createDirectory = ruleCopy.CreateDirectory;
        }

        #endregion

        #region Base Overrides

        [XmlIgnore]
        public override string TypeName => "Directory Output Container";

        #endregion

        #region Public Properties

        public string DirectoryPath
        {
            get => _directoryPath;
            set
            {
                value = PathHelper.CleanLocalFilePath( value );

                if ( SetAndNotifyChanging( ref _directoryPath, value, NotifyBeforeChange ) )
                {
                    // Path-dependent updates run before RefreshExecutable. The cached ResolvedPath
                    // is cleared only by RefreshPath, not by this setter.
                    UpdateJobPaths();
                    RefreshExecutable();
                }
            }
        }

        [XmlIgnore]
        public string ResolvedPath => _resolvedPath ??= CreateFullPath();

        public bool CreateDirectory
        {
            get => _createDirectory;
            set
            {
                if ( SetAndNotifyChanging( ref _createDirectory, value, NotifyBeforeChange ) )
                    RefreshExecutable();
            }
        }

        #endregion

        #region Public Members

        public override bool CanExecute()
        {
            return _createDirectory ? LocalPath.CouldExist( ResolvedPath ) : Directory.Exists( ResolvedPath );
        }

        public override object Clone()
        {
            return new RuleOutput_Directory( this );
        }

        public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment)
        {
            return new ProcessorOutput_Directory( this );
        }

        public void RefreshPath()
        {
            _resolvedPath = null;
            // Anyone who reads ResolvedPath after this event gets a freshly computed value,
            // because the cache is already null.
            RaisePropertyChanged( "ResolvedPath" );
        }
        #endregion

        private string CreateFullPath()
        {
            // When there is no root, parentPath stays empty, Directory.Exists returns false for
            // it, and the Personal folder is used.
            IJobRuleRoot jRoot = Parent.GetRootElement();
            string parentPath = string.Empty;

            if (jRoot != null)
            {
                parentPath = jRoot.FilePath;
            }

            // If there is nothing, default to MyDocuments
            if (!Directory.Exists( parentPath ))
            {
                parentPath = System.Environment.GetFolderPath( System.Environment.SpecialFolder.Personal );
            }

            return LocalPath.FullPath(parentPath, _directoryPath);
        }

    }
}
