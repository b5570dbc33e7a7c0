/*
 * Contract for a command that runs against an action context and reports whether it ran.
 */
namespace DataPlus.Engine.Actions.Interface
{
    using Shared.Model;

    public interface ICommandAction
    {
        bool Execute(ActionContext context, object objParams);
    }
}
