/*
 * Abstract base that each command action derives from, leaving Execute to the subclass.
 */
namespace DataPlus.Engine.Actions.Shared
{
    using DataPlus.Engine.Actions.Interface;
    using Model;

    public abstract class CmdActionBase : ICommandAction
    {
        public abstract bool Execute(ActionContext context, object objParams);
    }
}
