namespace DataPlus.Engine.DataEnhancement.Contract
{
    using WelmeLio.Core.Architecture.Threading;

    /// <summary>
    /// A task of the orchestrator: fetches and fills rows until none is left.
    /// </summary>
    public interface IPlayerTask : ITask
    {
    }
}
