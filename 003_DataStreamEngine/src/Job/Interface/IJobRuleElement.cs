/*
 * Base element of the job rule tree: a parent link and an executable refresh.
 */
using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Job.Interface
{
	public interface IJobRuleElement
	{
		IJobRuleElement Parent { get; }
		void RefreshExecutable();
	}
}
