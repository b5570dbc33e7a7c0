/*
 * Describes a source profile that reads one table out of HTML files, found through a text-file
 * sub-rule whose filter starts as "*.htm*". The table is chosen either by ElementIndex or by an
 * attribute name/value pair. The attribute name starts as "name", and FirstRowIsHeader starts as
 * true. Changes to these selectors drop the cached executability, because CanExecute depends on
 * them, while CreateProcessor hands this rule to the HTML table processor.
 */
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Processors.SourceProfile.Profiles;
using DataStream.Engine.Job.Rules.Model;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using WelmeLio.Core.Common;
using WelmeLio.Core.Text.TextFile;
using System;

namespace DataStream.Engine.Job.Rules.SourceProfile.Profiles {
    public class RuleProfile_HTMLTable : RuleProfile_Base {

        #region Fields (5)

        
        private readonly TextFileSourceRule _textFile;
        /// <summary>
        /// Null means the table is chosen by the attribute pair instead of by position.
        /// </summary>
        private int? _elementIndex;
        private string _attributeName;
        private string _attributeValue;
        private bool _firstRowIsHeader = true;

        #endregion Fields

        #region Constructors (3)


        public RuleProfile_HTMLTable() {
            _textFile = new TextFileSourceRule(this, "*.htm*");
            _attributeName = "name";
        }

        /// <summary>
        /// Only the encoding is taken from the defaults.
        /// </summary>
        public RuleProfile_HTMLTable (IDefaultValues defaultValues) : this() {
            _textFile.Encoding = defaultValues.Encoding;
        }

        /// <summary>
        /// Copies the selectors and rebuilds the text-file sub-rule with the copy as owner.
        /// </summary>
        private RuleProfile_HTMLTable(RuleProfile_HTMLTable ruleCopy)
        : base(ruleCopy) {
            _textFile = new TextFileSourceRule(this, ruleCopy.TextFile);
            _elementIndex = ruleCopy._elementIndex;
            _attributeName = ruleCopy._attributeName;
            _attributeValue = ruleCopy._attributeValue;
            _firstRowIsHeader = ruleCopy._firstRowIsHeader;
        }

        #endregion Constructors

        #region Properties (6)

        [System.Xml.Serialization.XmlIgnore]
        public override string TypeName => "HTML Table";

        public TextFileSourceRule TextFile => _textFile;


        public int? ElementIndex {
            get {
                return _elementIndex;
            }
            set {
                // Cached executability is dropped only when the value actually changed.
                if (this.SetAndNotifyChanging(ref _elementIndex, value, nameof(ElementIndex), NotifyBeforeChange)) {
                    RefreshExecutable();
                }
            }
        }

        public string AttributeName {
            get {
                return _attributeName;
            }
            set {
                if (this.SetAndNotifyChanging(ref _attributeName, value, nameof(AttributeName), NotifyBeforeChange)) {
                    RefreshExecutable();
                }
            }
        }

        public string AttributeValue {
            get {
                return _attributeValue;
            }
            set {
                if (this.SetAndNotifyChanging(ref _attributeValue, value, nameof(AttributeValue), NotifyBeforeChange)) {
                    RefreshExecutable();
                }
            }
        }

        public bool FirstRowIsHeader {
            get {
                return _firstRowIsHeader;
            }
            set {
                this.SetAndNotifyChanging(ref _firstRowIsHeader, value, nameof(FirstRowIsHeader), NotifyBeforeChange);
            }
        }

        #endregion Properties

        #region Override Methods (4)

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this means: the base check passes, the filter is
        /// not blank, and either an index is set or both attribute name and value are non-blank.
        /// For example, with no index, name "id" and an empty value, the result is false; with
        /// index 0 it is true whatever the attributes are.
        /// </summary>
        public override bool CanExecute() {
            return base.CanExecute()
                && !string.IsNullOrWhiteSpace(_textFile.FileNameFilter)
                && (_elementIndex.HasValue || !string.IsNullOrWhiteSpace(_attributeName) && !string.IsNullOrWhiteSpace(_attributeValue));
        }

        public override object Clone() {
            return new RuleProfile_HTMLTable(this);
        }

        public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment) {
            return new ProcessorProfile_HTMLTable(this);
        }

        /// <summary>
        /// Same cleanup as the CSV profile: anything that does not resolve to a RuleSource_Base
        /// becomes Guid.Empty.
        /// </summary>
        protected override Guid CleanContainer(IJobRuleRoot rootElement, Guid containerID)
            => (rootElement.ResolveSourceContainer(containerID) as RuleSource_Base)?.ID ?? Guid.Empty;

        #endregion Override Methods
    }
}
