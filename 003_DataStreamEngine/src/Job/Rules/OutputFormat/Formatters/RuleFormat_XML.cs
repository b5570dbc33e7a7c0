/*
 * Describes output written as XML files. A new rule gets an "xml" file name template, table and
 * record names of "Table" and "Record", fields-as-attributes off, and its own TextFileOutputRule,
 * whose encoding, line separator and extra-line setting the IDefaultValues constructor fills.
 * Changing the file name template, either name or the attribute flag notifies and then refreshes
 * executability. CanExecute requires the base check plus a non-blank file name template, table
 * name and record name, so clearing either name stops the rule from running. CleanContainer maps
 * the chosen container through AsOutputFileStore and keeps its ID only when the result is a
 * RuleOutput_Base.
 */
using System;
using System.Xml.Serialization;
using DataApp.Shared.Engine.Scripting.Template;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Rules.Model;
using DataStream.Engine.Job.Rules.OutputContainer.Shared;
using WelmeLio.Core.Common;
using DataStream.Engine.Job.Processors.OutputFormat.Formatters;
using DataApp.Shared.Engine.Scripting.Token.Constant;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;

namespace DataStream.Engine.Job.Rules.OutputFormat.Formatters
{
    public class RuleFormat_XML : RuleFormat_Base
    {
        #region Private Fields

        private string _fileNameTemplate;
        private readonly TextFileOutputRule _textFile;
        private string _tableName;
        private string _recordName;
        /// <summary>
        /// Starts false because the default constructor leaves it unset.
        /// </summary>
        private bool _fieldsAsAttributes;

        #endregion

        #region Constructors and Destructor

        public RuleFormat_XML()
        {
            _fileNameTemplate = TokenName.MakeDirectoryTemplateOutput("xml");
            _textFile = new TextFileOutputRule(this, false);

            _tableName = "Table";
            _recordName = "Record";
        }

        public RuleFormat_XML(IDefaultValues defaultValues) : this()
        {
            _textFile.Encoding = defaultValues.Encoding;
            _textFile.LineSeperator = defaultValues.LineSeparator;
            _textFile.AppendExtraLine = defaultValues.AppendExtraLine;
        }

        private RuleFormat_XML(RuleFormat_XML ruleCopy) : base(ruleCopy)
        {
            _fileNameTemplate = ruleCopy.FileNameTemplate;
            // Builds a new text file rule parented to the copy from the source's field, so the two
            // rules do not share a TextFileOutputRule.
            _textFile = new TextFileOutputRule(this, ruleCopy._textFile);

            _tableName = ruleCopy._tableName;
            _recordName = ruleCopy._recordName;
            _fieldsAsAttributes = ruleCopy._fieldsAsAttributes;
        }

        #endregion

        #region Base Overrides

        [XmlIgnore]
        public override string TypeName => "XML Output";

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

        public string TableName
        {
            get => _tableName;
            set
            {
                if ( SetAndNotifyChanging( ref _tableName, value, NotifyBeforeChange ) )
                    RefreshExecutable();
            }
        }

        public string RecordName
        {
            get => _recordName;
            set
            {
                if ( SetAndNotifyChanging( ref _recordName, value, NotifyBeforeChange ) )
                    RefreshExecutable();
            }
        }

        public bool FieldsAsAttributes
        {
            get => _fieldsAsAttributes;
            set
            {
                if ( SetAndNotifyChanging( ref _fieldsAsAttributes, value, NotifyBeforeChange ) )
                    RefreshExecutable();
            }
        }

        #endregion

        #region Public Members

        public override bool CanExecute()
        {
            // Each name is tested with IsNullOrWhiteSpace, so a record name of a single space
            // fails just as null does.
            return base.CanExecute()
                   && !String.IsNullOrWhiteSpace( _fileNameTemplate )
                   && !String.IsNullOrWhiteSpace( _tableName )
                   && !String.IsNullOrWhiteSpace( _recordName );
        }

        public override object Clone()
        {
            return new RuleFormat_XML( this );
        }

        public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment)
        {
            return new ProcessorFormat_XML( this );
        }

        #endregion

        protected override Guid CleanContainer(IJobRuleRoot rootElement, Guid containerID)
        {
            // Any result that is not a RuleOutput_Base, null included, yields Guid.Empty.
            if (rootElement.ResolveOutputContainer( containerID ).AsOutputFileStore() is RuleOutput_Base container)
                return container.ID;
            return Guid.Empty;
        }
    }
}
