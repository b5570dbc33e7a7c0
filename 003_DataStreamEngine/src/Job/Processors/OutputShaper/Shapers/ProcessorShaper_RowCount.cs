/*
 * Wraps a row-count shaper rule, keeping its rows-per-block value and passing it to a new namer.
 */
namespace DataStream.Engine.Job.Processors.OutputShaper.Shapers
{
    using DataApp.Shared.Engine.Exchange.Shaper.Interface;
    using DataStream.Engine.Job.Processors.OutputShaper.Shared;
    using DataStream.Engine.Job.Rules.OutputShaper.Shapers;

    public class ProcessorShaper_RowCount : ProcessorShaper_Base
    {
        private readonly int _rowsPerBlock;

        public ProcessorShaper_RowCount(RuleShaper_RowCount ruleCopy) : base(ruleCopy)
        {
            _rowsPerBlock = ruleCopy.RowsPerBlock;
        }
        public int RowsPerBlock => _rowsPerBlock;
        /// <summary>
        /// Each call returns a separate namer; the context argument is not used.
        /// </summary>
        public override ITargetNamer CreateNamer(ProcessorContext processorContext)
        {
            return new DataApp.Shared.Engine.Exchange.Shaper.Instance.TargetNamer_RowCount
            {
                RowsPerBlock = _rowsPerBlock
            };
        }
    }
}
