using System;






using WelmeLio.Core.Collections;

using WelmeLio.Core.Collections.Events;



using DataStream.Engine.Job.Rules.OutputShaper.Shapers;

using DataStream.Engine.Job.Interface;

using DataStream.Engine.Job.Helper;



namespace DataStream.Engine.Job.Rules.OutputShaper.Shared
{
    /// <summary>
    /// A collection of <see cref="RatioBucket"/> objects
    /// Implements <see cref="SyncableIndexedNotify{RatioBucket}" />
    /// </summary>
    public class RatioBucketCollection :
        SyncableIndexedNotify<RatioBucket>,

        IJobRuleContainer
    {
        #region Class Level Declarations . . .



        /// <summary>
        /// Rule ColumnDescriptor Element
        /// </summary>
        private readonly IJobRuleElement _ruleElement;
        #endregion


        #region Instance . . .
        /// <summary>
        /// Initializes a new instance of the <see cref="RatioBucketCollection"/> class.
        /// </summary>
        /// <param name="ruleElement">The rule element.</param>
        internal RatioBucketCollection(IJobRuleElement ruleElement)
        {
            // Owning rule element. It receives executable refreshes and, when it is a
            // RuleShaper_RowRatio, spread recalculations.
            _ruleElement = ruleElement;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RatioBucketCollection"/> class.
        /// </summary>
        /// <param name="ruleElement">The rule element.</param>
        /// <param name="bucketsCopy">The buckets copy.</param>
        internal RatioBucketCollection(IJobRuleElement ruleElement, RatioBucketCollection bucketsCopy)
        {
            _ruleElement = ruleElement;

            // DEEP CLONE
            foreach (RatioBucket bucketCopy in bucketsCopy)
            {
                // Each bucket is rebuilt with this collection as owner, so the copy shares no
                // bucket objects with the source. The reset below makes the copy start unmodified.
                Add(new RatioBucket(this, bucketCopy));
            }

            // RESET THE STATE COUNTERS
            ChangeCountReset();
        }
        #endregion

        #region Internal Support Functions . . .
        /// <summary>
        /// Totals the size.
        /// </summary>
        /// <returns>The total size of the columns.</returns>
        internal int TotalSize()
        {
            // INITIALIZE RESPONSE
            int intResponse = 0;

            // Sum of BucketSize over all buckets, and 0 for an empty collection. Example: sizes
            // 30, 50 and 20 give 100.
            for (int intIndex = 0; intIndex < Count; intIndex++)
            {
                intResponse += this[intIndex].BucketSize;
            }

            // RETURN THE TOTAL SIZE
            return intResponse;
        }
        #endregion


        #region IJobRuleContainer Properties/Methods . . .
        /// <summary>
        /// Gets the rule element.
        /// </summary>
        /// <value>The rule element.</value>
        IJobRuleElement IJobRuleElement.Parent { get { return _ruleElement; } }


        /// <summary>
        /// Refreshes the executable.
        /// </summary>
        void IJobRuleElement.RefreshExecutable()
        {
            // UPDATE THE RULE EXECUTABLE FLAG
            _ruleElement?.RefreshExecutable();
        }



        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>The count.</value>
        int IJobRuleContainer.Count
        {
            // The explicit interface members let generic rule tooling walk and edit buckets
            // without widening the public surface.
            get { return Count; }
        }



        /// <summary>
        /// Gets the <see cref="IJobRuleElement"/> with the specified index.
        /// </summary>
        /// <value>The <see cref="IJobRuleElement"/>.</value>
        IJobRuleElement IJobRuleContainer.this[int index]
        {
            get { return this[index]; }
        }



        /// <summary>
        /// Indexes the of.
        /// </summary>
        /// <param name="ruleBase">The rule base.</param>
        /// <returns>The index.</returns>
        int IJobRuleContainer.IndexOf(IJobRuleElement ruleBase)
        {
            // Only RatioBucket instances can be members, so any other element type reports -1.
            if (ruleBase is RatioBucket element)
            {
                return IndexOf(element);
            }

            return -1;
        }



        /// <summary>
        /// Inserts the specified rule base.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="ruleBase">The rule base.</param>
        void IJobRuleContainer.Insert(int index, IJobRuleElement ruleBase)
        {
            // Elements that are not a RatioBucket are ignored rather than inserted.
            if (ruleBase is RatioBucket element)
            {
                Insert(index, element);
            }
        }



        /// <summary>
        /// Removes at.
        /// </summary>
        /// <param name="index">The index.</param>
        void IJobRuleContainer.RemoveAt(int index)
        {
            RemoveAt(index);
        }



        /// <summary>
        /// Moves the item.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="offset">The offset.</param>
        void IJobRuleContainer.MoveItem(int index, int offset)
        {
            MoveItem(index, offset);
        }
        #endregion


        #region Overrides . . .
        /// <summary>
        /// Occurs after collection is updated.
        /// </summary>
        /// <param name="changeAction">The change action.</param>
        /// <param name="intIndex">The int index.</param>
        protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex)
        {
            // Ownership mirrors membership: added buckets point at this collection, and removed or
            // cleared buckets point at null. Unlike the explicit RefreshExecutable, the calls
            // after the switch assume _ruleElement is not null.
            switch (changeAction)
            {
                // Only Add and Edit recalculate the spread. Remove, Clear and AddRange leave the
                // spread as it was.
                case CollectionChangeAction.Add :
                    // SET THE COLLECTION OWNER
                    this[intIndex].SetOwner(this);

                    // RECALCULATE SPREAD 
                    RecalculateSpread();
                    break;

                case CollectionChangeAction.Remove :
                    // CLEAR THE COLLECTION OWNER
                    this[intIndex].SetOwner(null);
                    break;

                case CollectionChangeAction.Clear :
                    // Owners are cleared by walking Count, so this has an effect only while the
                    // items are still in the list.
                    for (int intPos = 0; intPos < Count; intPos++)
                    {
                        // CLEAR THE COLLECTION OWNER
                        this[intPos].SetOwner(null);
                    }
                    break;

                case CollectionChangeAction.AddRange :
                    // AddRange reports a single index, so every item is reattached, not only the
                    // new ones.
                    for (int intPos = 0; intPos < Count; intPos++)
                    {
                        // SET THE COLLECTION OWNER
                        this[intPos].SetOwner(this);
                    }
                    break;

                // A changed bucket triggers the same spread recalculation as an added one.
                case CollectionChangeAction.Edit :
                    // RECALCULATE SPREAD 
                    RecalculateSpread();
                    break;
            }

            // GET THE OWNING ROOT ELEMENT
            _ruleElement.GetRootElement()?.OnContainerChange(this, changeAction, intIndex);
            
            // UPDATE THE RULE EXECUTABLE FLAG
            _ruleElement.RefreshExecutable();

            // CALL THE BASE MEMBER
            base.OnCollectionChanged(changeAction, intIndex);
        }



        /// <summary>
        /// Occurs after collection is updated.
        /// </summary>
        /// <param name="changeAction">The change action.</param>
        /// <param name="intIndex">The int index.</param>
        /// <param name="intOtherIndex">The int other index.</param>
        protected override void OnCollectionChanged(CollectionChangeAction changeAction, int intIndex, int intOtherIndex)
        {
            // GET THE OWNING ROOT ELEMENT
            _ruleElement.GetRootElement()?.OnContainerChange(this, changeAction, intIndex, intOtherIndex);

            // UPDATE THE RULE EXECUTABLE FLAG
            _ruleElement.RefreshExecutable();

            // CALL THE BASE MEMBER
            base.OnCollectionChanged(changeAction, intIndex, intOtherIndex);
        }
        #endregion

        #region Support Functions . . .
        /// <summary>
        /// Recalculates the spread.
        /// </summary>
        private void RecalculateSpread()
        {
            // EXECUTE THE ROW RATIO RULE
            (_ruleElement as RuleShaper_RowRatio)?.RecalculateSpread(this);
        }
        #endregion
    }
}
