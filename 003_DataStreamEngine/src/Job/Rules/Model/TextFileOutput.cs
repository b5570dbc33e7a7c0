/*
 * Holds output file settings, each stored through SetAndNotifyChanging with the old value reported
 * beforehand: a source-encoding flag, a chosen encoding with a free-text specific value, a line
 * separator format and an extra-line flag. TextFileOutputRule binds these settings to an owning
 * IJobRuleElement and forwards every before-change notice to the root element. No after-change
 * hook exists here, so unlike the file and delimiter rules, these edits do not call
 * RefreshExecutable on the owner.
 */
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using WelmeLio.Core.Common;
using static WelmeLio.Core.Text.Extensions.LineBreak;
using WelmeLio.Core.Text.TextFile;
using System.Xml.Serialization;

namespace DataStream.Engine.Job.Rules.Model
{
    public class TextFileOutput : NotificationObject
    {
        /// <summary>
        /// Defaults are to reuse the source encoding, Unicode as the explicit encoding, an empty
        /// specific string, the default Format value and no extra line.
        /// </summary>
        private bool _useSourceEncoding = true;
        private TextFileEncoding.EncodingSupported _fileEncoding = TextFileEncoding.EncodingSupported.Unicode;
        private string _encodingSpecific = string.Empty;
        private Format _lineSeperator;
        private bool _appendExtraLine;

        public TextFileOutput()
        {
        }

        /// <summary>
        /// Only the encoding flag is set, and every other field keeps its default.
        /// </summary>
        public TextFileOutput(bool useSourceEncoding)
        {
            _useSourceEncoding = useSourceEncoding;
        }

        /// <summary>
        /// Copies all five fields from a rule instance. The owner is not copied and comes from the
        /// derived constructor instead.
        /// </summary>
        protected TextFileOutput(TextFileOutputRule textFile)
        {
            _useSourceEncoding = textFile._useSourceEncoding;
            _fileEncoding = textFile._fileEncoding;
            _encodingSpecific = textFile._encodingSpecific;
            _lineSeperator = textFile._lineSeperator;
            _appendExtraLine = textFile._appendExtraLine;
        }

        public bool UseSourceEncoding
        {
            get
            {
                return _useSourceEncoding;
            }
            set
            {
                SetAndNotifyChanging(ref _useSourceEncoding, value, nameof(UseSourceEncoding), NotifyBeforeChange);
            }
        }

        public TextFileEncoding.EncodingSupported Encoding
        {
            get
            {
                return _fileEncoding;
            }
            set
            {
                SetAndNotifyChanging(ref _fileEncoding, value, nameof(Encoding), NotifyBeforeChange);
            }
        }

        public string EncodingSpecific
        {
            get
            {
                return _encodingSpecific;
            }
            set
            {
                SetAndNotifyChanging(ref _encodingSpecific, value, nameof(EncodingSpecific), NotifyBeforeChange);
            }
        }

        public Format LineSeperator
        {
            get
            {
                return _lineSeperator;
            }
            set
            {
                SetAndNotifyChanging(ref _lineSeperator, value, nameof(LineSeperator), NotifyBeforeChange);
            }
        }

        public bool AppendExtraLine
        {
            get
            {
                return _appendExtraLine;
            }
            set
            {
                SetAndNotifyChanging(ref _appendExtraLine, value, nameof(AppendExtraLine), NotifyBeforeChange);
            }
        }

        protected virtual void NotifyBeforeChange(string propertyName, object oldValue)
        {
        }
    }

    public class TextFileOutputRule : TextFileOutput, IJobRuleElement
    {
        private readonly IJobRuleElement _ruleElement;

        internal TextFileOutputRule(IJobRuleElement ruleElement)
        {
            _ruleElement = ruleElement;
        }

        internal TextFileOutputRule(IJobRuleElement ruleElement, bool useSourceEncoding)
            : base(useSourceEncoding)
        {
            _ruleElement = ruleElement;
        }

        /// <summary>
        /// Takes the settings from an existing rule but attaches them to the owner passed in, which
        /// need not be the copied rule's owner.
        /// </summary>
        public TextFileOutputRule(IJobRuleElement ruleElement, TextFileOutputRule textFile)
            : base(textFile)
        {
            _ruleElement = ruleElement;
        }

        [XmlIgnore]
        IJobRuleElement IJobRuleElement.Parent => _ruleElement;

        void IJobRuleElement.RefreshExecutable() => _ruleElement.RefreshExecutable();

        /// <summary>
        /// The root lookup tolerates null, but the owner must be non-null whenever a property
        /// changes.
        /// </summary>
        protected override void NotifyBeforeChange(string propertyName, object oldValue)
        {
            _ruleElement.GetRootElement()?.OnValueChanging(this, propertyName, oldValue);
        }
    }
}
