/*
 * Describes output that renders records through a text template into files. A new rule gets a
 * "txt" file name template from TokenName, a default merge template from TemplateMacro and its own
 * TextFileOutputRule whose parent is this rule. The IDefaultValues constructor then overwrites the
 * text file's encoding, line separator and extra-line setting. CanExecute adds non-blank file name
 * and template checks to the base test, and CleanContainer keeps a container ID only when it
 * resolves to a directory container.
 */
using System;
using System.Xml.Serialization;
using DataApp.Shared.Engine.Scripting.Constant;
using DataApp.Shared.Engine.Scripting.Template;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Rules.Model;
using DataStream.Engine.Job.Rules.OutputContainer.Containers;
using DataStream.Engine.Job.Rules.OutputContainer.Shared;
using WelmeLio.Core.Common;
using DataStream.Engine.Job.Processors.OutputFormat.Formatters;
using DataApp.Shared.Engine.Scripting.Token.Constant;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;

namespace DataStream.Engine.Job.Rules.OutputFormat.Formatters
{
    public class RuleFormat_TextTemplate : RuleFormat_Base
    {
        #region Private Fields

        private string _fileNameTemplate;
        /// <summary>
        /// Readonly and owned by this rule; a copy builds a fresh TextFileOutputRule parented to
        /// the copy rather than sharing this one.
        /// </summary>
        private readonly TextFileOutputRule _textFile;
        private string _textTemplate = String.Empty;
        /// <summary>
        /// The default constructor does not set it, so it starts at the enum's default value.
        /// </summary>
        private ScriptDialect _scriptDialect;

        #endregion

        #region Constructors and Destructor

        public RuleFormat_TextTemplate()
        {
            _fileNameTemplate = TokenName.MakeDirectoryTemplateOutput("txt");
            _textFile = new TextFileOutputRule(this, false);

            _textTemplate = TemplateMacro.GetDefaultMergeTemplate();
        }

        public RuleFormat_TextTemplate(IDefaultValues defaultValues) : this()
        {
            _textFile.Encoding = defaultValues.Encoding;
            _textFile.LineSeperator = defaultValues.LineSeparator;
            _textFile.AppendExtraLine = defaultValues.AppendExtraLine;
        }

        private RuleFormat_TextTemplate(RuleFormat_TextTemplate ruleCopy) : base(ruleCopy)
        {
            _fileNameTemplate = ruleCopy.FileNameTemplate;
            _textFile = new TextFileOutputRule(this, ruleCopy.TextFile);

            _textTemplate = ruleCopy.TextTemplate;
            _scriptDialect = ruleCopy.ScriptDialect;
        }

        #endregion

        #region Base Overrides

        [XmlIgnore]
        public override string TypeName => "Text Template Output";

        #endregion

        #region Public Properties

        public string FileNameTemplate
        {
            get => _fileNameTemplate;
            set
            {
                if ( SetAndNotifyChanging( ref _fileNameTemplate, value, NotifyBeforeChange ) )
                    RefreshExecutable();
            }
        }

        public TextFileOutputRule TextFile => _textFile;

        public string TextTemplate
        {
            get => _textTemplate;
            set
            {
                if ( SetAndNotifyChanging( ref _textTemplate, value, NotifyBeforeChange ) )
                    RefreshExecutable();
            }
        }

        public ScriptDialect ScriptDialect
        {
            get => _scriptDialect;
            // There is no RefreshExecutable call here because CanExecute does not read the
            // dialect.
            set => SetAndNotifyChanging( ref _scriptDialect, value, NotifyBeforeChange );
        }

        #endregion

        #region Public Members
        
        public override bool CanExecute()
        {
            return base.CanExecute() && !String.IsNullOrWhiteSpace( _fileNameTemplate ) && !String.IsNullOrWhiteSpace( _textTemplate );
        }

        public override object Clone()
        {
            return new RuleFormat_TextTemplate( this );
        }

        public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment)
        {
            return new ProcessorFormat_TextTemplate( this );
        }

        #endregion

        /// <summary>
        /// Resolves the ID against the root. A null result or any container type other than
        /// RuleOutput_Directory fails the pattern and yields Guid.Empty, so an Azure Blob or SQL
        /// Server container is dropped.
        /// </summary>
        protected override Guid CleanContainer(IJobRuleRoot rootElement, Guid containerID)
        {
            if (rootElement.ResolveOutputContainer(containerID) is RuleOutput_Directory container)
                return container.ID;
            return Guid.Empty;
        }
    }
}
