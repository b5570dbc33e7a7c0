/*
 * Configures splitting of output into buckets whose sizes are kept summing to RowsPerBlock.
 * RatioBucketCollection holds the buckets with this rule as owner. When RowsPerBlock or a bucket
 * size changes, RecalculateSpread adjusts the other side so the totals agree again. A reentrancy
 * flag stops the nested setter calls made during that adjustment from starting another
 * recalculation.
 */
using WelmeLio.Core.Common;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Processors.OutputShaper.Shapers;
using DataStream.Engine.Job.Rules.OutputShaper.Shared;
using System.Linq;
using System.Xml.Serialization;

namespace DataStream.Engine.Job.Rules.OutputShaper.Shapers
{
    public class RuleShaper_RowRatio : RuleShaper_Base
    {
        private int _rowsPerBlock;
        private AllocationType _allocationType;
        private readonly RatioBucketCollection _spreadBuckets;
        private bool _inReCalc;

        public RuleShaper_RowRatio()
        {
            _rowsPerBlock = 100;
            _allocationType = AllocationType.EvenSpread;
            _spreadBuckets = new RatioBucketCollection(this);
        }

        private RuleShaper_RowRatio(RuleShaper_RowRatio ruleCopy)
            : base(ruleCopy)
        {
            _rowsPerBlock = ruleCopy._rowsPerBlock;
            _allocationType = ruleCopy._allocationType;
            // Builds a new collection from the copied rule's buckets, owned by this copy.
            _spreadBuckets = new RatioBucketCollection(this, ruleCopy.Buckets);
        }

        [XmlIgnore]
        public override string TypeName => "Split Output into Buckets";

        public int RowsPerBlock
        {
            get
            {
                return _rowsPerBlock;
            }
            set
            {
                value = System.Math.Max(0, value);
                if(SetAndNotifyChanging(ref _rowsPerBlock, value, nameof(RowsPerBlock), NotifyBeforeChange))
                {
                    RecalculateSpread(this);
                }
            }
        }

        public AllocationType Allocation
        {
            get { return _allocationType; }
            // Changing the allocation triggers neither a recalculation nor a refresh.
            set { SetAndNotifyChanging(ref _allocationType, value, nameof(Allocation), NotifyBeforeChange); }
        }

        public RatioBucketCollection Buckets => _spreadBuckets;

        public override bool CanExecute()
        {
            // Needs a positive block size and at least one bucket.
            return _rowsPerBlock > 0 && _spreadBuckets.Count > 0;
        }

        public override object Clone()
        {
            return new RuleShaper_RowRatio(this);
        }

        public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment)
        {
            return new ProcessorShaper_RowRatio(this);
        }

        internal void RecalculateSpread(IJobRuleElement sender)
        {
            // No adjustment is made while Parent is null.
            if (Parent == null)
            {
                return;
            }
            // Setting BucketSize or RowsPerBlock further down calls back into this method, and the
            // flag makes those nested calls return at once.
            if (_inReCalc)
            {
                return;
            }
            if (_spreadBuckets.Count == 0)
            {
                return;
            }
            try
            {
                _inReCalc = true;
                RatioBucket bucket = sender as RatioBucket;
                // With one bucket the two values are mirrored. A RowsPerBlock change is copied
                // into the bucket, and a bucket change is copied into RowsPerBlock.
                if(_spreadBuckets.Count == 1)
                {
                    if(bucket == null)
                    {
                        _spreadBuckets[0].BucketSize = RowsPerBlock;
                        return;
                    }
                    RowsPerBlock = _spreadBuckets[0].BucketSize;
                    return;
                }
                // The changed bucket, if any, is left alone and the gap is spread over the others,
                // with the integer-division remainder going to the first one. There are at least
                // two buckets, so this list is never empty. For example, 100 rows and three
                // buckets of 10 after a RowsPerBlock change give remain 70 and perSpread 23, so
                // the sizes become 34, 33 and 33.
                var usedBuckets = _spreadBuckets.Where(buk => buk != bucket).ToList();
                int total = _spreadBuckets.TotalSize();
                int remain = (_rowsPerBlock - total);
                int last = usedBuckets.Count - 1;
                int perSpread = remain / usedBuckets.Count;
                while (last > 0)
                {
                    var rb = usedBuckets[last];
                    rb.BucketSize += perSpread;
                    remain -= perSpread;
                    last--;
                }
                {
                    var rb = usedBuckets[0];
                    rb.BucketSize += remain;
                }
                total = _spreadBuckets.TotalSize();
                // Sizes clamped at 0 can leave the total off target. For example, with 100 rows
                // and buckets of 50 and 50, setting the first to 120 gives the second -70, which
                // is stored as 0, so the total is 120 and RowsPerBlock becomes 120. When the rule
                // itself was the sender, the first bucket absorbs the difference instead.
                if(total != _rowsPerBlock)
                {
                    if (bucket == null)
                    {
                        var sum = _spreadBuckets.Select((item, ind) => (item, ind))
                            .Where(pair => pair.ind > 0)
                            .Sum(pair => pair.item.BucketSize);
                        _spreadBuckets[0].BucketSize = _rowsPerBlock - sum;
                    }
                    else
                    {
                        RowsPerBlock = total;
                    }
                }
            }
            finally
            {
                _inReCalc = false;
            }
        }

        public enum AllocationType
        {
            EvenSpread,
            TopDown
        }
    }
}
