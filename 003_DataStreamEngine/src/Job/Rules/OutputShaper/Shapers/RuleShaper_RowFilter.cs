/*
 * Configures splitting of output by a row selector, with one name for matched rows and one for the
 * rest. RowSelectorID and MatchName are the two values CanExecute checks, and both call
 * RefreshExecutable after a change, while RejectName only reports its change. CreateProcessor
 * passes this rule to a new ProcessorShaper_RowFilter.
 */
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Processors.OutputShaper.Shapers;
using DataStream.Engine.Job.Rules.OutputShaper.Shared;
using System;
using System.Xml.Serialization;

namespace DataStream.Engine.Job.Rules.OutputShaper.Shapers
{
    public class RuleShaper_RowFilter : RuleShaper_Base
    {
        private Guid _rowSelectorID;
        private string _matchName;
        private string _rejectName;


        /// <summary>
        /// Starts with no selector, so CanExecute is false until RowSelectorID is set.
        /// </summary>
        public RuleShaper_RowFilter()
        {
            _rowSelectorID = Guid.Empty;
            _matchName = "Matched";
            _rejectName = "Not Matched";
        }

        private RuleShaper_RowFilter(RuleShaper_RowFilter ruleCopy)
            : base(ruleCopy)
        {
            _rowSelectorID = ruleCopy._rowSelectorID;
            _matchName = ruleCopy._matchName;
            _rejectName = ruleCopy._rejectName;
        }

        [XmlIgnore]
        public override string TypeName => "Split Output on Row Filter";

        public Guid RowSelectorID
        {
            get { return _rowSelectorID; }
            set 
            {
                if (SetAndNotifyChanging(ref _rowSelectorID, value, nameof(RowSelectorID), NotifyBeforeChange))
                    RefreshExecutable();
            }
        }

        public string MatchName
        {
            get { return _matchName; }
            set
            {
                if (SetAndNotifyChanging(ref _matchName, value, nameof(MatchName), NotifyBeforeChange))
                    RefreshExecutable();
            }
        }

        public string RejectName
        {
            get { return _rejectName; }
            // No refresh happens here, because CanExecute ignores RejectName, so an empty reject
            // name still allows execution.
            set { SetAndNotifyChanging(ref _rejectName, value, nameof(RejectName), NotifyBeforeChange); }
        }

        public override bool CanExecute()
        {
            // Requires both a non-empty selector ID and a non-null, non-empty match name, so
            // setting MatchName to an empty string makes this false.
            return _rowSelectorID != Guid.Empty && string.IsNullOrEmpty(_matchName) == false;
        }

        public override object Clone()
        {
            return new RuleShaper_RowFilter(this);
        }

        public override JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment)
        {
            return new ProcessorShaper_RowFilter(this);
        }
    }
}
