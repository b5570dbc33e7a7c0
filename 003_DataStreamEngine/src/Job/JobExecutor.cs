/*
 * Builds runnable processors from a job's rules once, at construction, and then offers lazy
 * enumerations over them. The source side walks a container, then its profiles, then its source
 * descriptors. The output side goes from one source descriptor to each output container and its
 * formats, and then to target descriptors. All resolve paths share one token processor kept in
 * `processorContext.Store` under "TokenProcessor", and each one updates the source or target
 * tokens on it before asking a container for results. Errors raised while resolving sources are
 * caught and, on request, returned as an `ErrorSourceDescriptor` instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataStream.Engine.Job.Interface;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job.Processors.OutputContainer.Shared;
using DataStream.Engine.Job.Processors.OutputFormat.Shared;
using DataStream.Engine.Job.Processors.OutputLogger.Shared;
using DataStream.Engine.Job.Processors.OutputShaper.Shared;
using DataStream.Engine.Job.Processors.SourceContainer.Shared;
using DataStream.Engine.Job.Processors.SourceProfile.Shared;
using DataStream.Engine.Job.Rules.OutputContainer.Shared;
using DataStream.Engine.Job.Rules.OutputFormat.Shared;
using DataStream.Engine.Job.Rules.OutputLogger.Shared;
using DataStream.Engine.Job.Rules.OutputShaper.Shared;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using DataStream.Engine.Scripting.Token;
using DataApp.Shared.Engine.Scripting.Token.Constant;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataApp.Shared.Engine.Exchange.Source.Descriptor;
using DataApp.Shared.Engine.Exchange.Target.Interface;
using WelmeLio.Core.Text.Serialisation.Scripting;


namespace DataStream.Engine.Job
{
    /// <summary>
    /// Provides execution for jobs from their source and output processors.
    /// </summary>
    public class JobExecutor
    {
        #region Constructor

        /// <summary>
        /// Passing null rules gives an executor with every collection empty, so `IsEmpty` returns
        /// true and each resolve method yields nothing.
        /// </summary>
        internal JobExecutor() : this(null, null) { }
        internal JobExecutor(JobRules jobRules, IJobEnvironment jobEnvironment)
        {
            // With no rules the environment is not used; empty collections are still created so
            // the other members never meet null fields.
            if (jobRules is null)
            {
                _dictSourceContainers = new Dictionary<Guid, ProcessorSource_Base>();
                _listSourceProfiles = new List<ProcessorProfile_Base>();

                _dictOutputContainers = new Dictionary<Guid, ProcessorOutput_Base>();
                _dictOutputShapers = new Dictionary<Guid, ProcessorShaper_Base>();
                _dictOutputLoggers = new Dictionary<Guid, ProcessorLogger_Base>();
                _listOutputFormatters = new List<ProcessorFormat_Base>();
            }
            else
            {
                // Create a processor from each source rule that can be executed with the jobEnvironment.
                // Build a dictionary so resolving the container from a profile is not expensive.
                _dictSourceContainers = jobRules.SourceContainers
                    .Where(rule => rule.IsExecutable)
                    .Select(rule => rule.CreateProcessor(jobEnvironment)).Cast<ProcessorSource_Base>()
                    .ToDictionary(cont => cont.ID);

                // Profiles, like formatters further down, also need `Enabled` to equal true, while
                // containers, shapers and loggers only need to be executable. `Cast` throws if a
                // created processor is not of the expected base type.
                _listSourceProfiles = jobRules.SourceProfiles
                    .Where(rule => rule.IsExecutable && rule.Enabled == true)
                    .Select(rule => rule.CreateProcessor(jobEnvironment)).Cast<ProcessorProfile_Base>()
                    .ToList();

                // `ToDictionary` throws if two executable rules create processors with the same
                // ID, so container, shaper and logger IDs must be unique within their kind.
                _dictOutputContainers = jobRules.OutputContainers
                    .Where(rule => rule.IsExecutable)
                    .Select(rule => rule.CreateProcessor(jobEnvironment)).Cast<ProcessorOutput_Base>()
                    .ToDictionary(cont => cont.ID);

                _dictOutputShapers = jobRules.OutputShapers
                    .Where(rule => rule.IsExecutable)
                    .Select(rule => rule.CreateProcessor(jobEnvironment)).Cast<ProcessorShaper_Base>()
                    .ToDictionary(cont => cont.ID);

                _dictOutputLoggers = jobRules.OutputLoggers
                    .Where(rule => rule.IsExecutable)
                    .Select(rule => rule.CreateProcessor(jobEnvironment)).Cast<ProcessorLogger_Base>()
                    .ToDictionary(cont => cont.ID);

                _listOutputFormatters = jobRules.OutputFormats
                    .Where(rule => rule.IsExecutable && rule.Enabled == true)
                    .Select(rule => rule.CreateProcessor(jobEnvironment)).Cast<ProcessorFormat_Base>()
                    .ToList();
            }
        }
        #endregion Constructor

        #region Access to Task
        /// <summary>
        /// Counts the enabled, executable profiles across all source containers, not per container.
        /// </summary>
        public int SourceProfileCount { get { return _listSourceProfiles.Count; } }

        #endregion Access to Task

        #region Task Execute

        /// <summary>
        /// Iterate over available processing areas in this collection.
        /// </summary>
        public IEnumerable<ISourceDescriptor> ResolveSources(ProcessorContext processorContext, bool includeErrors)
        {
            // Execute any source containers defined for the job.
            foreach (var sourceContainer in ResolveSourceContainers(processorContext))
            {
                // Nested lazily, so a container's sources are not resolved until the caller has
                // taken every descriptor of the container before it.
                foreach (var sourceDescriptor in ResolveSourceDescriptors(processorContext, sourceContainer, includeErrors))
                {
                    yield return sourceDescriptor;
                }
            }
        }

        /// <summary>
        /// Iterate over available processing areas in this collection.
        /// </summary>
        public IEnumerable<ISourceContainer> ResolveSourceContainers(ProcessorContext processorContext)
        {
            // Execute any source containers defined for the job.
            foreach (var entry in _dictSourceContainers)
            {
                // Only executable source containers reach the caller, typed as `ISourceContainer`.
                yield return entry.Value;
            }
        }

        /// <summary>
        /// Iterate over available processing areas in this collection.
        /// </summary>
        public IEnumerable<ISourceProfile> ResolveSourceProfiles(ProcessorContext processorContext, ISourceContainer sourceContainer)
        {
            // Execute any row containers that match the source.
            foreach (var sourceProfile in processorContext.ResolveSourceProfiles<ISourceProfile>(sourceContainer.ID))
            {
                // Profiles come from the context's lookup, not from this executor's own list.
                yield return sourceProfile;
            }
        }

        /// <summary>
        /// Iterate over available processing areas in this collection.
        /// </summary>
        public IEnumerable<ISourceDescriptor> ResolveSourceDescriptors(ProcessorContext processorContext, ISourceProfile containerProfile, bool includeErrors)
        {
            // The profile's `ContainerID` has to match an executable source container, because the
            // lookup returns null when the ID is not in the dictionary.
            var sourceContainer = ResolveContainerSource(containerProfile.ContainerID);
            // The store is given a factory that builds a Transfer-area token processor, so every
            // resolve method works on the same stored instance for this context.
            TokenMacro.UpdateSource(processorContext.Store
                .GetValue(processorContext, "TokenProcessor", () => TokenMacro.CreateExecution(TokenArea.Transfer)),
                sourceContainer, containerProfile);

            // In C# a `yield return` cannot sit inside a try block that has a catch clause.
            // Results are therefore collected inside the try and yielded after it.
            Exception? resolveError = null;
            IList<ISourceDescriptor>? listSourceDescriptors = null;
            // `ToList` forces the container's lazy enumeration to run here, so its exceptions are
            // caught now rather than thrown later in the caller's loop.
            try
            {
                // Execute any source containers defined for the job.
                listSourceDescriptors = sourceContainer.ResolveSources(processorContext, containerProfile).ToList();
            }
            catch (Exception ex)
            {
                // Drops any partial list, so a failed resolve yields no descriptors and at most
                // the error descriptor.
                listSourceDescriptors = null;
                resolveError = ex;
            }

            // Ensure everything is enumerated to capture exceptions over lazy evaluation.
            if (listSourceDescriptors != null)
            {
                // Assign important properties before returning.
                foreach (var entry in listSourceDescriptors)
                {
                    // Each descriptor is stamped with its owning container's ID before it is
                    // handed out, so later stages can map it back to that container.
                    entry.Container.ContainerID = sourceContainer.ID;
                    yield return entry;
                }
            }

            // Pass the error with an error location if required.
            if (includeErrors && resolveError is not null)
            {
                // The error descriptor wraps a descriptor built by the failing container together
                // with the caught exception, so the caller knows where it failed.
                yield return new ErrorSourceDescriptor(sourceContainer.CreateDescriptor(processorContext), resolveError);
                yield break;
            }
        }

        /// <summary>
        /// Iterate over all container-row exchange in the entire job.
        /// </summary>
        public IEnumerable<ISourceDescriptor> ResolveSourceDescriptors(ProcessorContext processorContext, ISourceContainer sourceContainer, bool includeErrors)
        {
            // Fetched once and reused for every profile of this container; only its source tokens
            // change on each pass.
            TokenProcessor tokenProcessor = processorContext.Store
                .GetValue(processorContext, "TokenProcessor", () => TokenMacro.CreateExecution(TokenArea.Transfer));

            // The profile sequence below is copied with `ToList` before the loop, so later changes
            // to the context's profiles do not affect this pass.
            IList<ISourceDescriptor>? listSourceDescriptors;
            // Use container-row cell to execute container.
            foreach (var containerProfile in processorContext.ResolveSourceProfiles<ISourceProfile>(sourceContainer.ID).ToList())
            {
                // Tokens must describe the current container and profile before `ResolveSources`
                // runs, because the container may expand those tokens.
                TokenMacro.UpdateSource(tokenProcessor, sourceContainer, containerProfile);

                Exception? resolveError = null;
                // As in the profile overload, sources are buffered in the try so that lazy
                // exceptions are caught and a `yield return` stays outside the try.
                try
                {
                    // Execute any source containers defined for the job.
                    listSourceDescriptors = sourceContainer.ResolveSources(processorContext,  containerProfile).ToList();
                }
                catch (Exception ex)
                {
                    // Clears the list so nothing from the failed profile is yielded.
                    listSourceDescriptors = null;
                    resolveError = ex;
                }

                // Ensure everything is enumerated to capture exceptions over lazy evaluation.
                if (listSourceDescriptors is not null)
                {
                    // Assign important properties before returning.
                    foreach (var entry in listSourceDescriptors)
                    {
                        // Gives the descriptor the container ID, as the profile overload does.
                        entry.Container.ContainerID = sourceContainer.ID;
                        yield return entry;
                    }
                }

                // Pass the error with an error location if required.
                if (includeErrors && resolveError is not null)
                {
                    // Unlike the profile overload, a failure does not stop the loop. With three
                    // profiles where the second throws and `includeErrors` is true, the caller
                    // gets the first profile's descriptors, then one error descriptor, then the
                    // third profile's descriptors.
                    yield return new ErrorSourceDescriptor(sourceContainer.CreateDescriptor(processorContext), resolveError);
                }
            }
        }

        /// <summary>
        /// Iterate over available processing areas in this collection.
        /// </summary>
        public IEnumerable<IOutputContainer> ResolveOutputContainers(ProcessorContext processorContext)
        {
            // Execute any output containers defined for the job.
            foreach (var entry in _dictOutputContainers)
            {
                // Yields only output containers whose rules were executable.
                yield return entry.Value;
            }
        }

        /// <summary>
        /// Iterate over available processing areas in this collection.
        /// </summary>
        public IEnumerable<IOutputFormat> ResolveOutputFormats(ProcessorContext processorContext, IOutputContainer targetContainer)
        {
            // Execute any row containers that match the source.
            foreach (var outputFormat in processorContext.ResolveOutputFormatters<IOutputFormat>(targetContainer.ID))
            {
                // Formats come from the context's lookup, filtered by the target container's ID.
                yield return outputFormat;
            }
        }

        /// <summary>
        /// Iterate over all container-row-cell exchange combinations.
        /// </summary>
        public IEnumerable<ITargetDescriptor> ResolveTargets(ProcessorContext processorContext, ISourceDescriptor sourceDescriptor, IOutputFormat processorFormat)
        {
            // Use container-row-cell to execute container.
            var targetContainer = ResolveContainerTarget(processorFormat.ContainerID);

            // Takes the same stored token processor as the source side, so source tokens set
            // earlier are still present when target tokens are added.
            TokenProcessor tokenProcessor = processorContext.Store
                .GetValue(processorContext, "TokenProcessor", () => TokenMacro.CreateExecution(TokenArea.Transfer));

            // Source tokens are taken from the descriptor first and target tokens second, and both
            // are set before the container resolves its targets.
            TokenMacro.UpdateSourceFromLocation(tokenProcessor, sourceDescriptor);
            TokenMacro.UpdateTarget(tokenProcessor, targetContainer, processorFormat);

            // All encountered exceptions should be returned as a "cell" result.
            foreach (var targetDescriptor in targetContainer.ResolveTargets(processorContext, processorFormat, sourceDescriptor))
            {
                // Exceptions thrown by `targetContainer.ResolveTargets` are not caught here and
                // reach the caller.
                yield return targetDescriptor;
            }
        }

        /// <summary>
        /// Iterate over all container-row-cell exchange combinations.
        /// </summary>
        public IEnumerable<ITargetDescriptor> ResolveTargets(ProcessorContext processorContext, ISourceDescriptor sourceDescriptor)
        {
            // Both this method and the single-format overload share the token processor through
            // the context store.
            TokenProcessor tokenProcessor = processorContext.Store
                .GetValue(processorContext, "TokenProcessor", () => TokenMacro.CreateExecution(TokenArea.Transfer));

            // Source tokens are set once per descriptor and stay the same while every container
            // and format pair below is visited.
            TokenMacro.UpdateSourceFromLocation(tokenProcessor, sourceDescriptor);

            // Use container-row-cell to execute container.
            foreach (var outputContainer in _dictOutputContainers)
            {
                // Copies this container's formatters before the loop. A container that has no
                // formats yields no targets.
                var outputFormats = processorContext.ResolveOutputFormatters<IOutputFormat>(outputContainer.Value.ID).ToList();
                foreach (var processorFormat in outputFormats)
                {
                    // Because the method is lazy, each pair's target tokens are set only when the
                    // caller's enumeration reaches that pair. For example, containers with one and
                    // two formats lead to three `UpdateTarget` calls, each followed by a
                    // `ResolveTargets` pass.
                    TokenMacro.UpdateTarget(tokenProcessor, outputContainer.Value, processorFormat);

                    // All encountered exceptions should be returned as a "cell" result.
                    foreach (var targetDescriptor in outputContainer.Value.ResolveTargets(processorContext, processorFormat, sourceDescriptor))
                    {
                        yield return targetDescriptor;
                    }
                }                    
            }
        }

        #endregion Task Execute

        #region Processor Management

        /// <summary>
        /// Shapers and loggers are ignored, so an executor that has only those still reports itself
        /// as empty.
        /// </summary>
        public bool IsEmpty()
        {
            return (_dictSourceContainers.Count == 0 && _listSourceProfiles.Count == 0 && _dictOutputContainers.Count == 0 && _listOutputFormatters.Count == 0);
        }

        /// <summary>
        /// Returns null when no executable source container has this ID.
        /// </summary>
        internal ISourceContainer ResolveContainerSource(Guid selectorID)
        {
            if (_dictSourceContainers.TryGetValue(selectorID, out var sourceContainer))
            {
                return sourceContainer;
            }
            return null;
        }

        /// <summary>
        /// Keeps only profiles of the requested runtime type that belong to the container, in the
        /// order of the job's rules.
        /// </summary>
        internal IEnumerable<TProc> ResolveSourceProfiles<TProc>(Guid containerID) where TProc : class, ISourceProfile
        {
            foreach (var processorProfile in _listSourceProfiles)
            {
                if (processorProfile is TProc && processorProfile.ContainerID == containerID)
                {
                    yield return processorProfile as TProc;
                }
            }
        }

        /// <summary>
        /// Returns null when no executable output container has this ID.
        /// </summary>
        internal IOutputContainer ResolveContainerTarget(Guid selectorID)
        {
            if (_dictOutputContainers.TryGetValue(selectorID, out var outputContainer))
            {
                return outputContainer;
            }
            return null;
        }

        /// <summary>
        /// Returns null for an unknown ID or for a shaper that was not executable.
        /// </summary>
        internal ProcessorShaper_Base ResolveContainerShaper(Guid shaperID)
        {
            if (_dictOutputShapers.TryGetValue(shaperID, out var outputShaper))
            {
                return outputShaper;
            }
            return null;
        }

        /// <summary>
        /// Returns null for an unknown ID or for a logger that was not executable.
        /// </summary>
        internal ProcessorLogger_Base ResolveContainerLogger(Guid loggerID)
        {
            if (_dictOutputLoggers.TryGetValue(loggerID, out var containerLog))
            {
                return containerLog;
            }
            return null;
        }

        /// <summary>
        /// Keeps only enabled, executable formatters of the requested type for the container, in
        /// rule order.
        /// </summary>
        internal IEnumerable<TProc> ResolveOutputFormatters<TProc>(Guid containerID) where TProc : class, IOutputFormat
        {
            foreach (var processorFormat in _listOutputFormatters)
            {
                if (processorFormat is TProc && processorFormat.ContainerID == containerID)
                {
                    yield return processorFormat as TProc;
                }
            }
        }
        #endregion Processor Management

        #region Private
        /// <summary>
        /// Keyed by processor ID so that profiles and formats can find their container with one
        /// dictionary lookup.
        /// </summary>
        readonly Dictionary<Guid, ProcessorSource_Base> _dictSourceContainers;
        /// <summary>
        /// Built once, and the field is readonly; profiles are matched to containers through their
        /// own `ContainerID`.
        /// </summary>
        readonly List<ProcessorProfile_Base> _listSourceProfiles;
        readonly Dictionary<Guid, ProcessorOutput_Base> _dictOutputContainers;
        readonly Dictionary<Guid, ProcessorShaper_Base> _dictOutputShapers;
        readonly Dictionary<Guid, ProcessorLogger_Base> _dictOutputLoggers;
        readonly List<ProcessorFormat_Base> _listOutputFormatters;
        #endregion
    }
}
