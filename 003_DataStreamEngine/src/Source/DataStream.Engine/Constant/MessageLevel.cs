using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Constant
{
	[ExcludeFromCodeCoverage]
	public enum MessageLevel
	{
		None,
		Information,
		Success,
		Warning,
		Error
	}
}
