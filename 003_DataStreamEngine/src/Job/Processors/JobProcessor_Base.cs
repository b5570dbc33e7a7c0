using System;









using DataStream.Engine.Job.Rules;

using DataStream.Engine.Job.Processors.Interface;



namespace DataStream.Engine.Job.Processors
{
    /// <summary>
    /// Common base for runtime processors. Identity is copied from the rule when the processor is
    /// built, so later edits to the rule do not change ID, Index or ExternalID.
    /// </summary>
    public abstract class JobProcessor_Base :
        IJobProcessor
    {
        #region Class Level Declarations . . .
        /// <summary>
        /// The internal ID
        /// </summary>
        private readonly Guid _guidID;

        /// <summary>
        /// The created index flag
        /// </summary>
        private readonly int _intIndex;

        /// <summary>
        /// The origial External Descriptor identifier.
        /// </summary>
        private readonly string _strExternalID;
        #endregion


        #region Instance . . .
        /// <summary>
        /// Initializes a new instance of the <see cref="JobProcessor_Base"/> class.
        /// </summary>
        protected JobProcessor_Base(JobRule_Base ruleCopy)
        {
            _guidID = ruleCopy.ID;
            _intIndex = ruleCopy.Index;

            _strExternalID = ruleCopy.ExternalID;
        }
        #endregion


        #region IJobRule Properties/Methods . . .
        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>The id.</value>
        public Guid ID
        {
            get { return _guidID; }
        }

        /// <summary>
        /// Gets the index.
        /// </summary>
        /// <value>The index.</value>
        public int Index
        {
            get { return _intIndex; }
        }

        /// <summary>
        /// Gets the external identifier.
        /// </summary>
        /// <value>The external identifier.</value>
        public string ExternalID
        {
            get { return _strExternalID; }
        }
        #endregion
    }
}
