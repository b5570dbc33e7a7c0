/*
 * Source container processor that yields the source descriptors for a profile and creates its own
 * container descriptor, both from a ProcessorContext.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using DataApp.Shared.Engine.Exchange.Source.Interface;

namespace DataStream.Engine.Job.Processors.Interface
{
	public interface ISourceContainer : IJobProcessor
	{

		IEnumerable<ISourceDescriptor> ResolveSources(ProcessorContext processorContext, ISourceProfile processorProfile);
		ISourceContainerDescriptor CreateDescriptor(ProcessorContext processorContext);
	}
}
