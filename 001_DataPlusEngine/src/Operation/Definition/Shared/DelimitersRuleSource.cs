/*
 * Delimiter settings for reading source text. They hold profile and auto-detect switches, a count
 * of lines to skip, a header flag, a maximum cell size and an optional encoding. Setters report
 * through SetAndNotifyChanging. LinesToSkip and MaxCellSize clamp their input before storing it.
 * The two AutoDetectUseProfile…Enabled properties have no storage of their own; they mirror
 * AutoDetectEnabled and get explicit PropertyChanged calls when it changes.
 */
namespace DataPlus.Engine.Operation.Definition.Shared
{
    using System;

    using WelmeLio.Core.Text.TextFile;

    using DataPlus.Engine.Operation.Interface;

    public class DelimitersRuleSource : DelimitersRule
    {
        /// <summary>
        /// Defaults: profiles and auto-detect on, open/close from the profile on, escape from the
        /// profile off, no lines skipped, first row as header, cells up to 128, no encoding chosen
        /// and an empty EncodingSpecific.
        /// </summary>
        private bool _profilesEnabled = true;

        private bool _autoDetectEnabled = true;
        private bool _autoDetectUseProfileOpenClose = true;
        private bool _autoDetectUseProfileEscape;

        private int _linesToSkip;
        private bool _firstRowIsHeader = true;
        private int _maxCellSize = 128;

        /// <summary>
        /// Nullable, and null by default, unlike the output rule's Encoding, which always holds a
        /// value.
        /// </summary>
        private TextFileEncoding.EncodingSupported? _fileEncoding;
        private string _encodingSpecific = string.Empty;

        internal DelimitersRuleSource(IOperationDefinitionElement ruleElement)
            : base(ruleElement, WelmeLio.Core.TextTable.Shared.DelimeterSet.CreateCSV())
        {
        }

        internal DelimitersRuleSource(IOperationDefinitionElement ruleElement, DelimitersRuleSource delimetersCopy) : base(ruleElement, delimetersCopy)
        {
            _profilesEnabled = delimetersCopy._profilesEnabled;

            _autoDetectEnabled = delimetersCopy._autoDetectEnabled;
            _autoDetectUseProfileOpenClose = delimetersCopy._autoDetectUseProfileOpenClose;
            _autoDetectUseProfileEscape = delimetersCopy._autoDetectUseProfileEscape;

            _linesToSkip = delimetersCopy._linesToSkip;
            _firstRowIsHeader = delimetersCopy._firstRowIsHeader;
            _maxCellSize = delimetersCopy._maxCellSize;

            _fileEncoding = delimetersCopy._fileEncoding;
            _encodingSpecific = delimetersCopy._encodingSpecific;
        }

        public bool ProfilesEnabled
        {
            get { return _profilesEnabled; }
            set { SetAndNotifyChanging(ref _profilesEnabled, value, nameof(ProfilesEnabled), NotifyBeforeChange, NotifyAfterChange); }
        }

        public bool AutoDetectEnabled
        {
            get { return _autoDetectEnabled; }
            set
            {
                // Only when SetAndNotifyChanging returns true are the two derived Enabled
                // properties raised. Without these calls, bindings to them would keep showing the
                // old state, since they have no setter of their own.
                if (SetAndNotifyChanging(ref _autoDetectEnabled, value, nameof(AutoDetectEnabled), NotifyBeforeChange, NotifyAfterChange))
                {
                    RaisePropertyChanged(nameof(AutoDetectUseProfileOpenCloseEnabled));
                    RaisePropertyChanged(nameof(AutoDetectUseProfileEscapeEnabled));
                }
            }
        }

        public bool AutoDetectUseProfileOpenClose
        {
            get { return _autoDetectUseProfileOpenClose; }
            set { SetAndNotifyChanging(ref _autoDetectUseProfileOpenClose, value, nameof(AutoDetectUseProfileOpenClose), NotifyBeforeChange, NotifyAfterChange); }
        }

        /// <summary>
        /// Read-only mirror of AutoDetectEnabled.
        /// </summary>
        public bool AutoDetectUseProfileOpenCloseEnabled => AutoDetectEnabled;

        public bool AutoDetectUseProfileEscape
        {
            get { return _autoDetectUseProfileEscape; }
            set { SetAndNotifyChanging(ref _autoDetectUseProfileEscape, value, nameof(AutoDetectUseProfileEscape), NotifyBeforeChange, NotifyAfterChange); }
        }

        public bool AutoDetectUseProfileEscapeEnabled => AutoDetectEnabled;

        public int LinesToSkip
        {
            get { return _linesToSkip; }
            set
            {
                // Clamped to 0..100 before storing: -5 is stored as 0, 250 as 100 and 7 as 7.
                value = Math.Max(0, value);
                value = Math.Min(100, value);
                SetAndNotifyChanging(ref _linesToSkip, value, nameof(LinesToSkip), NotifyBeforeChange, NotifyAfterChange);
            }
        }

        public bool FirstRowIsHeader
        {
            get { return _firstRowIsHeader; }
            set { SetAndNotifyChanging(ref _firstRowIsHeader, value, nameof(FirstRowIsHeader), NotifyBeforeChange, NotifyAfterChange); }
        }

        public int MaxCellSize
        {
            get { return _maxCellSize; }
            set
            {
                // Clamped to 1..1024 before storing: 0 becomes 1 and 5000 becomes 1024.
                value = Math.Max(1, value);
                value = Math.Min(1024, value);
                SetAndNotifyChanging(ref _maxCellSize, value, nameof(MaxCellSize), NotifyBeforeChange, NotifyAfterChange);
            }
        }

        public TextFileEncoding.EncodingSupported? Encoding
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
        /// Always true; the source settings never block execution.
        /// </summary>
        public override bool CanExecute()
        {
            return true;
        }

        /// <summary>
        /// Passes the current parent and this rule to the copy constructor.
        /// </summary>
        public override object Clone()
        {
            return new DelimitersRuleSource(((IOperationDefinitionElement)this).Parent, this);
        }
    }
}
