/*
 * Output container that also exposes a directory path.
 */
using System.Diagnostics.CodeAnalysis;

namespace DataStream.Engine.Job.Processors.Interface
{
	public interface IOutputContainerFile : IOutputContainer
	{
		string DirectoryPath { get;  }
	}
}
