/*
 * Holds the abstract base for shaper processors, whose only member besides the constructor is
 * CreateNamer. It also holds RatioBucketProc, a read-only copy of a ratio bucket rule's name and
 * size.
 */
using DataApp.Shared.Engine.Exchange.Shaper.Interface;
using DataStream.Engine.Job.Processors.OutputShaper.Shared;
using DataStream.Engine.Job.Rules.OutputShaper.Shared;

namespace DataStream.Engine.Job.Processors.OutputShaper.Shared
{
    public class RatioBucketProc
    {
        private readonly string _bucketName;
        private readonly int _bucketSize;

        /// <summary>
        /// Internal, so bucket copies are made only from within this assembly.
        /// </summary>
        internal RatioBucketProc(DataStream.Engine.Job.Rules.OutputShaper.Shared.RatioBucket ruleCopy)
        {
            _bucketName = ruleCopy.BucketName;
            _bucketSize = ruleCopy.BucketSize;
        }

        public string BucketName => _bucketName;
        public int BucketSize => _bucketSize;
    }

    public abstract class ProcessorShaper_Base : JobProcessor_Base
    {
        protected ProcessorShaper_Base(RuleShaper_Base ruleCopy) : base(ruleCopy) { }

        public abstract ITargetNamer CreateNamer(
            ProcessorContext processorContext);
    }
}
