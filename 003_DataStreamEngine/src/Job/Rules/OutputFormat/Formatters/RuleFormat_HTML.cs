/*
 * Describes an HTML file output rule, holding a file name template and text file settings that
 * ProcessorFormat_HTML reads at run time. Default values can override the encoding, line separator
 * and extra-line settings, and clones rebuild the TextFile rule around the new owner. Execution
 * needs a file-store container and a non-blank template.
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
    public class RuleFormat_HTML : RuleFormat_Base
    {
        private string _fileNameTemplate;

        private readonly TextFileOutputRule _textFile;

        public RuleFormat_HTML()
        {
            _fileNameTemplate = TokenName.MakeDirectoryTemplateOutput("htm");
            _textFile = new TextFileOutputRule(this, false);
        }

        public RuleFormat_HTML(IDefaultValues defaultValues)
            : this()
        {
            _textFile.Encoding = defaultValues.Encoding;
            _textFile.LineSeperator = defaultValues.LineSeparator;
            _textFile.AppendExtraLine = defaultValues.AppendExtraLine;
        }

        private RuleFormat_HTML(RuleFormat_HTML ruleCopy)
            : base(ruleCopy)
        {
            _fileNameTemplate = ruleCopy.FileNameTemplate;
            // This is a new TextFileOutputRule owned by the clone and built from the source's
            // settings, rather than a reference to the source's instance.
            _textFile = new TextFileOutputRule(this, ruleCopy.TextFile);
        }

        #region JobRule_Base Members

        [XmlIgnore]
        public override string TypeName => "HTML Output";

        public string FileNameTemplate
        {
            get => _fileNameTemplate;
            set
            {
                if (SetAndNotifyChanging(ref _fileNameTemplate, value)) RefreshExecutable();
            }
        }

        public TextFileOutputRule TextFile => _textFile;

        public override bool CanExecute()
        {
            // For example, a template of "  " fails IsNullOrWhiteSpace, so the rule stays
            // non-executable even with a container set.
            return base.CanExecute() && !string.IsNullOrWhiteSpace(_fileNameTemplate);
        }

        #endregion

        #region ICloneable Members

        public override object Clone()
        {
            return new RuleFormat_HTML(this);
        }

        #endregion

        #region RuleFormat_Base Members

        public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment)
        {
            // The job environment is not passed on; the processor works only from this rule.
            return new ProcessorFormat_HTML(this);
        }

        protected override Guid CleanContainer(IJobRuleRoot rootElement, Guid containerID)
        {
            // As with the other file outputs, a container that has no file store yields
            // Guid.Empty.
            var container = rootElement.ResolveOutputContainer(containerID);
            var fileStore = container.AsOutputFileStore();
            return fileStore?.ID ?? Guid.Empty;
        }

        #endregion
    }
}
