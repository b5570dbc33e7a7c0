/*
 * Describes a log file output, from which ProcessorLogger_File is created when the job runs. It
 * holds a file name template, an encoding choice and an encoding-specific string. The encoding
 * starts as Unicode and can be replaced by the default values' encoding. Only directory containers
 * are accepted, and the logger can run once it has one and a non-blank template.
 */
using System;
using System.Xml.Serialization;
using DataApp.Shared.Engine.Scripting.Token.Constant;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Processors.OutputLogger.Formaters;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using DataStream.Engine.Job.Rules.OutputLogger.Shared;
using WelmeLio.Core.Text.TextFile;

namespace DataStream.Engine.Job.Rules.OutputLogger.Loggers
{
    public class RuleLogger_File : RuleLogger_Base
    {
        private string _fileNameTemplate;

        private TextFileEncoding.EncodingSupported _fileEncoding = TextFileEncoding.EncodingSupported.Unicode;
        /// <summary>
        /// Starts as an empty string and is copied to clones alongside the encoding; IDefaultValues
        /// does not set it.
        /// </summary>
        private string _encodingSpecific = string.Empty;

        public RuleLogger_File()
        {
            _fileNameTemplate = TokenName.MakeDirectoryTemplateLog("log");
        }

        public RuleLogger_File(IDefaultValues defaultValues)
            : this()
        {
            // Only the encoding is taken from the defaults, and the template keeps the value set
            // by the parameterless constructor.
            _fileEncoding = defaultValues.Encoding;
        }

        private RuleLogger_File(RuleLogger_File ruleCopy)
            : base(ruleCopy)
        {
            _fileNameTemplate = ruleCopy.FileNameTemplate;

            _fileEncoding = ruleCopy._fileEncoding;
            _encodingSpecific = ruleCopy.EncodingSpecific;
        }

        #region JobRule_Base Members

        [XmlIgnore]
        public override string TypeName => "Log File Output";

        public string FileNameTemplate
        {
            get => _fileNameTemplate;
            set => SetAndNotifyChanging(ref _fileNameTemplate, value);
        }

        public TextFileEncoding.EncodingSupported Encoding
        {
            get => _fileEncoding;
            set => SetAndNotifyChanging(ref _fileEncoding, value);
        }

        public string EncodingSpecific
        {
            get => _encodingSpecific;
            set => SetAndNotifyChanging(ref _encodingSpecific, value);
        }

        public override bool CanExecute()
        {
            return base.CanExecute() && !string.IsNullOrWhiteSpace(_fileNameTemplate);
        }

        #endregion

        #region ICloneable Members

        public override object Clone()
        {
            return new RuleLogger_File(this);
        }

        #endregion

        #region RuleFormat_Base Members

        public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment)
        {
            // The environment argument is not used.
            return new ProcessorLogger_File(this);
        }

        /// <summary>
        /// A non-directory container, or none at all, yields Guid.Empty and so fails the base
        /// CanExecute check.
        /// </summary>
        protected override Guid CleanContainer(IJobRuleRoot rootElement, Guid containerID)
        {
            var container = rootElement.ResolveOutputContainer(containerID);
            var containerRule = container as RuleOutput_Directory;
            return containerRule?.ID ?? Guid.Empty;
        }

        #endregion
    }
}
