/*
 * Holds the state shared by every job rule: a fresh identity, plus a name and an external ID that
 * are filled in on first read. It also caches the rule's 1-based position and its executability. A
 * rule learns its container only through SetOwner, and its position, its job and its change
 * notifications all reach the root through that container. Setters hand the old value to the root
 * through NotifyBeforeChange, and cached values are dropped and re-announced through ResetIndex
 * and RefreshExecutable so the next read recomputes them.
 */
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using WelmeLio.Core.Common;
using WelmeLio.Core.IO;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DataStream.Engine.Job.Rules {
    public abstract class JobRule_Base : NotificationObject, IJobRule, IJobRuleElement, ICloneable {
        #region Fields (6)

        /// <summary>
        /// Null until a collection adopts the rule; set and cleared through SetOwner.
        /// </summary>
        private IJobRuleContainer _ruleContainer;
        private Guid _guidID;
        /// <summary>
        /// Cached zero-based position; null means it has not been computed or was invalidated.
        /// </summary>
        private int? _intIndex;
        /// <summary>
        /// Cached CanExecute result; null means it is recomputed on the next read.
        /// </summary>
        private bool? _isExecutable;
        private string _strExternalID;
        private string _strName;

        #endregion Fields

        #region Constructors (2)

        protected JobRule_Base() {
            _guidID = Guid.NewGuid();
            _strExternalID = string.Empty;
            _strName = string.Empty;
        }

        /// <summary>
        /// A copy always gets a new ID, so original and copy never share one. Name and external ID
        /// are copied as stored and may be empty.
        /// </summary>
        protected JobRule_Base(JobRule_Base ruleCopy) {
            _guidID = Guid.NewGuid();
            _strExternalID = ruleCopy._strExternalID;
            _strName = ruleCopy._strName;
        }

        #endregion Constructors

        #region Abstract Properties (3)

        [XmlIgnore]
        public abstract JobClass JobClass { get; }

        [XmlIgnore]
        public abstract string ClassName { get; }

        [XmlIgnore]
        public abstract string TypeName { get; }

        #endregion Abstract Properties

        #region Properties (7)

        [XmlIgnore]
        protected IJobRuleElement Parent => _ruleContainer;

        [XmlIgnore]
        public int Index {
            get {
                // Without an owner the lookup yields null, the cache stays empty and the next read
                // tries again. For example, position 0 reads as 1, no owner reads as 1, and an
                // IndexOf of -1 is cached and reads as 0.
                _intIndex ??= _ruleContainer?.IndexOf(this);
                return _intIndex.GetValueOrDefault() + 1;
            }
        }

        [XmlIgnore]
        public bool IsExecutable {
            get {
                // CanExecute runs once, and its result is reused until RefreshExecutable clears
                // it.
                _isExecutable ??= CanExecute();
                return _isExecutable.GetValueOrDefault();
            }
        }

        public System.Guid ID {
            get { return _guidID; }
            private set { _guidID = value; }
        }

        public string ExternalID {
            get {
                // An empty external ID is generated on first read and then kept. FindNextID gets
                // the root, this rule and a seed made from TypeName.
                if (string.IsNullOrEmpty(_strExternalID)) {
                    _strExternalID = ExternalIDHelper.FindNextID(Parent.GetRootElement(), this, ExternalIDHelper.MakeID(TypeName));
                }
                return _strExternalID;
            }
            set {
                // The comparison is ordinal, so a change in case alone counts as a change. The new
                // value first goes through FindNextID, so what is stored may differ from what was
                // assigned.
                if (!string.Equals(_strExternalID, value, StringComparison.Ordinal)) {
                    // check if value exists
                    value = ExternalIDHelper.FindNextID(Parent.GetRootElement(), this, value);
                    this.SetAndNotifyChanging(ref _strExternalID, value, nameof(ExternalID), NotifyBeforeChange);
                }
            }
        }

        public string Name {
            get {
                // An empty name is replaced by MakeNewRuleName on first read, so assigning an
                // empty string reads back as the automatic name.
                if (string.IsNullOrEmpty(_strName)) {
                    // autoname
                    _strName = MakeNewRuleName();
                }
                return _strName;
            }
            set {
                this.SetAndNotifyChanging(ref _strName, value, nameof(Name), NotifyBeforeChange);
            }
        }

        [XmlIgnore]
        public JobRules Job => _ruleContainer.GetRootElement() as JobRules;

        #endregion Properties

        #region IJobRuleElement

        [XmlIgnore]
        IJobRuleElement IJobRuleElement.Parent => _ruleContainer;

        void IJobRuleElement.RefreshExecutable() {
            RefreshExecutable();
        }

        #endregion IJobRuleElement

        #region Abstract Methods (3)

        public abstract bool CanExecute();

        public abstract object Clone();

        public abstract JobProcessor_Base CreateProcessor(IJobEnvironment jobEnvironment);

        #endregion Abstract Methods

        #region Methods (8)

        /// <summary>
        /// A notification is raised only when a value was cached, so refreshing a rule whose
        /// IsExecutable was never read stays silent.
        /// </summary>
        protected void RefreshExecutable() {
            if (_isExecutable.HasValue) {
                _isExecutable = null;
                RaisePropertyChanged(nameof(IsExecutable));
            }
        }

        /// <summary>
        /// UpdateJobPath refreshes only this rule, and only if it implements IJobRulePathDependent.
        /// UpdateJobPaths hands the whole tree to JobRuleHelper and does nothing without a root.
        /// </summary>
        protected void UpdateJobPath() {
            if (this is IJobRulePathDependent jobRulePathDependent) {
                jobRulePathDependent.RefreshPath();
            }
        }

        protected void UpdateJobPaths() {
            IJobRuleRoot ruleRoot = Parent.GetRootElement();
            if (ruleRoot == null) { return; }
            JobRuleHelper.UpdateJobPaths(ruleRoot);
        }

        protected virtual string MakeNewRuleName() {
            return TypeName ?? "";
        }

        /// <summary>
        /// Called by the collections when positions shift. Like RefreshExecutable, it notifies only
        /// when a cached value existed.
        /// </summary>
        protected internal void ResetIndex() {
            if (_intIndex.HasValue) {
                _intIndex = null;
                RaisePropertyChanged(nameof(Index));
            }
        }

        protected internal bool HasExternalID() {
            return !string.IsNullOrEmpty(_strExternalID);
        }

        /// <summary>
        /// Called by the collections when they adopt or release the rule; passing null detaches it.
        /// </summary>
        internal void SetOwner(IJobRuleContainer ruleContainer) {
            _ruleContainer = ruleContainer;
        }

        /// <summary>
        /// Passed to SetAndNotifyChanging as the before-change callback so the root receives the
        /// old value. Without a root nothing is reported.
        /// </summary>
        protected void NotifyBeforeChange(string propertyName, object oldValue) {
            _ruleContainer.GetRootElement()?.OnValueChanging(this, propertyName, oldValue);
        }

        #endregion Methods
    }
}
