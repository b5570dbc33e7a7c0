/*
 * Base for all output formats: stores the container, shaper and logger IDs read from the rule and
 * leaves target resolution to subclasses. Shaper and logger IDs are nullable and feed the
 * context's shaper and logger lookups in each ResolveTarget.
 */
namespace DataStream.Engine.Job.Processors.OutputFormat.Shared
{
    using DataApp.Shared.Engine.Exchange.Source.Interface;
    using DataApp.Shared.Engine.Exchange.Target.Interface;
    using DataStream.Engine.Job.Processors.Interface;
    using DataStream.Engine.Job.Rules.OutputFormat.Shared;
    using System;

    public abstract class ProcessorFormat_Base : JobProcessor_Base, IOutputFormat
    {
        private readonly Guid _containerID;
        private readonly Guid? _shaperID;
        private readonly Guid? _loggerID;

        protected ProcessorFormat_Base(RuleFormat_Base ruleCopy) : base(ruleCopy)
        {
            _containerID = ruleCopy.ContainerID;
            _shaperID = ruleCopy.ShaperID;
            _loggerID = ruleCopy.LoggerID;
        }

        public Guid ContainerID => _containerID;
        public Guid? ShaperID => _shaperID;
        public Guid? LoggerID => _loggerID;

        /// <summary>
        /// Each subclass returns null when the container is of the wrong kind for its format.
        /// </summary>
        public abstract ITargetDescriptor ResolveTarget(ProcessorContext processorContext, ITargetContainerDescriptor containerDescriptor, ISourceDescriptor sourceDescriptor);
    }
}
