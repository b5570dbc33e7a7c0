/*
 * Source profile linked to a container by ContainerID. IsMatch tests a full path and SourceType,
 * and CreateDescriptor builds a source descriptor from a container descriptor, a location and a
 * name.
 */
using DataStream.Engine.Job.Constant;
using System;
using System.Diagnostics.CodeAnalysis;
using DataApp.Shared.Engine.Exchange.Source.Interface;

namespace DataStream.Engine.Job.Processors.Interface
{
	public interface ISourceProfile : IJobProcessor
	{
		Guid ContainerID { get;  }

		bool IsMatch(string fullPath, SourceType fileType);
		
		ISourceDescriptor CreateDescriptor(ProcessorContext processorContext, ISourceContainerDescriptor containerDescriptor, string strLocation, string strName);
	}
}
