/*
 * Describes an Azure Blob Storage output target by connection string, container name and directory
 * path. The container name and directory path pass through PathHelper cleaning before they are
 * stored, and each setter reports the old value through NotifyBeforeChange via
 * SetAndNotifyChanging. CanExecute accepts the rule once the connection string and container name
 * are non-empty; the directory path may stay empty. CreateProcessor hands this rule to a new
 * ProcessorOutput_AzureBlob, and Clone builds a separate rule through the private copy
 * constructor.
 */
using System.Xml.Serialization;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Rules.OutputContainer.Shared;
using WelmeLio.Core.Common;
using DataStream.Engine.Job.Processors.OutputContainer.Containers;
using DataApp.Shared.Engine.Helper;

namespace DataStream.Engine.Job.Rules.OutputContainer.Containers
{
    public class RuleOutput_AzureBlob : RuleOutput_Base
    {
        #region Private Fields

        /// <summary>
        /// All three start as empty strings rather than null, so a new rule fails CanExecute until
        /// the first two are set.
        /// </summary>
        private string _connectionString = string.Empty;
        private string _containerName = string.Empty;
        private string _directoryPath = string.Empty;

        #endregion

        #region Constructors and Destructor

        public RuleOutput_AzureBlob()
        {
        }

        public RuleOutput_AzureBlob(IDefaultValues defaultValues) : this()
        {
        }

        private RuleOutput_AzureBlob(RuleOutput_AzureBlob ruleCopy)
        : base(ruleCopy)
        {
            _connectionString = ruleCopy.ConnectionString;
            _containerName = ruleCopy.ContainerName;
            _directoryPath = ruleCopy.DirectoryPath;
        }

        #endregion

        #region Base Overrides

        [XmlIgnore]
        public override string TypeName => "Azure Blob Output Container";

        #endregion

        #region Public Properties

        public string ConnectionString
        {
            get => _connectionString;
            set
            {
                // RefreshExecutable runs only when SetAndNotifyChanging reports a change, so
                // assigning the same string again stays silent.
                if ( SetAndNotifyChanging( ref _connectionString, value, NotifyBeforeChange ) )
                    RefreshExecutable();
            }
        }

        public string ContainerName
        {
            get => _containerName;
            set
            {
                value = PathHelper.CleanContainerName( value );
                if ( SetAndNotifyChanging( ref _containerName, value, NotifyBeforeChange ) )
                    RefreshExecutable();
            }
        }

        public string DirectoryPath
        {
            get => _directoryPath;
            set
            {
                value = PathHelper.CleanRemoteFilePath( value );
                // There is no RefreshExecutable call here because CanExecute does not read the
                // directory path.
                SetAndNotifyChanging( ref _directoryPath, value, NotifyBeforeChange );
            }
        }

        #endregion

        #region Public Members

        public override bool CanExecute()
        {
            return !string.IsNullOrEmpty( _connectionString ) && !string.IsNullOrEmpty( _containerName );
        }

        public override object Clone()
        {
            return new RuleOutput_AzureBlob( this );
        }

        public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment)
        {
            return new ProcessorOutput_AzureBlob( this );
        }

        #endregion
        
    }
}
