using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Job.Constant
{
	[ExcludeFromCodeCoverage]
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
