using DataApp.Shared.Engine.FormatList;
using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Job.Interface
{
	[ExcludeFromCodeCoverage]
	public interface IJobEnvironment
	{
		System.Func<string, DataProfile> ResolveProfile { get; }
	}
}
