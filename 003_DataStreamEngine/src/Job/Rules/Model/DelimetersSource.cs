/*
 * Adds three reading options to the inherited delimiter settings, clamping the numeric ones before
 * SetAndNotifyChanging stores them and reports the old value through NotifyBeforeChange.
 * DelimetersSourceRule binds an instance to an owning IJobRuleElement. It forwards before-change
 * notices to the root element and asks the owner to refresh after a change.
 */
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using WelmeLio.Core.TextTable.Shared;
using System;
using System.Xml.Serialization;

namespace DataStream.Engine.Job.Rules.Model
{
    public class DelimetersSource : Delimeters
    {
        private int _linesToSkip;
        private bool _firstRowIsHeader = true;
        private int _maxCellSize = 128;

        /// <summary>
        /// Starts from DelimeterSet.CreateCSV(), and the three fields keep their initializer values
        /// 0, true and 128.
        /// </summary>
        public DelimetersSource()
            : this(DelimeterSet.CreateCSV())
        {
        }

        public DelimetersSource(DelimetersSource delimetersCopy)
            : base(delimetersCopy)
        {
            _linesToSkip = delimetersCopy._linesToSkip;
            _firstRowIsHeader = delimetersCopy._firstRowIsHeader;
            _maxCellSize = delimetersCopy._maxCellSize;
        }

        internal DelimetersSource(DelimeterSet tokenSet)
                    : base(tokenSet)
        {
        }

        public int LinesToSkip
        {
            get { return _linesToSkip; }
            set
            {
                // Clamped to 0..100, so -5 is stored as 0 and 250 as 100.
                value = Math.Max(0, value);
                value = Math.Min(100, value);
                SetAndNotifyChanging(ref _linesToSkip, value, nameof(LinesToSkip), NotifyBeforeChange);
            }
        }

        public bool FirstRowIsHeader
        {
            get { return _firstRowIsHeader; }
            set { SetAndNotifyChanging(ref _firstRowIsHeader, value, nameof(FirstRowIsHeader), NotifyBeforeChange); }
        }

        public int MaxCellSize
        {
            get { return _maxCellSize; }
            set
            {
                // Clamped to 1..1024, so 0 is stored as 1 and 5000 as 1024.
                value = Math.Max(1, value);
                value = Math.Min(1024, value);
                SetAndNotifyChanging(ref _maxCellSize, value, nameof(MaxCellSize), NotifyBeforeChange);
            }
        }
    }

    public class DelimetersSourceRule : DelimetersSource, IJobRuleElement
    {
        private readonly IJobRuleElement _ruleElement;

        internal DelimetersSourceRule(IJobRuleElement ruleElement)
            : this(ruleElement, DelimeterSet.CreateCSV())
        {
        }

        /// <summary>
        /// Goes through the DelimetersSource copy constructor, so the rule takes every setting from
        /// the given source but keeps its own owner.
        /// </summary>
        internal DelimetersSourceRule(IJobRuleElement ruleElement, DelimetersSource tokenSet)
            : base(tokenSet)
        {
            _ruleElement = ruleElement;
        }

        internal DelimetersSourceRule(IJobRuleElement ruleElement, DelimeterSet tokenSet)
            : base(tokenSet)
        {
            _ruleElement = ruleElement;
        }

        [XmlIgnore]
        IJobRuleElement IJobRuleElement.Parent => _ruleElement;

        void IJobRuleElement.RefreshExecutable() => _ruleElement.RefreshExecutable();

        /// <summary>
        /// Sends the pending change, with this object as sender, to the root element if one is
        /// found. The owner itself must not be null here.
        /// </summary>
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
