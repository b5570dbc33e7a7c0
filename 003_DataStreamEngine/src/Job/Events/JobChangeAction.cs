/*
 * Kinds of change reported for job rules, including a batch-complete marker.
 */
using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Job.Events
{
	public enum JobChangeAction
	{
		Added,
		Changed,
		Removing,
		Removed,
		Moved,
		BatchComplete
	}
}
