/*
 * Describes a JSON file output rule, which ProcessorFormat_JSON reads when the job runs. It holds
 * a file name template, text file settings and two layout flags. Compact format starts on and the
 * root object flag starts off, and IDefaultValues only adjusts the text file settings. Clones copy
 * both flags and rebuild the TextFile rule with the clone as owner. Execution needs a file-store
 * container and a non-blank template.
 */
using System;
using System.Xml.Serialization;
using DataApp.Shared.Engine.Scripting.Token.Constant;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Processors.OutputFormat.Formatters;
using DataStream.Engine.Job.Rules.Model;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;

namespace DataStream.Engine.Job.Rules.OutputFormat.Formatters
{
    public class RuleFormat_JSON : RuleFormat_Base
    {
        private string _fileNameTemplate;

        private readonly TextFileOutputRule _textFile;

        private bool _createRootObject;
        /// <summary>
        /// This is initialized at the field rather than in a constructor, so every construction
        /// path starts with compact output unless the copy constructor overwrites it.
        /// </summary>
        private bool _compactFormat = true;

        public RuleFormat_JSON()
        {
            _fileNameTemplate = TokenName.MakeDirectoryTemplateOutput("json");
            _textFile = new TextFileOutputRule(this, false);
        }

        public RuleFormat_JSON(IDefaultValues defaultValues)
            : this()
        {
            _textFile.Encoding = defaultValues.Encoding;
            _textFile.LineSeperator = defaultValues.LineSeparator;
            _textFile.AppendExtraLine = defaultValues.AppendExtraLine;
        }

        private RuleFormat_JSON(RuleFormat_JSON ruleCopy)
            : base(ruleCopy)
        {
            _fileNameTemplate = ruleCopy.FileNameTemplate;
            _textFile = new TextFileOutputRule(this, ruleCopy._textFile);
            _createRootObject = ruleCopy._createRootObject;
            _compactFormat = ruleCopy._compactFormat;
        }

        #region JobRule_Base Members

        [XmlIgnore]
        public override string TypeName => "JSON Output";

        public string FileNameTemplate
        {
            get => _fileNameTemplate;
            set
            {
                if (SetAndNotifyChanging(ref _fileNameTemplate, value)) RefreshExecutable();
            }
        }

        public TextFileOutputRule TextFile => _textFile;

        public bool CreateRootObject
        {
            get => _createRootObject;
            // These flags take no part in CanExecute, so unlike FileNameTemplate their setters do
            // not refresh executability.
            set => SetAndNotifyChanging(ref _createRootObject, value);
        }

        public bool CompactFormat
        {
            get => _compactFormat;
            set => SetAndNotifyChanging(ref _compactFormat, value);
        }

        public override bool CanExecute()
        {
            return base.CanExecute() && !string.IsNullOrWhiteSpace(_fileNameTemplate);
        }

        #endregion

        #region ICloneable Members

        public override object Clone()
        {
            return new RuleFormat_JSON(this);
        }

        #endregion

        #region RuleFormat_Base Members

        public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment)
        {
            // The jobEnvironment argument is not used here.
            return new ProcessorFormat_JSON(this);
        }

        /// <summary>
        /// Maps the chosen container to its file store's ID, or to Guid.Empty when it has none. The
        /// base ContainerID setter stores whatever this returns.
        /// </summary>
        protected override Guid CleanContainer(IJobRuleRoot rootElement, Guid containerID)
        {
            var container = rootElement.ResolveOutputContainer(containerID);
            var fileStore = container.AsOutputFileStore();
            return fileStore?.ID ?? Guid.Empty;
        }

        #endregion
    }
}
