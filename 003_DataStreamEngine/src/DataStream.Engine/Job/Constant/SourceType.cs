using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Job.Constant
{
	[ExcludeFromCodeCoverage]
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
