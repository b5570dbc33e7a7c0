// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System.Collections.Generic;
using WelmeLio.Core.ActionUndoStructure.Interfaces;

namespace WelmeLio.Core.ActionUndoStructure
{
    /// <summary>
    /// Replays undo and redo steps; UndoRedo is true while a step replays, so the replay is not recorded again.
    /// </summary>
    public class ActionUndoBroker
    {
        private readonly UndoStack _undoStack = new UndoStack();

        public UndoStack UndoStack => _undoStack;

        public bool UndoRedo { get; private set; }

        public bool Undo()
        {
            return Replay(_undoStack.PopUndo, action => action.Undo());
        }

        public bool Redo()
        {
            return Replay(_undoStack.PopRedo, action => action.Redo());
        }

        private bool Replay(System.Func<IActionUndo> pop, System.Action<IActionUndo> replay)
        {
            IActionUndo action = pop();
            if (action == null)
                return false;

            UndoRedo = true;
            try
            {
                replay(action);
            }
            finally
            {
                UndoRedo = false;
            }
            return true;
        }
    }

    /// <summary>
    /// Undo and redo sides; the storage marker is the step on top when the document was last saved.
    /// </summary>
    public class UndoStack : IActionContainer
    {
        private readonly List<IActionUndo> _undo = new List<IActionUndo>();
        private readonly List<IActionUndo> _redo = new List<IActionUndo>();
        private IActionUndo _storageMarker;

        public void Push(IActionUndo actionUndo)
        {
            _undo.Add(actionUndo);
            _redo.Clear();
        }

        public bool AtStorageMarker()
        {
            return ReferenceEquals(Top(), _storageMarker);
        }

        public void SetStorageMarker()
        {
            _storageMarker = Top();
        }

        internal IActionUndo PopUndo()
        {
            return Move(_undo, _redo);
        }

        internal IActionUndo PopRedo()
        {
            return Move(_redo, _undo);
        }

        private IActionUndo Top()
        {
            return _undo.Count == 0 ? null : _undo[_undo.Count - 1];
        }

        private static IActionUndo Move(List<IActionUndo> from, List<IActionUndo> to)
        {
            if (from.Count == 0)
                return null;

            IActionUndo action = from[from.Count - 1];
            from.RemoveAt(from.Count - 1);
            to.Add(action);
            return action;
        }
    }

    /// <summary>
    /// Several steps undone and redone as one: undone in reverse order.
    /// </summary>
    public class UndoBatch : IActionContainer, IActionUndo
    {
        private readonly List<IActionUndo> _actions = new List<IActionUndo>();

        public int Count => _actions.Count;

        public void Push(IActionUndo actionUndo)
        {
            _actions.Add(actionUndo);
        }

        public void Undo()
        {
            for (int index = _actions.Count - 1; index >= 0; index--)
                _actions[index].Undo();
        }

        public void Redo()
        {
            foreach (IActionUndo action in _actions)
                action.Redo();
        }
    }
}
