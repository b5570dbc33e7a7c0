/*
 * Kinds of source content passed to ISourceProfile.IsMatch.
 */
using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Job.Constant
{
	public enum SourceType
	{
		Text,
		HTML,
		XML,
		JSON,
		Table,
		View
	}
}
