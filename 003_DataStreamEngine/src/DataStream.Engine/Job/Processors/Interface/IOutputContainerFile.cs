using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Job.Processors.Interface
{
	[ExcludeFromCodeCoverage]
	public interface IOutputContainerFile : IOutputContainer
	{
		string DirectoryPath { get;  }
	}
}
