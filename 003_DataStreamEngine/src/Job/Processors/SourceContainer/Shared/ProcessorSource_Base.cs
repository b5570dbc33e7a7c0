/*
 * Defines the contract for every source container processor: ResolveSources enumerates matching
 * sources through a profile, and CreateDescriptor describes the container itself. WebResourceProc
 * is the read-only copy of one configured web resource used by the HTTP request source.
 */
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job.Processors.SourceContainer.Shared;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;
using System.Collections.Generic;

namespace DataStream.Engine.Job.Processors.SourceContainer.Shared
{
    public abstract class ProcessorSource_Base : JobProcessor_Base, ISourceContainer
    {
        protected ProcessorSource_Base(RuleSource_Base ruleCopy) : base(ruleCopy) { }

        public abstract IEnumerable<ISourceDescriptor> ResolveSources(ProcessorContext processorContext, ISourceProfile processorProfile);

        public abstract ISourceContainerDescriptor CreateDescriptor(ProcessorContext processorContext);
    }

    public class WebResourceProc
    {
        private readonly string _resourceURL;
        private readonly DataStream.Engine.Job.Constant.SourceType _fileType;

        /// <summary>
        /// Internal, so only this assembly makes these copies, each from one WebResource rule
        /// entry.
        /// </summary>
        internal WebResourceProc(WebResource ruleCopy)
        {
            _resourceURL = ruleCopy.ResourceURL;
            _fileType = ruleCopy.FileType;
        }

        public string ResourceURL => _resourceURL;
        public DataStream.Engine.Job.Constant.SourceType FileType => _fileType;
    }
}
