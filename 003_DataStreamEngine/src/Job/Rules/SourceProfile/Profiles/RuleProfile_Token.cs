/*
 * Describes a delimited text source: which files to read, the strings that open, close and
 * separate fields and records, and whether the first row is a header. Setting a delimiter records
 * the old value with the job through NotifyBeforeChange. CreateTokens packs the delimiters into a
 * TokenSet for the processor that CreateProcessor builds. Cloning goes through the private copy
 * constructor, which copies every setting but not the container.
 */
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Processors.SourceProfile.Profiles;
using DataStream.Engine.Job.Processors.SourceProfile.Shared;
using DataStream.Engine.Job.Rules.Model;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using WelmeLio.Core.TextTable.Shared;
using System;
using System.Xml.Serialization;

namespace DataStream.Engine.Job.Rules.SourceProfile.Profiles
{
  public class RuleProfile_Token : RuleProfile_Base
  {
    #region Members

    /// <summary>
    /// Created with this rule as its owner and a default name filter of *.txt; of the settings
    /// declared here, the filter is the only one that decides whether the rule can run.
    /// </summary>
    private readonly TextFileSourceRule _textFile;
    private string _fieldOpen;
    private string _fieldClose;
    private string _fieldSeparate;
    private bool _fieldSeparateNewLine;
    private string _recordOpen;
    private string _recordClose;
    private string _recordSeparate;
    private bool _recordSeparateNewLine;
    private bool _firstRowIsHeader;

    #endregion
    #region Constructors

    public RuleProfile_Token()
    {
      // Setup default settings.

      _textFile = new TextFileSourceRule(this, "*.txt");
      _fieldOpen = string.Empty;
      _fieldClose = string.Empty;
      _fieldSeparate = string.Empty;
      _fieldSeparateNewLine = false;
      _recordOpen = string.Empty;
      _recordClose = string.Empty;
      _recordSeparate = string.Empty;
      _recordSeparateNewLine = false;
      // Every delimiter starts empty and both newline flags start off; only the header flag starts
      // on.
      _firstRowIsHeader = true;
    }
    /// <summary>
    /// Only the text encoding is taken from the defaults; the delimiters keep the values set by the
    /// parameterless constructor.
    /// </summary>
    public RuleProfile_Token(IDefaultValues defaultValues)
      : this()
    {
      // Setup the specific settings for this element.

      _textFile.Encoding = defaultValues.Encoding;
    }
    // Private constructor used strictly to copy the
    // rule without copying the rule container.

    private RuleProfile_Token(RuleProfile_Token ruleCopy) : base(ruleCopy)
    {
      // Setup and copy container settings.

      _textFile = new TextFileSourceRule(this, ruleCopy.TextFile);
      _fieldOpen = ruleCopy._fieldOpen;
      _fieldClose = ruleCopy._fieldClose;
      _fieldSeparate = ruleCopy._fieldSeparate;
      _fieldSeparateNewLine = ruleCopy._fieldSeparateNewLine;
      _recordOpen = ruleCopy._recordOpen;
      _recordClose = ruleCopy._recordClose;
      _recordSeparate = ruleCopy._recordSeparate;
      _recordSeparateNewLine = ruleCopy._recordSeparateNewLine;
      _firstRowIsHeader = ruleCopy._firstRowIsHeader;
    }

    #endregion
    #region Properties

    [XmlIgnore]
    public override string TypeName => "Token Delimited Source";
    public TextFileSourceRule TextFile => _textFile;
    /// <summary>
    /// Unlike the text file filter, the delimiter setters do not call RefreshExecutable, because
    /// CanExecute never reads them.
    /// </summary>
    public string FieldOpen
    {
      get => _fieldOpen;
      set => SetAndNotifyChanging(ref _fieldOpen, value, nameof(FieldOpen), NotifyBeforeChange);
    }
    public string FieldClose
    {
      get => _fieldClose;
      set => SetAndNotifyChanging(ref _fieldClose, value, nameof(FieldClose), NotifyBeforeChange);
    }
    public string FieldSeparate
    {
      get => _fieldSeparate;
      set => SetAndNotifyChanging(ref _fieldSeparate, value, nameof(FieldSeparate), NotifyBeforeChange);
    }
    public bool FieldSeparateNewLine
    {
      get => _fieldSeparateNewLine;
      set => SetAndNotifyChanging(ref _fieldSeparateNewLine, value, nameof(FieldSeparateNewLine), NotifyBeforeChange);
    }
    public string RecordOpen
    {
      get => _recordOpen;
      set => SetAndNotifyChanging(ref _recordOpen, value, nameof(RecordOpen), NotifyBeforeChange);
    }
    public string RecordClose
    {
      get => _recordClose;
      set => SetAndNotifyChanging(ref _recordClose, value, nameof(RecordClose), NotifyBeforeChange);
    }
    public string RecordSeparate
    {
      get => _recordSeparate;
      set => SetAndNotifyChanging(ref _recordSeparate, value, nameof(RecordSeparate), NotifyBeforeChange);
    }
    public bool RecordSeparateNewLine
    {
      get => _recordSeparateNewLine;
      set => SetAndNotifyChanging(ref _recordSeparateNewLine, value, nameof(RecordSeparateNewLine), NotifyBeforeChange);
    }
    public bool FirstRowIsHeader
    {
      get => _firstRowIsHeader;
      set => SetAndNotifyChanging(ref _firstRowIsHeader, value, nameof(FirstRowIsHeader), NotifyBeforeChange);
    }

    #endregion
    #region Methods

    /// <summary>
    /// FirstRowIsHeader is not part of the set, so a processor must read it from the rule
    /// separately. Each call returns a new TokenSet, so later edits to the rule do not change a set
    /// already created.
    /// </summary>
    public TokenSet CreateTokens()
    {
      // Create the token set based on the rule profile.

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
    #endregion
    #region Overrides

    /// <summary>
    /// Delimiters are not checked: a rule with every delimiter empty still passes, as long as the
    /// base check holds and the filter has non-blank text.
    /// </summary>
    public override bool CanExecute()
    {
      return
        base.CanExecute() &&
        !string.IsNullOrWhiteSpace(_textFile.FileNameFilter);
    }
    public override object Clone()
    {
      // Create a clone of the current rule.

      return new RuleProfile_Token(this);
    }
    public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment)
    {
      // Create the processor used to process this rule profile.

      return new ProcessorProfile_Token(this);
    }
    /// <summary>
    /// Keeps a container reference only if the root resolves it to a source container rule. An ID
    /// that resolves to nothing, or to another kind of rule, becomes Guid.Empty. Returning
    /// container.ID rather than containerID yields the ID held by the resolved rule.
    /// </summary>
    protected override Guid CleanContainer(IJobRuleRoot rootElement, Guid containerID)
    {
      // Determine if we even have a container.

      if (rootElement.ResolveSourceContainer(containerID) is RuleSource_Base container)
        return container.ID;

      // Not a valid container.

      return Guid.Empty;
    }

    #endregion
  }
}
