/*
 * Gives processors a narrow view of their JobExecutor: each Resolve method forwards an id to the
 * executor. The methods that take a nullable id return null for a missing id without calling the
 * executor. The context also carries a ContextDataStore, created on first access to Store and kept
 * for the life of the context, where processors keep per-processor values.
 */
using System;
using System.Collections.Generic;
using DataStream.Engine.Job.Processors;
using DataStream.Engine.Job.Processors.Interface;
using DataStream.Engine.Job.Processors.OutputLogger.Shared;
using DataStream.Engine.Job.Processors.OutputShaper.Shared;
using DataStream.Engine.Job.Shared;

namespace DataStream.Engine.Job
{
    public class ProcessorContext
    {
        /// <summary>
        /// Executor to which every lookup is forwarded.
        /// </summary>
        private readonly JobExecutor _processorExecutor;
        private ContextDataStore _dataStore;

        public ProcessorContext(JobExecutor processorExecutor)
        {
            this._processorExecutor = processorExecutor;
        }

        public ContextDataStore Store
        {
            get
            {
                // Created lazily, so a context whose Store is never read allocates none.
                if(this._dataStore == null)
                    this._dataStore = new ContextDataStore();

                return this._dataStore;
            }
        }

        #region Source Processor Related 

        /// <summary>
        /// A null selector means no container is selected, and the result is null.
        /// </summary>
        internal ISourceContainer ResolveContainerSource(Guid? selectorID)
        {
            return selectorID == null
                ? null
                : this._processorExecutor.ResolveContainerSource(selectorID.Value);
        }

        /// <summary>
        /// The container id is not nullable here, so the call is always forwarded.
        /// </summary>
        internal IEnumerable<TProc> ResolveSourceProfiles<TProc>(Guid containerID)
            where TProc : class, ISourceProfile
        {
            return this._processorExecutor.ResolveSourceProfiles<TProc>(containerID);
        }

        #endregion

        #region Target Processor Related 

        /// <summary>
        /// As for source containers, a null selector yields null without asking the executor.
        /// </summary>
        internal IOutputContainer ResolveContainerTarget(Guid? selectorID)
        {
            return selectorID == null
                ? null
                : this._processorExecutor.ResolveContainerTarget(selectorID.Value);
        }

        internal ProcessorShaper_Base ResolveContainerShaper(Guid? shaperID)
        {
            return shaperID == null
                ? null
                : this._processorExecutor.ResolveContainerShaper(shaperID.Value);
        }

        internal ProcessorLogger_Base ResolveContainerLogger(Guid? loggerID)
        {
            return loggerID == null
                ? null
                : this._processorExecutor.ResolveContainerLogger(loggerID.Value);
        }

        internal IEnumerable<TProc> ResolveOutputFormatters<TProc>(Guid containerID)
            where TProc : class, IOutputFormat
        {
            return this._processorExecutor.ResolveOutputFormatters<TProc>(containerID);
        }

        #endregion

    }
}
