using System;
using System.ComponentModel;
using DataStream.Engine.Job.CleanerManagement;

namespace DataStream.Engine.Job.Events
{
    /// <summary>
    /// The event raised for collection modifications
    /// </summary>
    public class JobChangeEventArgs
    {
        #region Fields....
        /// <summary>
        /// All fields are readonly, so handlers always see the values given at construction.
        /// </summary>
        private readonly JobChangeAction _changeAction;
        private readonly Interface.IJobRuleContainer _jobContainer;
        private readonly Interface.IJobRuleElement _jobRule;
        #endregion

        #region Construction....
        /// <summary>
        /// create new instance
        /// </summary>
        /// <param name="changeAction"></param>
        /// <param name="jobRule">optional</param>
        /// <param name="jobContainer"></param>
        public JobChangeEventArgs(JobChangeAction changeAction, Interface.IJobRuleContainer jobContainer, Interface.IJobRuleElement jobRule)
        {
            _changeAction = changeAction;
            _jobContainer = jobContainer;
            // jobRule is optional, so Item may be null; handlers should check before use.
            _jobRule = jobRule;
        }
        #endregion

        #region Public Properties....
        /// <summary>
        /// The type of collection change
        /// </summary>
        public JobChangeAction Action
        {
            get { return _changeAction; }
        }

        /// <summary>
        /// The item being moved 
        /// </summary>
        public Interface.IJobRuleElement Item
        {
            get { return _jobRule; }
        }

        /// <summary>
        /// The associated container
        /// </summary>
        public Interface.IJobRuleContainer Container
        {
            get { return _jobContainer; }
        }
        #endregion
    }
}
