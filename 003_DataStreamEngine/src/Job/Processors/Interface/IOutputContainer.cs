/*
 * Job processor that yields target descriptors for a source descriptor in a given output format,
 * using a ProcessorContext. The format comes before the source descriptor, unlike
 * JobExecutor.ResolveTargets.
 */
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Job.Processors.Interface
{
	public interface IOutputContainer : IJobProcessor
	{
		IEnumerable<ITargetDescriptor> ResolveTargets(ProcessorContext processorContext, IOutputFormat processorFormat, ISourceDescriptor sourceDescriptor);
	}
}
