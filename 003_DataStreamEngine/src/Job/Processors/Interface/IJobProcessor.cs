/*
 * Common identity of job processors: a Guid and an external ID.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Job.Processors.Interface
{
	public interface IJobProcessor
	{
		Guid ID { get; }
		string ExternalID { get; }
	}
}
