using DataApp.Shared.Engine.DataClean;
using DataApp.Shared.Engine.DataClean.Macro;
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using WelmeLio.Core.Architecture.AsyncWorker;
using WelmeLio.Core.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace DataStream.Engine.Job.CleanerManagement
{
    /// <summary>
    /// Base class for the container for cleaners
    /// </summary>
    public abstract class CleanerReference : NotificationObject, IJobRule
    {
        #region Fields....
        private Guid _guidID;
        //
        private CleanerReferenceCollection _ruleContainer;
        // 
        private int? _intIndex;
        //
        private bool? _isExecutable;
        //
        private bool? _isDirty;
        //
        private Guid? _cleanerID;
        //
        private string _strExternalID;
        //
        private string _strName;
        //
        private bool _bEnabled;
        #endregion

        #region IJobRule Abstract Implementation....
        // Type details for class
        [XmlIgnore]
        public abstract string TypeName { get; }

        /// <summary>
        /// Open a cleaner from a cleaner reference
        /// </summary>
        /// <returns></returns>
        public abstract DataApp.Shared.Engine.DataClean.DataCleanRules Open();

        /// <summary>
        /// Save the cleaner to a cleaner reference
        /// </summary>
        /// <param name="dataCleaner"></param>
        /// <returns></returns>
        public abstract bool Save(DataApp.Shared.Engine.DataClean.DataCleanRules dataCleaner);

        /// <summary>
        /// check if valid...
        /// </summary>
        /// <returns></returns>
        public abstract bool CanExecute();

        /// <summary>
        /// check if data cleaner can be opened
        /// </summary>
        /// <returns></returns>
        public abstract bool CanOpen();

        /// <summary>
        /// create clone
        /// </summary>
        /// <returns></returns>
        public abstract object Clone();
        #endregion

        #region Construction....
        /// <summary>
        /// creates a new instance of the <see cref="CleanerReference"/> class. 
        /// </summary>
        public CleanerReference()
        {
            // Every new reference gets its own ID; the name starts empty so the getter can supply
            // a default.
            this._guidID = Guid.NewGuid();
            this._strName = string.Empty;
            this._bEnabled = true;
        }

        /// <summary>
        /// create a clone
        /// </summary>
        /// <param name="ruleCopy"></param>
        public CleanerReference(CleanerReference ruleCopy)
        {
            // A copy always gets a fresh ID. ExternalID and CleanerID are not copied, so the copy
            // derives its own ExternalID on first read.
            this._guidID = Guid.NewGuid();
            this._strName = ruleCopy._strName;
            this._bEnabled = ruleCopy._bEnabled;
        }
        #endregion  ----------------------------------------------------

        #region IJobRule Properties....

        /// <summary>
        /// the parent for the rule...
        /// </summary>
        [XmlIgnore]
        protected IJobRuleElement Parent
        {
            get { return _ruleContainer; }
        }

        // Rule IDs
        public Guid ID
        {
            get { return _guidID; }
            private set { _guidID = value; }
        }

        // The class for the rule
        [XmlIgnore]
        public JobClass JobClass
        {
            get { return JobClass.CleanerReference; }
        }

        [XmlIgnore]
        public string ClassName
        {
            get { return "Cleaner Reference"; }
        }

        /// <summary>
        /// index of item
        /// </summary>
        [XmlIgnore]
        public int Index
        {
            get
            {
                // The position is cached until ResetIndex clears it. With no container the cache
                // stays null, so it is looked up again on each read.
                if (!_intIndex.HasValue)
                {
                    _intIndex = _ruleContainer?.IndexOf(this);
                }
                // The stored position is 0-based and the returned one is 1-based: the first item
                // reads as 1.
                return _intIndex.GetValueOrDefault() + 1;
            }
        }

        /// <summary>
        /// executable state...
        /// </summary>
        [XmlIgnore]
        public bool IsExecutable
        {
            get
            {
                // CanExecute may touch the file system, so the result is cached until
                // RefreshExecutable clears it.
                if (!_isExecutable.HasValue)
                {
                    _isExecutable = CanExecute();
                }
                return _isExecutable.GetValueOrDefault();
            }
        }

        /// <summary>
        /// indicates if the cleaner reference is dirty
        /// </summary>
        [XmlIgnore]
        public bool? IsDirty
        {
            get { return _isDirty; }
            set { _isDirty = value; }
        }
        #endregion

        #region Cleaner Properties....
        /// <summary>
        /// the cleaner id
        /// </summary>
        public Guid? CleanerID
        {
            get { return _cleanerID; }
            protected set { _cleanerID = value; }
        }
        #endregion

        #region Reference Properties....

        /// <summary>
        /// unique refererence
        /// </summary>
        public string ExternalID
        {
            get
            {
                // An empty ID is replaced by the next free ID built from TypeName, so reading this
                // property can change it.
                if (String.IsNullOrEmpty(_strExternalID))
                {
                    _strExternalID = ExternalIDHelper.FindNextID(Parent.GetRootElement(), this, ExternalIDHelper.MakeID(TypeName));
                }
                return _strExternalID;
            }
            set
            {
                // The comparison is ordinal, so a change of case alone still goes through the
                // uniqueness check.
                if (!String.Equals(_strExternalID, value, StringComparison.Ordinal))
                {
                    // check if unique
                    value = ExternalIDHelper.FindNextID(Parent.GetRootElement(), this, value);

                    // populate !
                    SetAndNotifyChanging(ref _strExternalID, value, "ExternalID", NotifyBeforeChange);
                }
            }
        }


        /// <summary>
        /// the name for the reference
        /// </summary>
        public string Name
        {
            get
            {
                // return the default name if no other name provided
                if (String.IsNullOrEmpty(_strName))
                {
                    _strName = MakeNewCleanerName();
                }
                return _strName;
            }
            set
            {
                SetAndNotifyChanging(ref _strName, value, "Name", NotifyBeforeChange);
            }
        }

        /// <summary>
        /// indicated if the cleaner container is enabled
        /// </summary>
        public bool Enabled
        {
            get { return _bEnabled; }
            set
            {
                SetAndNotifyChanging(ref _bEnabled, value, "Enabled", NotifyBeforeChange);
            }
        }

        /// <summary>
        /// the root job
        /// </summary>
        [XmlIgnore]
        public JobRules Job
        {
            get { return (Parent.GetRootElement() as JobRules); }
        }
        #endregion

        #region IJobRule Implementation ------------------------------------------------------
        /// <summary>
        /// The parent, used for path expansion for imported data
        /// </summary>
        [XmlIgnore]
        IJobRuleElement IJobRuleElement.Parent
        {
            get
            {
                return _ruleContainer;
            }
        }

        /// <summary>
        /// notify the executable state has changed (internal chain)
        /// </summary>
        void IJobRuleElement.RefreshExecutable()
        {
            // do it...
            RefreshExecutable();
        }


        /// <summary>
        /// notify the executable state has changed
        /// </summary>
        protected void RefreshExecutable()
        {
            // no longer valid if changed
            if (_isExecutable.HasValue)
            {
                _isExecutable = null;
                // notify
                RaisePropertyChanged("IsExecutable");
            }
        }
        #endregion --------------------------------------------------


        /// <summary>
        /// clear the index
        /// </summary>
        protected internal void ResetIndex()
        {
            // Called by the collection for every item at or after a changed position; nothing is
            // raised unless a value was cached.
            if (_intIndex.HasValue)
            {
                _intIndex = null;
                RaisePropertyChanged("Index");
            }
        }

        /// <summary>
        /// set the owner of the object (so change of parent can be reported)
        /// </summary>
        /// <param name="ruleContainer"></param>
        /// <returns></returns>
        internal void SetOwner(CleanerReferenceCollection ruleContainer)
        {
            // Null detaches the reference; Parent, ExternalID and change notification all depend
            // on this owner.
            _ruleContainer = ruleContainer;
        }

        /// <summary>
        /// notify of change
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="oldValue"></param>
        protected void NotifyBeforeChange(string propertyName, object oldValue)
        {
            // notify change
            _ruleContainer.GetRootElement()?.OnValueChanging(this, propertyName, oldValue);
        }

        /// <summary>
        /// create a default cleaner name
        /// </summary>
        /// <returns></returns>
        protected virtual string MakeNewCleanerName()
        {
            return String.Empty;
        }
    }
}
