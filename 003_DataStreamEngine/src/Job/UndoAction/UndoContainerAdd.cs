/*
 * Undo entry for an element added to a rule container at a given index. It starts with no element
 * held, which matches the state right after the add. Undo takes the element at the index out of
 * the container and keeps it; Redo puts it back at that index and lets go of it. The null checks
 * make each call do nothing unless it follows the opposite one.
 */
#region Using Directives

using System;
using DataStream.Engine.Job.Interface;
using WelmeLio.Core.ActionUndoStructure.Interfaces;
using WelmeLio.Core.Collections.Events;


#endregion

namespace DataStream.Engine.Job.UndoAction
{
    public class UndoContainerAdd : IActionUndo
    {
        #region Fields

        private readonly IJobRuleContainer _ruleContainer;
        private readonly int _intIndex;
        /// <summary>
        /// Null while the element is in the container; holds the element while the add is undone.
        /// </summary>
        private IJobRuleElement _ruleElement;

        #endregion

        #region Constructors

        public UndoContainerAdd(IJobRuleContainer ruleContainer, int intIndex)
        {
            this._ruleContainer = ruleContainer;
            this._intIndex = intIndex;
            this._ruleElement = null;
        }

        #endregion

        #region Properties

        public IJobRuleContainer Container
        {
            get
            {
                return this._ruleContainer;
            }
        }

        public int Index
        {
            get
            {
                return this._intIndex;
            }
        }

        public IJobRuleElement Element
        {
            get
            {
                return this._ruleElement;
            }
            set
            {
                this._ruleElement = value;
            }
        }     

        #endregion

        #region Public Methods

        public void Undo()
        {
            // The element is read before RemoveAt, because after the removal the index points at a
            // different element or past the end.
            if (this._ruleElement == null)
            {
                this._ruleElement = this._ruleContainer[this._intIndex];
                this._ruleContainer.RemoveAt(this._intIndex);
            }
        }

        public void Redo()
        {
            // Reinserts at the original index, so the container must be back in the state it had
            // right after the Undo.
            if (this._ruleElement != null)
            {
                this._ruleContainer.Insert(this._intIndex, this._ruleElement);
                this._ruleElement = null;
            }
        }

        #endregion
    }
}
