/*
 * Serves a fixed list of web resources taken from the rule instead of discovering sources. Each
 * configured URL is offered to the profile by its file-name part and by the type set in the rule.
 * Accepted resources become descriptors located under the rule's source path.
 */
using DataApp.Shared.Engine.Exchange.Source.Common;
using DataApp.Shared.Engine.Exchange.Source.Instance.Container;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job.Processors.SourceContainer.Shared;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using RS_MIMETypeHelper =  WelmeLio.Core.WEB.Common.MIMETypes.MIMETypeHelper;
using RS_MIMEExtension =  WelmeLio.Core.WEB.Extensions.MIMETypeExtensions;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DataApp.Shared.Engine.Exchange.Source.Instance.Profile;
using DataApp.Shared.Engine.Exchange.Source.Descriptor;

namespace DataStream.Engine.Job.Processors.SourceContainer.Containers
{
    public class ProcessorSource_HTTPRequest : ProcessorSource_Base
    {
        #region Fields
        private readonly string _sourcePath;
        private readonly DataStream.Engine.Job.Processors.SourceContainer.Shared.WebResourceProc[] _webResourceList;
        #endregion

        public ProcessorSource_HTTPRequest(RuleSource_HTTPRequest ruleCopy) : base(ruleCopy)
        {
            _sourcePath = ruleCopy.SourcePath;
            // The rule's resources are copied once into read-only WebResourceProc objects, so
            // ResolveSources walks the list as it stood at construction.
            _webResourceList = ruleCopy.WebResources.Select(resource => new DataStream.Engine.Job.Processors.SourceContainer.Shared.WebResourceProc(resource)).ToArray();
        }

        public override IEnumerable<ISourceDescriptor> ResolveSources(ProcessorContext processorContext, ISourceProfile processorProfile)
        {
            ISourceContainerDescriptor containerDescriptor = CreateDescriptor(processorContext);

            foreach (var resource in _webResourceList)
            {
                // Only the last segment is matched, so a URL ending in /feeds/daily.xml is tested
                // as daily.xml.
                string strPath = MakeLocalPath(resource.ResourceURL);

                // The type comes from the resource's setting, not from the URL's extension.
                if (processorProfile.IsMatch(strPath, resource.FileType))
                {
                    // The descriptor gets the source path as its location and the full URL as its
                    // name, not the shortened name used for matching.
                    var descriptor = processorProfile.CreateDescriptor(processorContext, containerDescriptor, _sourcePath, resource.ResourceURL);
                    if(descriptor != null)
                        yield return descriptor;
                }
            }
        }

        public override ISourceContainerDescriptor CreateDescriptor(ProcessorContext processorContext)
        {
            return new HTMLSourceContainer()
            {
                ContainerID = ID,
                Location = _sourcePath
            };
        }

        private string MakeLocalPath(string fullPath)
        {
            return Path.GetFileName(fullPath);
        }
    }
}
