/*
 * Builds a group name for a row within an operation context.
 */
namespace DataPlus.Engine.Operation.Executor.Interface
{
    using DataPlus.Engine.Operation.Executor.Shared;
    using WelmeLio.Core.TextTable.Storage.Shared.Interface;

    public interface ITargetNamer
    {
        string MakeGroupName(OperationContext operationContext, ITextRow row);
    }
}
