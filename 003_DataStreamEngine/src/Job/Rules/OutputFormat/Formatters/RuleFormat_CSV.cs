/*
 * Describes a character-delimited text output rule, which ProcessorFormat_CSV reads when the job
 * runs. It holds a file name template, the text file settings, a delimiter rule and a cell
 * separator. The constructors seed the template and the nested rules, and IDefaultValues can
 * override the encoding, line separator, extra line and cell separator. Clone goes through a
 * private copy constructor that rebuilds the nested rules around the new instance. The rule can
 * run only once it has an output container that resolves to a file store and a non-blank template.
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
using static WelmeLio.Core.Text.Extensions.LineBreak;

namespace DataStream.Engine.Job.Rules.OutputFormat.Formatters
{
    public class RuleFormat_CSV : RuleFormat_Base
    {
        private string _fileNameTemplate;

        private readonly TextFileOutputRule _textFile;
        private readonly DelimetersOutputRule _delimeters;

        /// <summary>
        /// Only the IDefaultValues constructor and the copy constructor assign this, so the
        /// parameterless constructor leaves it at its type's default.
        /// </summary>
        private Format _cellSeperator;

        public RuleFormat_CSV()
        {
            _fileNameTemplate = TokenName.MakeDirectoryTemplateOutput("csv");
            _delimeters = new DelimetersOutputRule(this);
            _textFile = new TextFileOutputRule(this, true);
        }

        public RuleFormat_CSV(IDefaultValues defaultValues)
            : this()
        {
            _textFile.Encoding = defaultValues.Encoding;
            _textFile.LineSeperator = defaultValues.LineSeparator;

            _cellSeperator = defaultValues.CellSeparator;

            _textFile.AppendExtraLine = defaultValues.AppendExtraLine;
        }

        private RuleFormat_CSV(RuleFormat_CSV ruleCopy)
            : base(ruleCopy)
        {
            _fileNameTemplate = ruleCopy.FileNameTemplate;
            // The nested rules are created anew with this instance as owner, so the clone does not
            // hold the source's TextFile or Delimeters objects.
            _delimeters = new DelimetersOutputRule(this, ruleCopy.Delimeters);
            _textFile = new TextFileOutputRule(this, ruleCopy.TextFile);
            _cellSeperator = ruleCopy._cellSeperator;
        }

        #region JobRule_Base Members

        [XmlIgnore]
        public override string TypeName => "Character Delimited Output";

        public string FileNameTemplate
        {
            get => _fileNameTemplate;
            set
            {
                // CanExecute depends on the template, so executability is refreshed only when the
                // value actually changed.
                if (SetAndNotifyChanging(ref _fileNameTemplate, value)) RefreshExecutable();
            }
        }

        public TextFileOutputRule TextFile => _textFile;

        public DelimetersOutput Delimeters => _delimeters;

        public Format CellSeperator
        {
            get => _cellSeperator;
            set => SetAndNotifyChanging(ref _cellSeperator, value);
        }

        public override bool CanExecute()
        {
            return base.CanExecute() && !string.IsNullOrWhiteSpace(_fileNameTemplate);
        }

        #endregion

        #region ICloneable Members

        public override object Clone()
        {
            return new RuleFormat_CSV(this);
        }

        #endregion

        #region RuleFormat_Base Members

        public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment)
        {
            return new ProcessorFormat_CSV(this);
        }

        /// <summary>
        /// Keeps only containers that AsOutputFileStore maps to a file store, and returns that
        /// store's ID rather than containerID itself. Any other container becomes Guid.Empty, which
        /// makes CanExecute false.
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
