/*
 * Wraps a row-ratio shaper rule. It keeps the allocation type and the rule's buckets, converted
 * once into RatioBucketProc objects, and builds namers from them.
 */
namespace DataStream.Engine.Job.Processors.OutputShaper.Shapers
{
    using DataApp.Shared.Engine.Exchange.Shaper.Instance;
    using DataStream.Engine.Job.Processors.OutputShaper.Shared;
    using DataStream.Engine.Job.Rules.OutputShaper.Shapers;
    using System.Linq;

    public class ProcessorShaper_RowRatio : ProcessorShaper_Base
    {
        private readonly RuleShaper_RowRatio.AllocationType _allocationType;
        private readonly RatioBucketProc[] _buckets;

        public ProcessorShaper_RowRatio(RuleShaper_RowRatio ruleCopy) : base(ruleCopy)
        {
            _allocationType = ruleCopy.Allocation;
            // Buckets are converted once at construction; later changes to the rule's bucket list
            // are not seen.
            _buckets = ruleCopy.Buckets.Select(buck => new RatioBucketProc(buck)).ToArray();
        }

        public RuleShaper_RowRatio.AllocationType Allocation => _allocationType;

        public override DataApp.Shared.Engine.Exchange.Shaper.Interface.ITargetNamer CreateNamer(ProcessorContext processorContext)
        {
            return new TargetNamer_RowRatio
            {
                Spread = _allocationType == RuleShaper_RowRatio.AllocationType.EvenSpread,
                Buckets = _buckets.Select(buk => new DataApp.Shared.Engine.Exchange.Shaper.Instance.TargetNamer_RowRatio.Bucket(buk.BucketName, buk.BucketSize))
            };
        }
    }
}
