/*
 * Base for logger processors. It keeps the output container's Guid taken from the rule, which
 * subclasses use in ResolveTarget to find where log output goes, and it declares ResolveTarget as
 * each logger's way to build a logger descriptor.
 */
using DataApp.Shared.Engine.Exchange.LoggerDescriptor.Interface;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataStream.Engine.Job.Processors.OutputContainer.Containers;
using DataStream.Engine.Job.Processors.OutputLogger.Shared;
using DataStream.Engine.Job.Rules.OutputLogger.Shared;
using System;

namespace DataStream.Engine.Job.Processors.OutputLogger.Shared
{
    public abstract class ProcessorLogger_Base : JobProcessor_Base
    {
        private readonly Guid _containerID;

        public abstract ILoggerDescriptor ResolveTarget(
            ProcessorContext processorContext, ITargetContainerDescriptor containerDescriptor, ISourceDescriptor sourceDescriptor);

        protected ProcessorLogger_Base(RuleLogger_Base ruleCopy) : base(ruleCopy)
        {
            _containerID = ruleCopy.ContainerID;
        }

        public Guid ContainerID => _containerID;
    }
}
