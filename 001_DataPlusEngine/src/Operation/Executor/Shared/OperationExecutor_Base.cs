/*
 * Serves as the base for operation executors. The constructor builds an ExecutorExchange from the
 * definition's exchange settings and keeps the OperationContext. Each subclass supplies a display
 * name and an Execute body that uses them. The source location, target name and target location
 * properties return null unless a subclass overrides them.
 */
using DataPlus.Engine.AsyncOperations.OperationExecution;
using DataPlus.Engine.AsyncOperations.OperationExecution.Interface;
using DataPlus.Engine.AsyncOperations.OperationExecution.LogManagment.Interface;
using DataPlus.Engine.Operation.Definition.Shared;
using DataPlus.Engine.Operation.Executor.Exchange;
using WelmeLio.Core.Architecture.Logging.Interface;

namespace DataPlus.Engine.Operation.Executor.Shared
{
    public abstract class OperationExecutor_Base
    {
        private readonly ExecutorExchange _exchange;
        private readonly OperationContext _operationContext;
        
        protected OperationExecutor_Base(OperationContext operationContext, OperationDefinition_Base ruleCopy)
        {
            // Built once per executor instance, so each executor has its own source and target
            // descriptors.
            _exchange = new ExecutorExchange(operationContext, ruleCopy.Exchange);
            _operationContext = operationContext;
        }

        public abstract string Name { get; }

        public virtual string SourceLocation => null;
        public virtual string TargetName => null;
        public virtual string TargetLocation => null;
        public ExecutorExchange Exchange => _exchange;

        protected OperationContext Context => _operationContext;

        public abstract void Execute(IOperationMonitor monitor, ILogHandle logHandle);
    }
}
