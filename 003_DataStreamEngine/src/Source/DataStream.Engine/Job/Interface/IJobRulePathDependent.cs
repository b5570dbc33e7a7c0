using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Job.Interface
{
	[ExcludeFromCodeCoverage]
	public interface IJobRulePathDependent
	{
		void RefreshPath();
	}
}
