/*
 * Holds the settings shared by the output format rules: the output container, optional shaper and
 * logger IDs and an enabled flag. Assigning ContainerID first passes the value through the
 * subclass's CleanContainer hook when the rule has a root element, so each format stores only a
 * container kind it accepts. A changed container updates the job path and refreshes executability.
 * The base rule can execute only with a non-empty container ID.
 */
using System;
using System.Xml.Serialization;
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;

namespace DataStream.Engine.Job.Rules.OutputFormat.Shared
{
    public abstract class RuleFormat_Base : JobRule_Base
    {
        private bool _bEnabled;

        private Guid _containerID = Guid.Empty;
        /// <summary>
        /// These IDs are nullable but initialized to Guid.Empty rather than null.
        /// </summary>
        private Guid? _shaperID = Guid.Empty;
        private Guid? _loggerID = Guid.Empty;

        protected RuleFormat_Base()
        {
            _bEnabled = true;
        }

        protected RuleFormat_Base(RuleFormat_Base ruleCopy)
            : base(ruleCopy)
        {
            _containerID = ruleCopy._containerID;
            _shaperID = ruleCopy._shaperID;
            _loggerID = ruleCopy._loggerID;

            _bEnabled = ruleCopy._bEnabled;
        }

        #region JobRule_Base Members

        [XmlIgnore]
        public override JobClass JobClass => JobClass.OutputFormat;

        [XmlIgnore]
        public override string ClassName => "Output Format";

        public Guid ContainerID
        {
            get => _containerID;
            set
            {
                // The value is normalized before the comparison. An unacceptable container that
                // maps to Guid.Empty therefore raises no change while the current value is already
                // empty.
                value = _CleanContainer(value);
                if (SetAndNotifyChanging(ref _containerID, value))
                {
                    UpdateJobPath();
                    RefreshExecutable();
                }
            }
        }

        public Guid? ShaperID
        {
            get => _shaperID;
            set => SetAndNotifyChanging(ref _shaperID, value);
        }

        public Guid? LoggerID
        {
            get => _loggerID;
            set => SetAndNotifyChanging(ref _loggerID, value);
        }

        public bool Enabled
        {
            get => _bEnabled;
            set => SetAndNotifyChanging(ref _bEnabled, value);
        }

        public override bool CanExecute()
        {
            // The subclass CanExecute overrides here call this first and add their own checks.
            return _containerID != Guid.Empty;
        }

        #endregion

        #region Private\Protected Methods

        /// <summary>
        /// Special Handeling for Rolling Containers used by ODBC and VSAM
        /// Drop relationship to rolling container and point to the Directory container
        /// </summary>
        /// <param name="rootElement"></param>
        /// <param name="containerID"></param>
        /// <returns></returns>
        protected virtual Guid CleanContainer(IJobRuleRoot rootElement, Guid containerID)
        {
            return containerID;
        }

        private Guid _CleanContainer(Guid containerID)
        {
            var root = this.GetRootElement();
            // Without a root element the ID is returned unchanged, since the hooks need the root
            // to resolve containers.
            return root != null ? CleanContainer(root, containerID) : containerID;
        }

        #endregion
    }
}
