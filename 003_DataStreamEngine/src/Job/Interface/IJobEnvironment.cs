/*
 * Supplies a function that maps a string key to a DataProfile.
 */
using DataApp.Shared.Engine.FormatList;
using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Job.Interface
{
	public interface IJobEnvironment
	{
		System.Func<string, DataProfile> ResolveProfile { get; }
	}
}
