/*
 * Output format processor linked to a container by ContainerID. It builds one target descriptor
 * from a target container descriptor and a source descriptor.
 */
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using System;
using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Job.Processors.Interface
{
	public interface IOutputFormat : IJobProcessor
	{
		Guid ContainerID { get; }

		ITargetDescriptor ResolveTarget(ProcessorContext processorContext, ITargetContainerDescriptor containerDescriptor, ISourceDescriptor sourceDescriptor);
	}
}
