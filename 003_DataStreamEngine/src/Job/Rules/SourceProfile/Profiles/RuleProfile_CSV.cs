/*
 * Describes a character-delimited text source profile. It holds which files to read (a text-file
 * sub-rule whose filter starts as "*.csv"), delimiter settings, and switches for named profiles
 * and auto-detection. Both sub-rules are created with this rule as owner, so their changes travel
 * through it. CanExecute adds a non-blank file filter to the base's container check, and
 * CreateProcessor builds the processor, passing a profile resolver only when profiles are enabled.
 */
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Processors.SourceProfile.Profiles;
using DataStream.Engine.Job.Rules.Model;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using WelmeLio.Core.Common;
using System;

namespace DataStream.Engine.Job.Rules.SourceProfile.Profiles {
    public class RuleProfile_CSV : RuleProfile_Base {
        #region Fields (6)

        /// <summary>
        /// Sub-rule owned by this rule and rebuilt, not shared, when the rule is cloned.
        /// </summary>
        private readonly TextFileSourceRule _textFile;

        private bool _profilesEnabled;
        private bool _autoDetectEnabled;
        private bool _autoDetectUseProfileOpenClose;
        private bool _autoDetectUseProfileEscape;
        /// <summary>
        /// Declared as DelimetersSource, but each constructor creates a DelimetersSourceRule with
        /// this rule as owner.
        /// </summary>
        private readonly DelimetersSource _delimeters;

        #endregion Fields

        #region Constructors (3)

        public RuleProfile_CSV() {
            _textFile = new TextFileSourceRule(this, "*.csv");
            _delimeters = new DelimetersSourceRule(this);
        }

        /// <summary>
        /// Runs after the parameterless constructor has built the sub-rules, then overrides their
        /// encoding and maximum cell size with the defaults.
        /// </summary>
        public RuleProfile_CSV(IDefaultValues defaultValues) : this() {
            _textFile.Encoding = defaultValues.Encoding;
            _delimeters.MaxCellSize = defaultValues.MaxCellSize;
        }

        /// <summary>
        /// The sub-rules are rebuilt around the new rule, so the copy's parts point at the copy and
        /// not at the source.
        /// </summary>
        private RuleProfile_CSV(RuleProfile_CSV ruleCopy)
        : base(ruleCopy) {
            _textFile = new TextFileSourceRule(this, ruleCopy.TextFile);
            _profilesEnabled = ruleCopy._profilesEnabled;
            _autoDetectEnabled = ruleCopy._autoDetectEnabled;
            _autoDetectUseProfileOpenClose = ruleCopy._autoDetectUseProfileOpenClose;
            _autoDetectUseProfileEscape = ruleCopy._autoDetectUseProfileEscape;
            _delimeters = new DelimetersSourceRule(this, ruleCopy.Delimeters);
        }

        #endregion Constructors

        #region Properties (9)

        [System.Xml.Serialization.XmlIgnore]
        public override string TypeName => "Character Delimited Source";

        public TextFileSourceRule TextFile => _textFile;

        public bool ProfilesEnabled {
            get {
                return _profilesEnabled;
            }
            set {
                this.SetAndNotifyChanging(ref _profilesEnabled, value, nameof(ProfilesEnabled), NotifyBeforeChange);
            }
        }

        public bool AutoDetectEnabled {
            get {
                return _autoDetectEnabled;
            }
            set {
                // Both ...Enabled properties mirror AutoDetectEnabled, so they are re-announced
                // only when the setter reports an actual change.
                if (this.SetAndNotifyChanging(ref _autoDetectEnabled, value, nameof(AutoDetectEnabled), NotifyBeforeChange)) {
                    RaisePropertyChanged(nameof(AutoDetectUseProfileOpenCloseEnabled));
                    RaisePropertyChanged(nameof(AutoDetectUseProfileEscapeEnabled));
                }
            }
        }

        public bool AutoDetectUseProfileOpenClose {
            get {
                return _autoDetectUseProfileOpenClose;
            }
            set {
                this.SetAndNotifyChanging(ref _autoDetectUseProfileOpenClose, value, nameof(AutoDetectUseProfileOpenClose), NotifyBeforeChange);
            }
        }
        /// <summary>
        /// Read-only mirror of AutoDetectEnabled with no state of its own.
        /// </summary>
        public bool AutoDetectUseProfileOpenCloseEnabled => AutoDetectEnabled;


        public bool AutoDetectUseProfileEscape {
            get {
                return _autoDetectUseProfileEscape;
            }
            set {
                this.SetAndNotifyChanging(ref _autoDetectUseProfileEscape, value, nameof(AutoDetectUseProfileEscape), NotifyBeforeChange);
            }
        }

        public bool AutoDetectUseProfileEscapeEnabled => AutoDetectEnabled;

        public DelimetersSource Delimeters => _delimeters;

        #endregion Properties

        #region Override Methods (4)

        /// <summary>
        /// For example, with a container set but a filter of "  ", the rule is not executable.
        /// </summary>
        public override bool CanExecute() {
            return base.CanExecute() && !string.IsNullOrWhiteSpace(_textFile.FileNameFilter);
        }

        public override object Clone() {
            return new RuleProfile_CSV(this);
        }

        public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment) {
            // When profiles are off, or the environment is null, the processor receives a null
            // resolver.
            Func<string, DataApp.Shared.Engine.FormatList.DataProfile> funcProfileResolver = null;
            if (_profilesEnabled) {
                funcProfileResolver = jobEnvironment?.ResolveProfile;
            }
            return new ProcessorProfile_CSV(this, funcProfileResolver);
        }

        /// <summary>
        /// The ID is kept only if the root resolves it to a RuleSource_Base. Any other result,
        /// including an unknown ID, becomes Guid.Empty, which the base's CanExecute treats as not
        /// runnable.
        /// </summary>
        protected override Guid CleanContainer(IJobRuleRoot rootElement, Guid containerID)
            => (rootElement.ResolveSourceContainer(containerID) as SourceContainer.Shared.RuleSource_Base)?.ID ?? Guid.Empty;

        #endregion Override Methods
    }
}
