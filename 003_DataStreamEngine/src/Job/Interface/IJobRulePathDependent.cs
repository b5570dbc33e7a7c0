/*
 * Implemented by rule elements that expose a RefreshPath call.
 */
using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Job.Interface
{
	public interface IJobRulePathDependent
	{
		void RefreshPath();
	}
}
