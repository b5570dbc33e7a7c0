/*
 * Wraps a row-filter shaper rule. It keeps the row selector ID and the match and reject names, and
 * copies them into a namer.
 */
namespace DataStream.Engine.Job.Processors.OutputShaper.Shapers
{
    using DataApp.Shared.Engine.Exchange.Shaper.Interface;
    using DataStream.Engine.Job.Processors.OutputShaper.Shared;
    using DataStream.Engine.Job.Rules.OutputShaper.Shapers;
    using System;

    public class ProcessorShaper_RowFilter : ProcessorShaper_Base
    {
        private readonly Guid _rowSelectorID;
        private readonly string _matchName;
        private readonly string _rejectName;

        public ProcessorShaper_RowFilter(RuleShaper_RowFilter ruleCopy) : base(ruleCopy)
        {
            _rowSelectorID = ruleCopy.RowSelectorID;
            _matchName = ruleCopy.MatchName;
            _rejectName = ruleCopy.RejectName;
        }
        public Guid RowSelectorID => _rowSelectorID;
        public string MatchName => _matchName;
        public string RejectName => _rejectName;
        /// <summary>
        /// A new namer is made per call, so namers made for different targets share no state here.
        /// The context argument is ignored.
        /// </summary>
        public override ITargetNamer CreateNamer(ProcessorContext processorContext)
        {
            return new DataApp.Shared.Engine.Exchange.Shaper.Instance.TargetNamer_RowFilter
            {
                RowSelectorID = _rowSelectorID,
                MatchName = _matchName,
                RejectName = _rejectName
            };
        }
    }
}
