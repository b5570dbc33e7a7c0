/*
 * Declares a definition node with a parent link and an executable refresh.
 */
namespace DataPlus.Engine.Operation.Interface
{
    public interface IOperationDefinitionElement
    {
        IOperationDefinitionElement Parent { get; }

        void RefreshExecutable();
    }
}
