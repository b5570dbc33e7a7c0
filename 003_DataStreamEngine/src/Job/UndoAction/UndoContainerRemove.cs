/*
 * Undo entry for an element removed from a rule container, the mirror of UndoContainerAdd with the
 * opposite starting state. The constructor captures the element at the index, so it must be
 * created while that element is still in the container. Undo reinserts the element and clears the
 * held reference; Redo removes it again and holds it.
 */
#region Using Directives

using DataStream.Engine.Job.Interface;
using WelmeLio.Core.ActionUndoStructure.Interfaces;
using WelmeLio.Core.Collections.Events;

#endregion

namespace DataStream.Engine.Job.UndoAction
{
    public class UndoContainerRemove : IActionUndo
    {
        #region Fields

        private readonly IJobRuleContainer _ruleContainer;
        private readonly int _intIndex;
        private IJobRuleElement _ruleElement;

        #endregion

        #region Constructors

        public UndoContainerRemove(IJobRuleContainer ruleContainer, int intIndex)
        {
            this._ruleContainer = ruleContainer;
            this._intIndex = intIndex;
            // Captured up front, because after the removal the element can no longer be read from
            // the container.
            this._ruleElement = this._ruleContainer[this._intIndex];
        }

        #endregion
        #region Public Methods

        public void Undo()
        {
            // The null check lets Undo take effect only once until Redo runs.
            if (this._ruleElement != null)
            {
                this._ruleContainer.Insert(this._intIndex, this._ruleElement);
                this._ruleElement = null;
            }
        }

        public void Redo()
        {
            if (this._ruleElement == null)
            {
                this._ruleElement = this._ruleContainer[this._intIndex];
                this._ruleContainer.RemoveAt(this._intIndex);
            }
        }

        #endregion        
    }

}
