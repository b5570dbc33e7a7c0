/*
 * Stores one file name filter that reports its old value before a change and calls an after-change
 * hook once the change is applied. FileSource leaves both hooks empty. FileSourceRule overrides
 * them so the root of its owning IJobRuleElement is told first and the owner then refreshes its
 * executable state.
 */
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using WelmeLio.Core.Common;
using System.Xml.Serialization;

namespace DataStream.Engine.Job.Rules.Model
{
    public class FileSource : NotificationObject
    {
        private string _fileNameFilter;

        public FileSource()
        {
            _fileNameFilter = string.Empty;
        }

        public FileSource(string fileNameFilter)
        {
            _fileNameFilter = fileNameFilter;
        }

        /// <summary>
        /// Copies only the filter from a FileSourceRule, and the owner is set by the derived
        /// constructor.
        /// </summary>
        protected FileSource(FileSourceRule textFile)
        {
            _fileNameFilter = textFile._fileNameFilter;
        }

        public string FileNameFilter
        {
            get
            {
                return _fileNameFilter;
            }
            set
            {
                // The after-change hook runs only when SetAndNotifyChanging returns true, by which
                // point the field already holds the new value.
                if (SetAndNotifyChanging(ref _fileNameFilter, value, nameof(FileNameFilter), NotifyBeforeChange))
                {
                    NotifyAfterChange(nameof(FileNameFilter), value);
                }
            }
        }

        protected virtual void NotifyBeforeChange(string propertyName, object oldValue) { }

        protected virtual void NotifyAfterChange(string propertyName, object newValue) { }
    }

    public class FileSourceRule : FileSource, IJobRuleElement
    {
        private readonly IJobRuleElement _ruleElement;

        /// <summary>
        /// The implicit base call sets the filter to an empty string, not null.
        /// </summary>
        internal FileSourceRule(IJobRuleElement ruleElement)
        {
            _ruleElement = ruleElement;
        }

        internal FileSourceRule(IJobRuleElement ruleElement, string fileNameFilter)
            : base(fileNameFilter)
        {
            _ruleElement = ruleElement;
        }

        public FileSourceRule(IJobRuleElement ruleElement, FileSourceRule textFile)
            : base(textFile)
        {
            _ruleElement = ruleElement;
        }

        /// <summary>
        /// Keeps the owner link off the public surface and out of XML serialization.
        /// </summary>
        [XmlIgnore]
        IJobRuleElement IJobRuleElement.Parent => _ruleElement;

        void IJobRuleElement.RefreshExecutable() => _ruleElement.RefreshExecutable();

        protected override void NotifyBeforeChange(string propertyName, object oldValue)
        {
            _ruleElement.GetRootElement()?.OnValueChanging(this, propertyName, oldValue);
        }

        protected override void NotifyAfterChange(string propertyName, object newValue)
        {
            _ruleElement.RefreshExecutable();
        }
    }
}
