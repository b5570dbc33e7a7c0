/*
 * Holds the output container shared by log rules. Assigning ContainerID routes the value through
 * the subclass's CleanContainer hook when a root element exists, stores the result and refreshes
 * executability on change. The base logger can run only with a non-empty container ID.
 */
using System;
using System.Xml.Serialization;
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;

namespace DataStream.Engine.Job.Rules.OutputLogger.Shared
{
    public abstract class RuleLogger_Base : JobRule_Base
    {
        /// <summary>
        /// Guid.Empty means no container is assigned, which keeps CanExecute false.
        /// </summary>
        private Guid _containerID = Guid.Empty;

        protected RuleLogger_Base()
        {
        }

        protected RuleLogger_Base(RuleLogger_Base ruleCopy)
            : base(ruleCopy)
        {
            _containerID = ruleCopy._containerID;
        }

        #region JobRule_Base Members

        [XmlIgnore]
        public override JobClass JobClass => JobClass.OutputLogger;

        [XmlIgnore]
        public override string ClassName => "Output Logger";
            
        public Guid ContainerID
        {
            get => _containerID;
            set
            {
                // The hook may replace the requested ID, for example with Guid.Empty when the
                // container kind is not accepted.
                value = _CleanContainer(value);
                if (SetAndNotifyChanging(ref _containerID, value)) RefreshExecutable();
            }
        }

        public override bool CanExecute()
        {
            return _containerID != Guid.Empty;
        }

        #endregion

        #region Private\Protected Methods

        /// <summary>
        /// Special Handeling for Rolling Containers used by ODBC, VSAM and Log File rules
        /// Drop relationship to rolling container and point to the Directory container
        /// </summary>
        /// <param name="rootElement">Root Jobrules</param>
        /// <param name="containerID">Container ID</param>
        /// <returns></returns>
        protected virtual Guid CleanContainer(IJobRuleRoot rootElement, Guid containerID)
        {
            return containerID;
        }

        private Guid _CleanContainer(Guid containerID)
        {
            var root = this.GetRootElement();
            // With no root element the ID is kept as given, since there is nothing to resolve it
            // against.
            return root != null ? CleanContainer(root, containerID) : containerID;
        }

        #endregion
    }
}
