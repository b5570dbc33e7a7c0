/*
 * Turns a column-value shaper rule into a processor whose CreateNamer hands out target namers.
 * Each namer is set up with the rule's column selector, text part, case, offset and length, so the
 * processor only carries settings and does no naming itself.
 */
using DataApp.Shared.Engine.Exchange.Shaper.Constant;
using DataApp.Shared.Engine.Exchange.Shaper.Instance;
using DataApp.Shared.Engine.Exchange.Shaper.Interface;
using DataStream.Engine.Job.Processors.OutputShaper.Shared;
using DataStream.Engine.Job.Rules.OutputShaper.Shapers;
using System;

namespace DataStream.Engine.Job.Processors.OutputShaper.Shapers
{
    public class ProcessorShaper_ColumnValue : ProcessorShaper_Base
    {
        /// <summary>
        /// These five values are copied from the rule at construction and stay read-only
        /// afterwards, so every namer from this processor carries the same settings.
        /// </summary>
        private readonly Guid _columnSelectorID;
        private readonly GroupTextPart _fieldPart;
        private readonly GroupTextCase _fieldCase;
        private readonly int _fieldOffset;
        private readonly int _fieldLength;

        public ProcessorShaper_ColumnValue(RuleShaper_ColumnValue ruleCopy) : base(ruleCopy)
        {
            _columnSelectorID = ruleCopy.ColumnSelectorID;
            _fieldPart = ruleCopy.FieldPart;
            _fieldCase = ruleCopy.FieldCase;
            _fieldOffset = ruleCopy.FieldOffset;
            _fieldLength = ruleCopy.FieldLength;
        }

        public Guid ColumnSelectorID => _columnSelectorID;
        public GroupTextPart FieldPart => _fieldPart;
        public GroupTextCase FieldCase => _fieldCase;
        public int FieldOffset => _fieldOffset;
        public int FieldLength => _fieldLength;

        /// <summary>
        /// Each call builds a new TargetNamer_ColumnValue from the stored fields, so namers from
        /// separate calls are distinct objects with equal settings.
        /// </summary>
        public override ITargetNamer CreateNamer(
            ProcessorContext processorContext)
        {
            return new TargetNamer_ColumnValue()
            {
                ColumnSelectorID = _columnSelectorID,
                FieldPart = _fieldPart,
                FieldCase = _fieldCase,
                FieldOffset = _fieldOffset,
                FieldLength = _fieldLength
            };
        }
    }
}
