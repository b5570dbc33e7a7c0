/*
 * Describes output written as token-delimited text files. It keeps field and record open, close
 * and separator tokens as free strings plus two new-line flags, all empty or false at creation,
 * and CreateTokens copies them unchanged into a new TokenSet. Its TextFileOutputRule is created
 * with a true flag, unlike the text template and XML rules, and takes encoding, line separator and
 * extra-line defaults from IDefaultValues. CanExecute only adds a non-blank file name check to the
 * base, so an all-empty token set still passes. CleanContainer accepts any container that
 * AsOutputFileStore turns into a RuleOutput_Base.
 */
using System;
using System.Xml.Serialization;
using DataApp.Shared.Engine.Scripting.Template;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Rules.Model;
using DataStream.Engine.Job.Rules.OutputContainer.Shared;
using WelmeLio.Core.Common;
using WelmeLio.Core.TextTable.Shared;
using DataStream.Engine.Job.Processors.OutputFormat.Formatters;
using DataApp.Shared.Engine.Scripting.Token.Constant;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;

namespace DataStream.Engine.Job.Rules.OutputFormat.Formatters
{

    public class RuleFormat_Token : RuleFormat_Base
    {
        #region Private Fields

        private string _fileNameTemplate;
        private readonly TextFileOutputRule _textFile;
        /// <summary>
        /// Tokens are plain strings with no DecodeChar step, so they may be several characters
        /// long, and a word such as "Tab" is taken literally.
        /// </summary>
        private string _fieldOpen;
        private string _fieldClose;
        private string _fieldSeparate;
        private bool _fieldSeparateNewLine;

        private string _recordOpen;
        private string _recordClose;
        private string _recordSeparate;
        private bool _recordSeparateNewLine;

        #endregion

        #region Constructors and Destructor

        public RuleFormat_Token()
        {
            _fileNameTemplate = TokenName.MakeDirectoryTemplateOutput("dat");
            _textFile = new TextFileOutputRule(this, true);

            // Empty strings rather than null, so CreateTokens on a new rule passes empty tokens,
            // not null ones, to the TokenSet.
            _fieldOpen = String.Empty;
            _fieldClose = String.Empty;
            _fieldSeparate = String.Empty;
            _fieldSeparateNewLine = false;

            _recordOpen = String.Empty;
            _recordClose = String.Empty;
            _recordSeparate = String.Empty;
            _recordSeparateNewLine = false;
        }

        public RuleFormat_Token(IDefaultValues defaultValues) : this()
        {
            _textFile.Encoding = defaultValues.Encoding;
            _textFile.LineSeperator = defaultValues.LineSeparator;
            _textFile.AppendExtraLine = defaultValues.AppendExtraLine;
        }

        private RuleFormat_Token(RuleFormat_Token ruleCopy) : base(ruleCopy)
        {
            _fileNameTemplate = ruleCopy.FileNameTemplate;
            // A new TextFileOutputRule parented to the copy, so the two rules do not share a text
            // file object.
            _textFile = new TextFileOutputRule(this, ruleCopy.TextFile);

            _fieldOpen = ruleCopy._fieldOpen;
            _fieldClose = ruleCopy._fieldClose;
            _fieldSeparate = ruleCopy._fieldSeparate;
            _fieldSeparateNewLine = ruleCopy._fieldSeparateNewLine;

            _recordOpen = ruleCopy._recordOpen;
            _recordClose = ruleCopy._recordClose;
            _recordSeparate = ruleCopy._recordSeparate;
            _recordSeparateNewLine = ruleCopy._recordSeparateNewLine;
        }

        #endregion

        #region Base Overrides

        [XmlIgnore]
        public override string TypeName => "Token Delimited Output";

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
        
        public string FieldOpen
        {
            get => _fieldOpen;
            // The token setters notify but do not call RefreshExecutable, since CanExecute reads
            // none of the tokens.
            set => SetAndNotifyChanging( ref _fieldOpen, value, NotifyBeforeChange );
        }

        public string FieldClose
        {
            get => _fieldClose;
            set => SetAndNotifyChanging( ref _fieldClose, value, NotifyBeforeChange );
        }

        public string FieldSeparate
        {
            get => _fieldSeparate;
            set => SetAndNotifyChanging( ref _fieldSeparate, value, NotifyBeforeChange );
        }

        public bool FieldSeparateNewLine
        {
            get => _fieldSeparateNewLine;
            set => SetAndNotifyChanging( ref _fieldSeparateNewLine, value, NotifyBeforeChange );
        }
        
        public string RecordOpen
        {
            get => _recordOpen;
            set => SetAndNotifyChanging( ref _recordOpen, value, NotifyBeforeChange );
        }

        public string RecordClose
        {
            get => _recordClose;
            set => SetAndNotifyChanging( ref _recordClose, value, NotifyBeforeChange );
        }

        public string RecordSeparate
        {
            get => _recordSeparate;
            set => SetAndNotifyChanging( ref _recordSeparate, value, NotifyBeforeChange );
        }

        public bool RecordSeparateNewLine
        {
            get => _recordSeparateNewLine;
            set => SetAndNotifyChanging( ref _recordSeparateNewLine, value, NotifyBeforeChange );
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Takes a snapshot: later changes to the rule do not reach a TokenSet already created. For
        /// example, FieldSeparate "," with RecordSeparateNewLine true on a new rule gives a set
        /// holding those two values, with every other token empty and FieldSeparateNewLine false.
        /// </summary>
        public TokenSet CreateTokens()
        {
            return new TokenSet
                   {
                       RecordSeparate = _recordSeparate,
                       RecordSeparateNewLine = _recordSeparateNewLine,
                       RecordOpen = _recordOpen,
                       RecordClose = _recordClose,
                       FieldSeparate = _fieldSeparate,
                       FieldSeparateNewLine = _fieldSeparateNewLine,
                       FieldOpen = _fieldOpen,
                       FieldClose = _fieldClose
                   };
        }
    
        public override bool CanExecute()
        {
            return base.CanExecute() && !String.IsNullOrWhiteSpace( _fileNameTemplate );
        }

        public override object Clone()
        {
            return new RuleFormat_Token( this );
        }

        public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment)
        {
            return new ProcessorFormat_Token( this );
        }

        #endregion

        protected override Guid CleanContainer(IJobRuleRoot rootElement, Guid containerID)
        {
            // The resolved container is first passed through AsOutputFileStore; only a
            // RuleOutput_Base result keeps its ID, and anything else gives Guid.Empty.
            if (rootElement.ResolveOutputContainer(containerID).AsOutputFileStore() is RuleOutput_Base container)
                return container.ID;
            return Guid.Empty;
        }

    }
}
