/*
 * Delimiter settings for writing output. They start from the DelimeterSet.CreateCSV chars and add
 * two flags (AlwaysSurroundField, KeepSkippedLines), plus an encoding choice made of
 * UseSourceEncoding, a UTF8 Encoding value and an EncodingSpecific string. Every added setter goes
 * through SetAndNotifyChanging so the root sees the change. CanExecute never blocks execution.
 */
namespace DataPlus.Engine.Operation.Definition.Shared
{
    using WelmeLio.Core.Text.TextFile;

    using DataPlus.Engine.Operation.Interface;

    public class DelimitersRuleOutput : DelimitersRule
    {
        private bool _alwaysSurroundField;
        private bool _keepSkippedLines;
        /// <summary>
        /// Defaults: use the source encoding, otherwise UTF8, with an empty EncodingSpecific; the
        /// two flags default to false.
        /// </summary>
        private bool _useSourceEncoding = true;
        private TextFileEncoding.EncodingSupported _fileEncoding = TextFileEncoding.EncodingSupported.UTF8;
        private string _encodingSpecific = string.Empty;

        public DelimitersRuleOutput(IOperationDefinitionElement ruleElement) : base(ruleElement, WelmeLio.Core.TextTable.Shared.DelimeterSet.CreateCSV())
        {
        }

        /// <summary>
        /// Copies the delimiter chars through the base, then the five output settings field by
        /// field, without notifications.
        /// </summary>
        internal DelimitersRuleOutput(IOperationDefinitionElement ruleElement, DelimitersRuleOutput delimetersCopy) : base(ruleElement, delimetersCopy)
        {
            _alwaysSurroundField = delimetersCopy._alwaysSurroundField;
            _keepSkippedLines = delimetersCopy._keepSkippedLines;
            _useSourceEncoding = delimetersCopy._useSourceEncoding;
            _fileEncoding = delimetersCopy._fileEncoding;
            _encodingSpecific = delimetersCopy._encodingSpecific;
        }

        public bool AlwaysSurroundField
        {
            get { return _alwaysSurroundField; }
            set { SetAndNotifyChanging(ref _alwaysSurroundField, value, nameof(AlwaysSurroundField), NotifyBeforeChange, NotifyAfterChange); }
        }

        public bool KeepSkippedLines
        {
            get { return _keepSkippedLines; }
            set { SetAndNotifyChanging(ref _keepSkippedLines, value, nameof(KeepSkippedLines), NotifyBeforeChange, NotifyAfterChange); }
        }

        public bool UseSourceEncoding
        {
            get { return _useSourceEncoding; }
            set { SetAndNotifyChanging(ref _useSourceEncoding, value, nameof(UseSourceEncoding), NotifyBeforeChange, NotifyAfterChange); }
        }

        public TextFileEncoding.EncodingSupported Encoding
        {
            get { return _fileEncoding; }
            set { SetAndNotifyChanging(ref _fileEncoding, value, nameof(Encoding), NotifyBeforeChange, NotifyAfterChange); }
        }

        public string EncodingSpecific
        {
            get { return _encodingSpecific; }
            set { SetAndNotifyChanging(ref _encodingSpecific, value, nameof(EncodingSpecific), NotifyBeforeChange, NotifyAfterChange); }
        }

        /// <summary>
        /// Always true, so these settings never make the owning definition non-executable.
        /// </summary>
        public override bool CanExecute()
        {
            return true;
        }

        /// <summary>
        /// The current parent is passed into the new rule's constructor, along with this rule as
        /// the source of values.
        /// </summary>
        public override object Clone()
        {
            return new DelimitersRuleOutput(((IOperationDefinitionElement)this).Parent, this);
        }
    }
}
