/*
 * Severity levels for messages, from None up to Error.
 */
using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Constant
{
	public enum MessageLevel
	{
		None,
		Information,
		Success,
		Warning,
		Error
	}
}
