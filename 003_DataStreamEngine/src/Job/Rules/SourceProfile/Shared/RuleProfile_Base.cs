/*
 * Supplies what all source profiles share: they are enabled by default, they link to a source
 * container by ID, and they can run only once that link is set. Each assignment of ContainerID
 * first passes through a per-type cleanup hook, which subclasses override to map unresolvable IDs
 * to Guid.Empty. The hook runs only while the rule can reach a root.
 */
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using WelmeLio.Core.Common;
using System;
using System.Xml.Serialization;

namespace DataStream.Engine.Job.Rules.SourceProfile.Shared {
    public abstract class RuleProfile_Base : JobRule_Base {

        #region Fields (2)

        private bool _bEnabled;
        private Guid _containerID = Guid.Empty;

        #endregion Fields

        #region Constructors (2)

        protected RuleProfile_Base() {
            _bEnabled = true;
        }

        protected RuleProfile_Base(RuleProfile_Base ruleCopy)
        : base(ruleCopy) {
            _containerID = ruleCopy._containerID;
            _bEnabled = ruleCopy._bEnabled;
        }

        #endregion Constructors

        #region Properties (4)

        [XmlIgnore]
        public override JobClass JobClass => JobClass.SourceProfile;

        [XmlIgnore]
        public override string ClassName => "Source Profile";

        public Guid ContainerID {
            get {
                return _containerID;
            }
            set {
                // Cleanup happens before the comparison. Assigning an invalid ID over an empty one
                // therefore counts as no change and raises nothing.
                value = _CleanContainer(value);
                if (this.SetAndNotifyChanging(ref _containerID, value, nameof(ContainerID), NotifyBeforeChange)) {
                    RefreshExecutable();
                }
            }
        }

        public bool Enabled {
            get {
                return _bEnabled;
            }
            set {
                this.SetAndNotifyChanging(ref _bEnabled, value, nameof(Enabled), NotifyBeforeChange);
            }
        }

        #endregion Properties

        #region Abstract Methods (1)

        /// <summary>
        /// Subclasses add their own conditions to this with &amp;&amp;.
        /// </summary>
        public override bool CanExecute() {
            return _containerID != Guid.Empty;
        }

        #endregion Abstract Methods

        #region Implemented Methods (1)

        protected virtual Guid CleanContainer(IJobRuleRoot rootElement, Guid containerID) => containerID;


        #endregion Implemented Methods

        /// <summary>
        /// Without a reachable root the value is kept exactly as given.
        /// </summary>
        private Guid _CleanContainer(Guid containerID) {
            IJobRuleRoot rootElement = this.GetRootElement();
            if (rootElement != null) return CleanContainer(rootElement, containerID);
            return containerID;
        }
    }
}
