/*
 * Configures splitting of output into blocks of a set row count, 1000 by default. The count is
 * stored without clamping, CanExecute is always true, and CreateProcessor hands this rule to a new
 * ProcessorShaper_RowCount.
 */
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Processors.OutputShaper.Shapers;
using DataStream.Engine.Job.Rules.OutputShaper.Shared;
using System.Xml.Serialization;

namespace DataStream.Engine.Job.Rules.OutputShaper.Shapers
{
    public class RuleShaper_RowCount : RuleShaper_Base
    {
        private int _rowsPerBlock;

        public RuleShaper_RowCount()
        {
            _rowsPerBlock = 1000;
        }

        private RuleShaper_RowCount(RuleShaper_RowCount ruleCopy)
            : base(ruleCopy)
        {
            _rowsPerBlock = ruleCopy._rowsPerBlock;
        }

        [XmlIgnore]
        public override string TypeName => "Split Output on Row Count";

        public int RowsPerBlock
        {
            get
            {
                return _rowsPerBlock;
            }
            // No clamping or refresh happens here, so zero or negative values are stored as given.
            set { SetAndNotifyChanging(ref _rowsPerBlock, value, nameof(RowsPerBlock), NotifyBeforeChange); }
        }

        /// <summary>
        /// Returns true for every RowsPerBlock value, including zero.
        /// </summary>
        public override bool CanExecute()
        {
            return true;
        }

        public override object Clone()
        {
            return new RuleShaper_RowCount(this);
        }

        public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment)
        {
            return new ProcessorShaper_RowCount(this);
        }
    }
}
