/*
 * Abstract base for output container processors. Each container describes itself through
 * CreateDescriptor, and ResolveTargets combines that with an output format and a source into
 * targets.
 */
using System.Collections.Generic;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job.Rules.OutputContainer.Shared;

namespace DataStream.Engine.Job.Processors.OutputContainer.Shared
{
    public abstract class ProcessorOutput_Base : JobProcessor_Base, IOutputContainer
    {
        /// <summary>
        /// It returns a sequence, so a container may yield no target, or several, for one source.
        /// </summary>
        public abstract IEnumerable<ITargetDescriptor> ResolveTargets(ProcessorContext processorContext, IOutputFormat processorFormat, ISourceDescriptor sourceDescriptor);
        public abstract ITargetContainerDescriptor CreateDescriptor(ProcessorContext processorContext);

        protected ProcessorOutput_Base(RuleOutput_Base ruleCopy) : base(ruleCopy)
        {
        }
    }
}
