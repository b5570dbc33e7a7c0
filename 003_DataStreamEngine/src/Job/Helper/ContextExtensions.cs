/*
 * Turns file and table name templates into concrete names by expanding tokens through a token
 * processor kept in the processor context's store. For stream targets, the expanded file path is
 * then rebased through the stream descriptor.
 */
using DataStream.Engine.Job.CleanerManagement;
using DataStream.Engine.Scripting.Token;
using WelmeLio.Core.Text.Serialisation.Scripting;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using DataApp.Shared.Engine.Scripting.Token.Constant;

namespace DataStream.Engine.Job.Helper
{
    public static class ContextExtensions
    {
        public static string ResolveTargetPath(this ProcessorContext processorContext, ITargetContainerDescriptor targetDescriptor, string fileNameTemplate)
        {
            var targetDescriptorStream = targetDescriptor as ITargetContainerDescriptorStream;

            // The store key "TokenProcessor" is shared with ResolveTargetTable, so both methods
            // work through the same entry; the lambda supplies a processor built for the container
            // token area.
            TokenProcessor tokenProcessor = processorContext.Store.GetValue<ProcessorContext, TokenProcessor>(processorContext, "TokenProcessor", () => TokenMacro.CreateExecution(TokenArea.Container));

            string resolvedFile = tokenProcessor.ResolveStringTokens(fileNameTemplate, string.Empty);

            // A descriptor that is not a stream descriptor, including null, gets the expanded name
            // back unchanged.
            if (targetDescriptorStream == null)
            {
                return resolvedFile;
            }

            // rebase target path for stream targets
            return targetDescriptorStream.RebaseTargetPath(resolvedFile);
        }

        public static string ResolveTargetTable(this ProcessorContext processorContext, ITargetContainerDescriptor targetDescriptor, string tableNameTemplate)
        {
            TokenProcessor tokenProcessor = processorContext.Store.GetValue<ProcessorContext, TokenProcessor>(processorContext, "TokenProcessor", () => TokenMacro.CreateExecution(TokenArea.Container));

            return tokenProcessor.ResolveStringTokens(tableNameTemplate, string.Empty);
        }
    }
}
