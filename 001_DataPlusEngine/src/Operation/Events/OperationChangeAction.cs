/*
 * Kinds of change to an operation definition, plus the delegate signature for handlers notified of
 * them.
 */
namespace DataPlus.Engine.Operation.Events
{
    using DataPlus.Engine.Operation.Definition.Shared;

    public enum OperationChangeAction
    {
        Added,
        Changing,
        Changed,
        Removed,
        Moved
    }

    public delegate void OperationChangeEventDelegate(OperationDefinition_Base sender, OperationChangeEventArgs args);
}
