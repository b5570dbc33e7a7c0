/*
 * Holds a job's rule set: six rule collections plus cleaner references, and acts as the root to
 * which every rule element reports its changes. Element and collection changes arrive through the
 * IJobRuleRoot callbacks. Each callback bumps the change count, pushes undo actions onto the
 * current undo container (the broker's stack or an open batch) and raises JobChanged. The rule set
 * is loaded from and saved to JSON through the static methods, and the factories clear the loading
 * flag only after decoding. As a result, changes made while the decoder fills the collections are
 * not counted, recorded for undo or announced. Saving can reset the change counts and set the undo
 * stack's storage marker, which HasChanged later checks.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using DataStream.Engine.Job.CleanerManagement;
using DataStream.Engine.Job.Events;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Rules;
using DataStream.Engine.Job.Rules.OutputContainer.Shared;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;
using DataStream.Engine.Job.Rules.OutputLogger.Shared;
using DataStream.Engine.Job.Rules.OutputShaper.Shared;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using DataStream.Engine.Job.UndoAction;
using WelmeLio.Core.ActionUndoStructure;
using WelmeLio.Core.ActionUndoStructure.Interfaces;
using WelmeLio.Core.ActionUndoStructure.UndoAction;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Common;
using WelmeLio.Core.Text.Serialisation.JSON;
using System.Xml.Serialization;
using System.IO;
using System.Text;

#endregion

namespace DataStream.Engine.Job
{
    public class JobRules : NotificationObject, IJobRuleRoot, IJobRuleElement
    {
        #region Fields

        /// <summary>
        /// When true, Name reports the quick-job label whatever the file name is.
        /// </summary>
        private bool _quickMode;
        private readonly CleanerReferenceCollection _cleanerReferences;
        /// <summary>
        /// Counts changes reported to the root itself; ChangeCount adds each collection's own count
        /// to this.
        /// </summary>
        private int _intChangeCount;
        private readonly ActionUndoBroker _actionUndoBroker;
        /// <summary>
        /// Target for new undo actions: normally the broker's UndoStack, replaced by an UndoBatch
        /// between a successful EnterUndoBatch and the matching ExitUndoBatch.
        /// </summary>
        private IActionContainer _currentUndoContainer;
        private bool _undoEnabled;
        private readonly RuleSourceContainerCollection _sourceContainerCollection;
        private readonly RuleSourceProfileCollection _sourceProfileCollection;
        private readonly RuleOutputContainerCollection _outputContainerCollection;
        private readonly RuleOutputShaperCollection _outputShaperCollection;
        private readonly RuleOutputFormatCollection _outputFormatCollection;
        private readonly RuleOutputLoggerCollection _outputLoggerCollection;

        private string _strFileName = string.Empty;
        private string _strAnchorPath = string.Empty;
        /// <summary>
        /// Starts true so that construction and JSON decoding run with change tracking off; the
        /// factories and the copy constructor set it to false once the object is complete.
        /// </summary>
        private bool _fileLoading = true;

        #endregion

        #region Constructors

        /// <summary>
        /// Used by the factories and the decoder; each collection is given this instance as its
        /// root, so its changes come back through the IJobRuleRoot callbacks.
        /// </summary>
        private JobRules()
        {
            this._cleanerReferences = new CleanerReferenceCollection(this);
            this._sourceContainerCollection = new RuleSourceContainerCollection(this);
            this._sourceProfileCollection = new RuleSourceProfileCollection(this);
            this._outputContainerCollection = new RuleOutputContainerCollection(this);
            this._outputShaperCollection = new RuleOutputShaperCollection(this);
            this._outputFormatCollection = new RuleOutputFormatCollection(this);
            this._outputLoggerCollection = new RuleOutputLoggerCollection(this);

            this._actionUndoBroker = new ActionUndoBroker();
            this._currentUndoContainer = this._actionUndoBroker.UndoStack;
        }

        /// <summary>
        /// Copies rules, file name, anchor path, flags and change count into fresh collections
        /// owned by the copy, but starts an empty undo history; tracking is live at once because
        /// loading is set to false.
        /// </summary>
        private JobRules(JobRules ruleSetCopy)
        {
            this._cleanerReferences = new CleanerReferenceCollection(this, ruleSetCopy.CleanerReferences);
            this._strFileName = ruleSetCopy._strFileName;
            this._intChangeCount = ruleSetCopy._intChangeCount;
            this._sourceContainerCollection = new RuleSourceContainerCollection(this, ruleSetCopy.SourceContainers);
            this._sourceProfileCollection = new RuleSourceProfileCollection(this, ruleSetCopy.SourceProfiles);
            this._outputContainerCollection = new RuleOutputContainerCollection(this, ruleSetCopy.OutputContainers);
            this._outputShaperCollection = new RuleOutputShaperCollection(this, ruleSetCopy.OutputShapers);
            this._outputFormatCollection = new RuleOutputFormatCollection(this, ruleSetCopy.OutputFormats);
            this._outputLoggerCollection = new RuleOutputLoggerCollection(this, ruleSetCopy.OutputLoggers);

            this._actionUndoBroker = new ActionUndoBroker();
            this._currentUndoContainer = this._actionUndoBroker.UndoStack;

            this._strAnchorPath = ruleSetCopy._strAnchorPath;
            this._quickMode = ruleSetCopy._quickMode;
            this._undoEnabled = ruleSetCopy._undoEnabled;
            this._fileLoading = false;
        }

        #endregion
        
        #region Properties

        [XmlIgnore]
        public string Name
        {
            get
            {
                // Quick mode takes precedence over any file name.
                if (this._quickMode)
                    return "[Quick Job]";

                if (string.IsNullOrEmpty(this._strFileName))
                    return "New Rule Set";

                // For a file name ending in daily.datajob this yields daily.
                return Path.GetFileNameWithoutExtension(this._strFileName);
            }
        }

        [XmlIgnore]
        public bool Loading
        {
            get => this._fileLoading;
            private set => this._fileLoading = value;
        }

        [XmlIgnore]
        public string FileName
        {
            get => this._strFileName;
        }

        [XmlIgnore]
        public string FilePath
        {
            get
            {
                // An unsaved rule set has no file name, so the anchor path stands in as its
                // directory.
                if (string.IsNullOrEmpty(this._strFileName))
                    return this._strAnchorPath;

                return Path.GetDirectoryName(this._strFileName);
            }
        }

        [XmlIgnore]
        public string AnchorPath
        {
            get => this._strAnchorPath;
            set => this._strAnchorPath = value;
        }

        [XmlIgnore]
        public bool QuickMode
        {
            get => this._quickMode;
            set => this._quickMode = value;
        }

        public CleanerReferenceCollection CleanerReferences
        {
            get => this._cleanerReferences;
        }

        [XmlIgnore]
        public ActionUndoBroker UndoBroker
        {
            get => this._actionUndoBroker;
        }

        [XmlIgnore]
        public bool UndoEnabled
        {
            get => this._undoEnabled;
            set => this._undoEnabled = value;
        }

        public RuleSourceContainerCollection SourceContainers
        {
            get => this._sourceContainerCollection;
        }

        public RuleSourceProfileCollection SourceProfiles
        {
            get => this._sourceProfileCollection;
        }

        public RuleOutputContainerCollection OutputContainers
        {
            get => this._outputContainerCollection;
        }

        public RuleOutputShaperCollection OutputShapers
        {
            get => this._outputShaperCollection;
        }

        public RuleOutputFormatCollection OutputFormats
        {
            get => this._outputFormatCollection;
        }

        public RuleOutputLoggerCollection OutputLoggers
        {
            get => this._outputLoggerCollection;
        }

        [XmlIgnore]
        public int ChangeCount
        {
            get
            {
                // Totals the root's own count and every rule collection's count, the same set that
                // ResetChangeCount clears; cleaner references are not part of it.
                return
                    this._intChangeCount
                    + this._sourceContainerCollection.ChangeCount
                    + this._sourceProfileCollection.ChangeCount
                    + this._outputContainerCollection.ChangeCount
                    + this._outputShaperCollection.ChangeCount
                    + this._outputFormatCollection.ChangeCount
                    + this._outputLoggerCollection.ChangeCount;
            }
        }

        #endregion
        #region Rule Methods

        /// <summary>
        /// Lazily yields rules in a fixed order: source containers, source profiles, output
        /// containers, shapers, formats, then loggers; cleaner references are not included.
        /// </summary>
        public IEnumerable<JobRule_Base> AllRules()
        {
            foreach (JobRule_Base rule in this._sourceContainerCollection)
                yield return rule;

            foreach (JobRule_Base rule in this._sourceProfileCollection)
                yield return rule;

            foreach (JobRule_Base rule in this._outputContainerCollection)
                yield return rule;

            foreach (JobRule_Base rule in this._outputShaperCollection)
                yield return rule;

            foreach (JobRule_Base rule in this._outputFormatCollection)
                yield return rule;

            foreach (JobRule_Base rule in this._outputLoggerCollection)
                yield return rule;
        }

        public JobExecutor CreateExecutor(IJobEnvironment jobEnvironment)
        {
            return new JobExecutor(this, jobEnvironment);
        }
        #endregion

        #region IJobRuleRoot

        /// <summary>
        /// The rule set is the top of the element tree, so it has no parent.
        /// </summary>
        [XmlIgnore]
        IJobRuleElement IJobRuleElement.Parent => null;

        void IJobRuleElement.RefreshExecutable()
        {
        }

        /// <summary>
        /// Called with the old value before an element property changes, and ignored while loading.
        /// Undo recording is also skipped while the broker is replaying an undo or redo, so the
        /// replay itself adds no new entries.
        /// </summary>
        void IJobRuleRoot.OnValueChanging(IJobRuleElement sender, string propertyName, object value)
        {
            if (this._fileLoading)
                return;

            this._intChangeCount++;

            if (this._undoEnabled && !this._actionUndoBroker.UndoRedo)
                this._currentUndoContainer.Push(new UndoElementProperty(sender, propertyName, value));

            this.OnJobChanged(JobChangeAction.Changed, sender);
        }

        void IJobRuleRoot.OnContainerChange(IJobRuleContainer sender, CollectionChangeAction changeAction, int intPosition)
        {
            if (this._fileLoading)
                return;

            // Only Added and Removing are recorded. Removing is used rather than Removed because
            // the UndoContainerRemove constructor reads the element at intPosition, which must
            // still be in the container at that point.
            if (this._undoEnabled && this._undoEnabled && !this._actionUndoBroker.UndoRedo &&
                (changeAction == CollectionChangeAction.Added || changeAction == CollectionChangeAction.Removing))
            {
                if (changeAction == CollectionChangeAction.Added)
                    this._currentUndoContainer.Push(new UndoContainerAdd(sender, intPosition));
                else
                    this._currentUndoContainer.Push(new UndoContainerRemove(sender, intPosition));
            }

            // Added and Removing report the element at intPosition; Removed reports null because
            // the element has already gone.
            switch (changeAction)
            {
                case CollectionChangeAction.Added:
                    this.OnJobChanged(JobChangeAction.Added, sender, sender[intPosition]);
                    break;
                case CollectionChangeAction.Removing:
                    this.OnJobChanged(JobChangeAction.Removing, sender, sender[intPosition]);
                    break;
                case CollectionChangeAction.Removed:
                    this.OnJobChanged(JobChangeAction.Removed, sender, null);
                    break;
            }
        }

        void IJobRuleRoot.OnContainerChange(IJobRuleContainer sender, CollectionChangeAction changeAction, int intPosition, int intOtherIndex)
        {
            if (this._fileLoading)
                return;

            // A move is recorded as its from and to positions; UndoContainerMove turns these into
            // an offset.
            if (this._undoEnabled && !this._actionUndoBroker.UndoRedo && changeAction == CollectionChangeAction.Moved)
                this._currentUndoContainer.Push(new UndoContainerMove(sender, intPosition, intOtherIndex));

            // After the move the element sits at intOtherIndex, so that position is the one
            // reported.
            if(changeAction == CollectionChangeAction.Moved)
                this.OnJobChanged(JobChangeAction.Moved, sender, sender[intOtherIndex]);
        }

        IJobRuleElement IJobRuleRoot.ResolveSourceContainer(Guid containerId)
        {
            return this._sourceContainerCollection.FindByID(containerId);
        }

        IJobRuleElement IJobRuleRoot.ResolveOutputContainer(Guid containerId)
        {
            return this._outputContainerCollection.FindByID(containerId);
        }

        IJobRuleElement IJobRuleRoot.ResolveOutputLogger(Guid? loggerId)
        {
            // A null logger id resolves to null without a lookup.
            return 
                loggerId == null
                ? null
                : this._outputLoggerCollection.FindByID(loggerId.Value);
        }

        #endregion




        #region Event: OnJobChanged

        /// <summary>
        /// Explicit accessors over the private _evntJobChanged event declared at the end of the
        /// class.
        /// </summary>
        public event JobChangeEventDelegate JobChanged
        {
            add
            {
                this._evntJobChanged += value;
            }
            remove
            {
                this._evntJobChanged -= value;
            }
        }

        protected virtual void OnJobChanged(JobChangeAction changeAction)
        {
            if (this._evntJobChanged != null)
                this._evntJobChanged(this, new JobChangeEventArgs(changeAction, null, this));
        }

        protected virtual void OnJobChanged(JobChangeAction changeAction, IJobRuleElement jobElement)
        {
            if (this._evntJobChanged != null)
            {
                // The sender is normalised through GetElement before its container is taken; this
                // work only happens when there is a subscriber.
                jobElement = jobElement.GetElement();

                this._evntJobChanged(
                    this, 
                    new JobChangeEventArgs(
                        changeAction, 
                        jobElement.GetContainer(), 
                        jobElement));
            }
        }

        protected virtual void OnJobChanged(JobChangeAction changeAction, IJobRuleContainer jobContainer, IJobRuleElement jobRule)
        {
            if (this._evntJobChanged != null)
                this._evntJobChanged(this, new JobChangeEventArgs(changeAction, jobContainer, jobRule));
        }

        #endregion

        #region Public Methods

        public JobRules Clone()
        {
            return new JobRules(this);
        }

        public bool HasChanged()
        {
            // Judged on cleaner reference state and the undo stack's storage marker, not on
            // ChangeCount.
            return this._cleanerReferences.IsReferenceDirty() || !this._actionUndoBroker.UndoStack.AtStorageMarker();
        }

        public bool EnterUndoBatch()
        {
            // Batches do not nest: Enter while a batch is open returns false, and only a caller
            // that got true should pair it with ExitUndoBatch.
            if (!this._undoEnabled || this._currentUndoContainer is UndoBatch)
                return false;

            this._currentUndoContainer = new UndoBatch();
            return true;
        }

        public bool ExitUndoBatch()
        {
            bool batchCompleted = false;
            if (this._undoEnabled)
            {
                UndoBatch undoBatch = this._currentUndoContainer as UndoBatch;
                // An empty batch is dropped without touching the undo stack or raising
                // BatchComplete; a non-empty one goes onto the stack as a single entry.
                if (undoBatch?.Count > 0)
                {
                    this._actionUndoBroker.UndoStack.Push(undoBatch);
                    this.OnJobChanged(JobChangeAction.BatchComplete);

                    batchCompleted = true;
                }

                // Recording returns to the main stack whether or not anything was batched.
                this._currentUndoContainer = this._actionUndoBroker?.UndoStack;
            }

            return batchCompleted;
        }

        public bool CanAutoSave()
        {
            // File.Exists is false for an empty name, so a never-saved rule set cannot auto-save.
            return File.Exists(this._strFileName);
        }

        public void Save()
        {
            // Writes to the current file name as is, without CheckFileName, and resets change
            // tracking.
            ToFile(this._strFileName, this, true);
        }

        public void SaveAs(string strFileName)
        {
            // Forces the .datajob extension, so jobs/report.json becomes jobs/report.datajob.
            strFileName = CheckFileName(strFileName);
            JobRules.ToFile(strFileName, this, true);

            // If the path is the same ignoring case, nothing that depends on the path needs
            // updating.
            if (string.Compare(this._strFileName, strFileName, StringComparison.OrdinalIgnoreCase) == 0)
                return;

            this._strFileName = strFileName;
            // These refreshes run only after the new file name has been stored.
            this._cleanerReferences.RefreshCleanerPaths();

            JobRuleHelper.UpdateJobPaths(this);
        }

        #endregion

        #region Static: File I/O

        /// <summary>
        /// Undo is off by default here, whereas FromFile and FromString switch it on.
        /// </summary>
        public static JobRules CreateNew(bool enableUndo = false)
        {
            JobRules jobRules =
                new JobRules
                {
                    _strFileName = string.Empty
                };

            jobRules.ResetChangeCount();
            jobRules.UndoEnabled = enableUndo;
            jobRules.Loading = false;

            return jobRules;
        }

        public static JobRules FromFile(string strFileName)
        {
            JobRules jobRules = null;

            // Reads as UTF-8 unless a byte-order mark selects another encoding.
            using (TextReader tr = new StreamReader(strFileName, Encoding.UTF8, true))
            {
                jobRules = JSON.DecodeFrom<JobRules>(tr);
                // A null decode result is returned as is; only a decoded rule set gets its file
                // name, refreshed cleaner paths and live tracking.
                if (jobRules != null)
                {
                    jobRules._strFileName = strFileName;
                    jobRules._cleanerReferences.RefreshCleanerPaths();
                    jobRules.ResetChangeCount();
                    jobRules.UndoEnabled = true;
                    jobRules.Loading = false;
                }
            }

            return jobRules;
        }

        public static void ToFile(string strFileName, JobRules rcSave, bool bResetChanges)
        {
            // Overwrites any existing file.
            using (TextWriter tw = new StreamWriter(strFileName, false, Encoding.UTF8))
                JSON.EncodeTo(rcSave, tw);

            // With bResetChanges false, the counts and the storage marker are left as they were,
            // so the rule set still reports unsaved changes.
            if (!bResetChanges)
                return;

            rcSave.ResetChangeCount();
            rcSave._actionUndoBroker.UndoStack.SetStorageMarker();
        }

        public static JobRules FromString(string strValue)
        {
            JobRules jobRules = null;

            if (string.IsNullOrEmpty(strValue) == false)
            {
                using(TextReader tr = new StringReader(strValue))
                    jobRules = JSON.DecodeFrom<JobRules>(tr);
            }
                
                
            // Empty input or a null decode result falls back to an empty rule set, so this never
            // returns null.
            if (jobRules == null)
                jobRules = new JobRules();

            // A rule set loaded from a string has no file name, so Name and FilePath treat it as
            // unsaved.
            jobRules._strFileName = string.Empty;
            jobRules.ResetChangeCount();
            jobRules.UndoEnabled = true;
            jobRules.Loading = false;

            return jobRules;
        }

        public static string ToString(JobRules rcSave, bool bResetChanges)
        {
            StringBuilder stringBuilder = new StringBuilder();

            using (TextWriter tw = new StringWriter(stringBuilder))
                JSON.EncodeTo(rcSave, tw);

            if(bResetChanges)
            {
                rcSave.ResetChangeCount();
                rcSave._actionUndoBroker.UndoStack.SetStorageMarker();
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Keeps the directory and base name and replaces any extension with .datajob.
        /// </summary>
        public static string CheckFileName(string strFileName)
        {
            return Path.Combine(Path.GetDirectoryName(strFileName),
                Path.GetFileNameWithoutExtension(strFileName) + ".datajob");
        }

        #endregion

        #region Implementation

        #region Method: NotifyChange

        /// <summary>
        /// Sends the rule set's own property changes through the same counting, undo and event path
        /// as element changes, with this as the sender.
        /// </summary>
        protected void NotifyChange(string propertyName, object oldValue)
        {
            ((IJobRuleRoot)this).OnValueChanging(this, propertyName, oldValue);
        }

        #endregion

        #region Method: ResetChangeCount       
     
        /// <summary>
        /// Returns the total cleared across the root and all six collections; each collection
        /// resets itself inside the sum, then the root's own count is zeroed.
        /// </summary>
        private int ResetChangeCount()
        {
            int changeCount =
                this._intChangeCount +
                this._sourceContainerCollection.ResetChanges() +
                this._sourceProfileCollection.ResetChanges() +
                this._outputContainerCollection.ResetChanges() +
                this._outputShaperCollection.ResetChanges() +
                this._outputFormatCollection.ResetChanges() +
                this._outputLoggerCollection.ResetChanges();

            this._intChangeCount = 0;

            return changeCount;
        }


        #endregion

        private event JobChangeEventDelegate _evntJobChanged;

        #endregion

    }
}
