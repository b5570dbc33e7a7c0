/*
 * Describes output into a table of a SQLite database file, holding a file name, a table name
 * template and a cached full path resolved from the job's directory container. CreateFullPath
 * computes ResolvedFileName on first read, and the result stays cached until FileName changes or
 * RefreshPath is called. Both of these clear the cache and announce that ResolvedFileName and
 * ResolvedPath changed. Only directory output containers are accepted, and
 * ProcessorFormat_SQLiteDb is created from the rule at run time.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using DataApp.Shared.Engine.Scripting.Token.Constant;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Processors.OutputFormat.Formatters;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;
using WelmeLio.Core.IO;

namespace DataStream.Engine.Job.Rules.OutputFormat.Formatters
{
    public class RuleFormat_SQLiteDb : RuleFormat_Base, IJobRulePathDependent
    {
        private string _fileName;
        private string _tableNameTemplate;

        /// <summary>
        /// Cache for ResolvedFileName, where null means not yet computed. The copy constructor does
        /// not copy it, so a clone resolves its path afresh.
        /// </summary>
        private string _resolvedFileName;

        public RuleFormat_SQLiteDb()
        {
            _fileName = "Data.sqlite";
            _tableNameTemplate = TokenName.MakeTableTemplate();
        }

        public RuleFormat_SQLiteDb(IDefaultValues defaultValues)
            : this()
        {
        }

        private RuleFormat_SQLiteDb(RuleFormat_SQLiteDb ruleCopy)
            : base(ruleCopy)
        {
            _fileName = ruleCopy._fileName;
            _tableNameTemplate = ruleCopy._tableNameTemplate;
        }

        #region JobRule_Base Members

        [XmlIgnore]
        public override string TypeName => "SQLite Table Output";

        public string FileName
        {
            get => _fileName;
            set
            {
                if (SetAndNotifyChanging(ref _fileName, value))
                {
                    _resolvedFileName = null;
                    RaisePropertyChanged(nameof(ResolvedFileName));
                    RaisePropertyChanged(nameof(ResolvedPath));
                    RefreshExecutable();
                }
            }
        }

        [XmlIgnore]
        public string ResolvedFileName => _resolvedFileName ?? (_resolvedFileName = CreateFullPath());

        [XmlIgnore]
        public string ResolvedPath => string.IsNullOrEmpty(ResolvedFileName) ? string.Empty : Path.GetDirectoryName(ResolvedFileName);

        public string TableNameTemplate
        {
            get => _tableNameTemplate;
            set
            {
                if (SetAndNotifyChanging(ref _tableNameTemplate, value)) RefreshExecutable();
            }
        }

        /// <summary>
        /// Drops the cached path without touching FileName, so the next read of ResolvedFileName
        /// re-resolves against the current container and job location.
        /// </summary>
        public void RefreshPath()
        {
            _resolvedFileName = null;
            RaisePropertyChanged(nameof(ResolvedFileName));
            RaisePropertyChanged(nameof(ResolvedPath));
        }

        public override bool CanExecute()
        {
            return base.CanExecute() && !string.IsNullOrWhiteSpace(_tableNameTemplate);
        }

        #endregion

        #region ICloneable Members

        public override object Clone()
        {
            return new RuleFormat_SQLiteDb(this);
        }

        #endregion

        #region RuleFormat_Base Members

        public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment)
        {
            return new ProcessorFormat_SQLiteDb(this);
        }

        protected override Guid CleanContainer(IJobRuleRoot rootElement, Guid containerID)
        {
            var container = rootElement.ResolveOutputContainer(containerID);
            var containerRule = container as RuleOutput_Directory;
            return containerRule?.ID ?? Guid.Empty;
        }

        #endregion

        #region Private\Protected Methods

        private string CreateFullPath()
        {
            var rootJob = Parent.GetRootElement();

            var path = string.Empty;
            var usingJobFolder = true;
            // With no root element the path stays empty. With a root, a directory container's
            // ResolvedPath wins and the job's FilePath is the fallback.
            if (rootJob != null)
            {
                var outContainer = rootJob.ResolveOutputContainer(ContainerID) as RuleOutput_Directory;
                if (outContainer != null)
                {
                    path = outContainer.ResolvedPath;
                    usingJobFolder = false;
                }
                else
                    path = rootJob.FilePath;
            }

            // A container's path is used as given, but an empty or non-existent job path falls
            // back to the user's Personal folder. For example, with no root the file is placed in
            // the Personal folder under the name Data.sqlite.
            if (usingJobFolder && !Directory.Exists(path)) path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            return LocalPath.FullPath(path, _fileName);
        }

        #endregion
    }
}
