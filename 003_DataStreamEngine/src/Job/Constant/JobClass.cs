/*
 * Kinds of job rule, as reported by IJobRule.JobClass, with None first.
 */
using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Job.Constant
{
	public enum JobClass
	{
		None,
		SourceContainer,
		SourceProfile,
		CleanerReference,
		OutputContainer,
		OutputShaper,
		OutputFormat,
		OutputLogger
	}
}
