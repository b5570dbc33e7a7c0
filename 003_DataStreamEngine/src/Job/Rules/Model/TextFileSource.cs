/*
 * Holds an input file name filter and an optional encoding, both stored through
 * SetAndNotifyChanging with the old value reported first. TextFileSourceRule forwards those
 * before-change notices to the root of its owning IJobRuleElement. A filter change also runs the
 * after-change hook, which makes the owner refresh its executable state, but an encoding change
 * does not.
 */
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using WelmeLio.Core.Common;
using WelmeLio.Core.Text.TextFile;
using System.Xml.Serialization;

namespace DataStream.Engine.Job.Rules.Model
{
    public class TextFileSource : NotificationObject
    {
        private string _fileNameFilter;
        /// <summary>
        /// Nullable, so it stays null until set, and a copy carries null over unchanged.
        /// </summary>
        private TextFileEncoding.EncodingSupported? _fileEncoding;

        public TextFileSource()
        {
            _fileNameFilter = string.Empty;
        }

        public TextFileSource(string fileNameFilter)
        {
            _fileNameFilter = fileNameFilter;
        }

        /// <summary>
        /// Copies both fields from a rule, and the owner comes from the derived constructor.
        /// </summary>
        protected TextFileSource(TextFileSourceRule textFile)
        {
            _fileNameFilter = textFile._fileNameFilter;
            _fileEncoding = textFile._fileEncoding;
        }

        public string FileNameFilter
        {
            get
            {
                return _fileNameFilter;
            }
            set
            {
                // NotifyAfterChange follows only when SetAndNotifyChanging returns true.
                if (SetAndNotifyChanging(ref _fileNameFilter, value, nameof(FileNameFilter), NotifyBeforeChange))
                {
                    NotifyAfterChange(nameof(FileNameFilter), value);
                }
            }
        }

        public TextFileEncoding.EncodingSupported? Encoding
        {
            get { return _fileEncoding; }
            set
            {
                SetAndNotifyChanging(ref _fileEncoding, value, nameof(Encoding), NotifyBeforeChange);
            }
        }

        protected virtual void NotifyBeforeChange(string propertyName, object oldValue) { }

        protected virtual void NotifyAfterChange(string propertyName, object newValue) { }
    }

    public class TextFileSourceRule : TextFileSource, IJobRuleElement
    {
        private readonly IJobRuleElement _ruleElement;

        /// <summary>
        /// The base constructor leaves the filter empty and the encoding null.
        /// </summary>
        internal TextFileSourceRule(IJobRuleElement ruleElement)
        {
            _ruleElement = ruleElement;
        }

        internal TextFileSourceRule(IJobRuleElement ruleElement, string fileNameFilter)
            : base(fileNameFilter)
        {
            _ruleElement = ruleElement;
        }

        public TextFileSourceRule(IJobRuleElement ruleElement, TextFileSourceRule textFile)
            : base(textFile)
        {
            _ruleElement = ruleElement;
        }

        [XmlIgnore]
        IJobRuleElement IJobRuleElement.Parent => _ruleElement;

        void IJobRuleElement.RefreshExecutable() => _ruleElement.RefreshExecutable();

        protected override void NotifyBeforeChange(string propertyName, object oldValue)
        {
            _ruleElement.GetRootElement()?.OnValueChanging(this, propertyName, oldValue);
        }

        /// <summary>
        /// Reached only from the FileNameFilter setter, and the new value is not used.
        /// </summary>
        protected override void NotifyAfterChange(string propertyName, object newValue)
        {
            _ruleElement.RefreshExecutable();
        }
    }
}
