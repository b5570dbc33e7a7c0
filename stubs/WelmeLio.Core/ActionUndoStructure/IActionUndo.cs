// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
namespace WelmeLio.Core.ActionUndoStructure.Interfaces
{
    public interface IActionUndo
    {
        void Undo();
        void Redo();
    }

    public interface IActionContainer
    {
        void Push(IActionUndo actionUndo);
    }
}
