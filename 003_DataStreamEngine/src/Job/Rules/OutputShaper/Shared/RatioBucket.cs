/*
 * Represents one bucket of a row-ratio split, with a size clamped at 0 and a name where null
 * becomes empty. Each change is reported to the root of the owner chain before it is applied. A
 * size change then asks the RuleShaper_RowRatio found as the owner's Parent to rebalance, and a
 * name change asks the owner to refresh. Every owner access is null-conditional, so a bucket
 * without an owner just stores its values.
 */
using DataStream.Engine.Job.Helper;
using WelmeLio.Core.Common;
using DataStream.Engine.Job.Interface;
using System;
using System.Xml.Serialization;

namespace DataStream.Engine.Job.Rules.OutputShaper.Shared
{
    public class RatioBucket : NotificationObject, IJobRuleElement
    {
        private IJobRuleElement _ruleElement;
        private string _bucketName = "New Bucket";
        private int _bucketSize = 10;

        /// <summary>
        /// Leaves the owner null, and SetOwner attaches one later.
        /// </summary>
        public RatioBucket()
        {
        }

        internal RatioBucket(IJobRuleElement ruleElement)
        {
            _ruleElement = ruleElement;
        }

        /// <summary>
        /// Copies the name and size but takes the new owner, not the copied bucket's.
        /// </summary>
        internal RatioBucket(IJobRuleElement ruleElement, RatioBucket ruleCopy)
        {
            _ruleElement = ruleElement;
            _bucketName = ruleCopy.BucketName;
            _bucketSize = ruleCopy.BucketSize;
        }

        public string BucketName
        {
            get { return _bucketName; }
            set
            {
                UpdateBucketName(value);
            }
        }

        public int BucketSize
        {
            get
            {
                return _bucketSize;
            }
            set
            {
                // Negative sizes become 0, which is how RecalculateSpread can end with a total
                // that misses RowsPerBlock.
                value = Math.Max(0, value);
                if (SetAndNotifyChanging(ref _bucketSize, value, nameof(BucketSize), NotifyChange))
                {
                    RecalculateSpread();
                }
            }
        }

        [XmlIgnore]
        IJobRuleElement IJobRuleElement.Parent => _ruleElement;

        void IJobRuleElement.RefreshExecutable() => _ruleElement?.RefreshExecutable();

        internal void SetOwner(IJobRuleElement ruleElement) => _ruleElement = ruleElement;

        /// <summary>
        /// Does nothing unless the owner's Parent is a RuleShaper_RowRatio, and passes this bucket
        /// so it is left out of the readjustment.
        /// </summary>
        private void RecalculateSpread()
        {
            (_ruleElement?.Parent as Shapers.RuleShaper_RowRatio)?.RecalculateSpread(this);
        }

        private void UpdateBucketName(string value)
        {
            value = CleanName(value);
            if (SetAndNotifyChanging(ref _bucketName, value, nameof(BucketName), NotifyChange))
            {
                _ruleElement?.RefreshExecutable();
            }
        }

        /// <summary>
        /// Turns null into an empty string and keeps any other value, including whitespace, as it
        /// is.
        /// </summary>
        private string CleanName(string value)
        {
            if(string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }
            return value;
        }

        private void NotifyChange(string propertyName, object oldValue)
        {
            _ruleElement?.GetRootElement()?.OnValueChanging(this, propertyName, oldValue);
        }
    }
}
