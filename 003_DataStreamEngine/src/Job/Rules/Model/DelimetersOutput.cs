/*
 * Adds two output flags, AlwaysSurroundField and KeepSkippedLines, to the inherited delimiter
 * chars. Both setters pass the virtual NotifyBeforeChange hook to SetAndNotifyChanging, so derived
 * overrides also hear about flag changes.
 */
using WelmeLio.Core.TextTable.Shared;

namespace DataStream.Engine.Job.Rules.Model
{
    public class DelimetersOutput : Delimeters
    {

        public DelimetersOutput()
            : this(DelimeterSet.CreateCSV())
        {

        }

        internal DelimetersOutput(DelimetersOutput delimetersCopy)
            : base(delimetersCopy)
        {
            _alwaysSurroundField = delimetersCopy._alwaysSurroundField;
            _keepSkippedLines = delimetersCopy._keepSkippedLines;
        }

        /// <summary>
        /// Both flags start false; only the copy constructor carries flag values over.
        /// </summary>
        internal DelimetersOutput(DelimeterSet tokenSet) : base(tokenSet)
        {
        }

        private bool _alwaysSurroundField;
        private bool _keepSkippedLines;

        public bool AlwaysSurroundField
        {
            get => _alwaysSurroundField;
            set => SetAndNotifyChanging( ref _alwaysSurroundField, value, NotifyBeforeChange );
        }

        public bool KeepSkippedLines
        {
            get => _keepSkippedLines;
            set => SetAndNotifyChanging( ref _keepSkippedLines, value, NotifyBeforeChange );
        }
    }
}
