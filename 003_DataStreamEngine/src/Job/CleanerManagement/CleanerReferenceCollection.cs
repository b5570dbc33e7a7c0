using DataStream.Engine.Job.Interface;
using WelmeLio.Core.Collections.Events;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Common;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

namespace DataStream.Engine.Job.CleanerManagement
{
    /// <summary>
    /// The collection of cleaner references
    /// </summary>
    public class CleanerReferenceCollection : SyncableIndexedNotify<CleanerReference>, IJobRuleContainer
    {
        #region Construction -----------------------------------------------

        // root
        private readonly IJobRuleRoot _ruleRoot;

        /// <summary>
        /// initialise new instance
        /// </summary>
        internal CleanerReferenceCollection(IJobRuleRoot ruleRoot)
        {
            _ruleRoot = ruleRoot;
        }

        /// <summary>
        /// create from deep copy of supplied
        /// </summary>
        /// <param name="rsOwner"></param>
        /// <param name="rulesCopy"></param>
        internal CleanerReferenceCollection(JobRules rsOwner, CleanerReferenceCollection rulesCopy )
        {
            _ruleRoot = rsOwner;

            // clone the structure
            foreach (CleanerReference item in rulesCopy)
            {
                this.Add((CleanerReference)item.Clone());
            }

            // reset the version counter
            this.ChangeCountReset();
        }
        #endregion -------------------------------------------------

        #region Reference Operations -----------------------------------------------
        /// <summary>
        /// reset the dirty flags in references
        /// </summary>
        /// <returns></returns>
        public bool ResetReferenceDirty()
        {
            for (int iIndex = 0; iIndex < Count; iIndex++)
            {
                this[iIndex].IsDirty = null;
            }
            return false;
        }

        /// <summary>
        /// determine if any references are dirty
        /// </summary>
        /// <returns></returns>
        public bool IsReferenceDirty()
        {
            for (int iIndex = 0; iIndex < Count; iIndex++)
            {
                // A null dirty flag counts as clean.
                if (this[iIndex].IsDirty ?? false)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion -------------------------------------------------

        #region IJobRuleElement Implementation -----------------------------------------------
        /// <summary>
        /// The immediate parent, note this would be header if we implemented Parent
        /// </summary>
        IJobRuleElement IJobRuleElement.Parent
        {
            get { return _ruleRoot; }
        }

        /// <summary>
        /// notify the rules have changed execution...
        /// </summary>
        void IJobRuleElement.RefreshExecutable()
        {
            _ruleRoot.RefreshExecutable(); 
        }
        #endregion------------------------------------------------- 

        #region IJobRuleContainer Implementation -----------------------------------------------

        // Count
        int IJobRuleContainer.Count
        {
            get
            {
                return Count;
            }
        }

        // typed collection
        IJobRuleElement IJobRuleContainer.this[int index]
        {
            get
            {
                return this[index];
            }
        }

        // index of item
        int IJobRuleContainer.IndexOf(IJobRuleElement ruleElement)
        {
            // Elements of other types are never in this collection, so they report -1.
            CleanerReference item = ruleElement as CleanerReference;
            if (item!=null)
            {
                return this.IndexOf(item);
            }
            return -1;
        }

        // add the item
        void IJobRuleContainer.Insert(int index, IJobRuleElement ruleElement)
        {
            CleanerReference item = ruleElement as CleanerReference;
            if (item != null)
            {
                // Elements that are not cleaner references are ignored without error.
                this.Insert(index, item);
            }
        }

        // remove the item
        void IJobRuleContainer.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        // move the item
        void IJobRuleContainer.MoveItem(int index, int offset)
        {
            MoveItem(index, offset);
        }
        #endregion -------------------------------------------------

        #region Collection Event Handlers -----------------------------------------------
        /// <summary>
        /// notify collection changed
        /// </summary>
        /// <param name="changeAction"></param>
        /// <param name="intIndex"></param>
        protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
        {
            switch(changeAction)
            {
                // The owner is set before the root and the listeners are told, so handlers see an
                // attached item with correct indexes.
                case CollectionChangeAction.Add:
                    // set parent so change of object is propergated
                    this[intIndex].SetOwner(this);
                    // update indexes
                    ResetIndexes(intIndex);
                    break;
                case CollectionChangeAction.Remove:
                    // remove parent on removed object
                    this[intIndex].SetOwner(null);
                    break;
                case CollectionChangeAction.Clear:
                    // remove parent on all objects
                    for (int intCleaner = 0; intCleaner < Count; intCleaner++)
                    {
                        this[intCleaner].SetOwner(null);
                    }
                    break;
                case CollectionChangeAction.Copy:
                    // set parent on all objects
                    for (int intCleaner = 0; intCleaner < Count; intCleaner++)
                    {
                        this[intCleaner].SetOwner(this);
                    }
                    break;
                case CollectionChangeAction.Update:
                    // update indexes
                    ResetIndexes(intIndex);
                    break;
            }

            // let owner know
            _ruleRoot.OnContainerChange(this, changeAction, intIndex);

            // raise event
            base.OnCollectionChanged(changeAction, intIndex);
        }

        /// <summary>
        /// notify collection changed
        /// </summary>
        /// <param name="changeAction"></param>
        /// <param name="intIndex"></param>
        /// <param name="intOtherIndex"></param>
        protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex, int intOtherIndex)
        {
            switch (changeAction)
            {
                case CollectionChangeAction.Swap:
                    // update indexes
                    ResetIndexes(Math.Min(intIndex, intOtherIndex));
                    break;
            }
            // let owner know
            _ruleRoot.OnContainerChange(this, changeAction, intIndex, intOtherIndex);

            // raise event
            base.OnCollectionChanged(changeAction, intIndex, intOtherIndex);
        }

        /// <summary>
        /// refresh path in the references
        /// </summary>
        internal void RefreshCleanerPaths()
        {
            for (int iIndex = 0; iIndex < Count; iIndex++)
            {
                (this[iIndex] as CleanerReferenceExternal)?.RefreshCleanerPath();
            }
        }

        /// <summary>
        /// Reset the change control
        /// </summary>
        /// <returns></returns>
        internal int ResetChanges()
        {
            return this.ChangeCountReset();
        }

        // update the indexes in the collection
        private void ResetIndexes(int intIndex)
        {
            for (; intIndex < Count; intIndex++)
            {
                this[intIndex].ResetIndex();
            }
        }
        #endregion
    }
}
