/*
 * Configures splitting of output by one selected column, with a field part, case, offset and
 * length. Setters clamp their values and store them through SetAndNotifyChanging. The three
 * properties that CanExecute reads also call RefreshExecutable after a change. Clone copies every
 * setting, and CreateProcessor passes this rule itself to a new ProcessorShaper_ColumnValue.
 */
using DataApp.Shared.Engine.Exchange.Shaper.Constant;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Processors.OutputShaper.Shapers;
using DataStream.Engine.Job.Rules.OutputShaper.Shared;
using System;
using System.Xml.Serialization;

namespace DataStream.Engine.Job.Rules.OutputShaper.Shapers
{
    public class RuleShaper_ColumnValue : RuleShaper_Base
    {
        private Guid _columnSelectorID;
        private GroupTextPart _fieldPart;
        private GroupTextCase _fieldCase;
        private int _fieldOffset;
        private int _fieldLength;

        /// <summary>
        /// Defaults leave no column chosen, so CanExecute is false until ColumnSelectorID is set.
        /// </summary>
        public RuleShaper_ColumnValue()
        {
            _columnSelectorID = Guid.Empty;
            _fieldPart = GroupTextPart.EntireValue;
            _fieldCase = GroupTextCase.CaseSensitive;
            _fieldOffset = 0;
            _fieldLength = 0;
        }

        private RuleShaper_ColumnValue(RuleShaper_ColumnValue ruleCopy)
            : base(ruleCopy)
        {
            _columnSelectorID = ruleCopy._columnSelectorID;
            _fieldPart = ruleCopy._fieldPart;
            _fieldCase = ruleCopy._fieldCase;
            _fieldOffset = ruleCopy._fieldOffset;
            _fieldLength = ruleCopy._fieldLength;
        }

        [XmlIgnore]
        public override string TypeName => "Split Output on Column Value";

        public Guid ColumnSelectorID
        {
            get { return _columnSelectorID; }
            set
            {
                if (SetAndNotifyChanging(ref _columnSelectorID, value, nameof(ColumnSelectorID), NotifyBeforeChange))
                    RefreshExecutable();
            }
        }

        public GroupTextPart FieldPart
        {
            get { return _fieldPart; }
            set
            {
                if (SetAndNotifyChanging(ref _fieldPart, value, nameof(FieldPart), NotifyBeforeChange))
                    RefreshExecutable();
            }
        }

        public GroupTextCase FieldCase
        {
            get { return _fieldCase; }
            // CanExecute reads neither FieldCase nor FieldOffset, and neither setter calls
            // RefreshExecutable.
            set { SetAndNotifyChanging(ref _fieldCase, value, nameof(FieldCase), NotifyBeforeChange); }
        }

        public int FieldOffset
        {
            get { return _fieldOffset; }
            set
            {
                // Lower bound only, so -3 becomes 0 and no upper limit is applied.
                value = Math.Max(0, value);
                SetAndNotifyChanging(ref _fieldOffset, value, nameof(FieldOffset), NotifyBeforeChange);
            }
        }

        public int FieldLength
        {
            get { return _fieldLength; }
            set
            {
                value = Math.Max(0, value);
                if (SetAndNotifyChanging(ref _fieldLength, value, nameof(FieldLength), NotifyBeforeChange))
                    RefreshExecutable();
            }
        }

        /// <summary>
        /// A column is always required, and any part other than EntireValue also needs a positive
        /// length. For example, a non-empty ID with a non-entire part and length 0 returns false,
        /// while the same rule with length 5 returns true.
        /// </summary>
        public override bool CanExecute()
        {
            if(_columnSelectorID == Guid.Empty)
            {
                return false;
            }
            return _fieldPart == GroupTextPart.EntireValue || _fieldLength > 0;
        }

        public override object Clone()
        {
            return new RuleShaper_ColumnValue(this);
        }

        /// <summary>
        /// The environment argument is not used, and the processor receives this rule, not a clone.
        /// </summary>
        public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment)
        {
            return new ProcessorShaper_ColumnValue(this);
        }
    }
}
