using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Job.Events
{
	[ExcludeFromCodeCoverage]
	public delegate void JobChangeEventDelegate(JobRules sender, JobChangeEventArgs args);
}
