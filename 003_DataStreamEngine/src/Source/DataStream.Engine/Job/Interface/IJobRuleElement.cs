using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Job.Interface
{
	[ExcludeFromCodeCoverage]
	public interface IJobRuleElement
	{
		IJobRuleElement Parent { get; }
		void RefreshExecutable();
	}
}
