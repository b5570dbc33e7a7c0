/*
 * Undo entry for an element moved within a rule container, stored as a start index and a signed
 * offset. Redo repeats the move from the start index, and Undo moves the element from the
 * destination by the negated offset. For example, a move from 2 to 5 gives an offset of 3, and
 * Undo moves the item at 5 by -3.
 */
#region Using Directives

using DataStream.Engine.Job.Interface;
using WelmeLio.Core.ActionUndoStructure.Interfaces;
using WelmeLio.Core.Collections.Events;

#endregion

namespace DataStream.Engine.Job.UndoAction
{
    public class UndoContainerMove : IActionUndo
    {
        #region Fields

        private readonly IJobRuleContainer _ruleContainer;
        private int _intIndexFrom;
        private int _intOffset;

        #endregion

        #region Constructors

        public UndoContainerMove(IJobRuleContainer ruleContainer, int intIndexFrom, int intIndexTo)
        {
            this._ruleContainer = ruleContainer;
            this._intIndexFrom = intIndexFrom;
            // The offset is negative for moves toward the start, for example from 4 to 1 gives -3.
            this._intOffset = intIndexTo - intIndexFrom;
        }
        #endregion

        #region Public Methods

        public void Undo()
        {
            this._ruleContainer.MoveItem(this._intIndexFrom + this._intOffset, -this._intOffset);
        }

        public void Redo()
        {
            this._ruleContainer.MoveItem(this._intIndexFrom, this._intOffset);
        }

        #endregion
    }
}
