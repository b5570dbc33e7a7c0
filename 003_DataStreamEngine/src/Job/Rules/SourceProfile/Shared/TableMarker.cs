/*
 * Describes one condition for picking a table by name: the text to compare, how to compare it, and
 * flags for inverting the match, matching case and ignoring accents. The marker belongs to an
 * owning element, set through a constructor or SetOwner. Each change reports the old value to the
 * root through that owner, and changes to the name or comparison type also ask the owner to
 * refresh its executability.
 */
using DataStream.Engine.Job.Helper;
using DataStream.Engine.Job.Interface;
using WelmeLio.Core.Common;
using System.Xml.Serialization;

namespace DataStream.Engine.Job.Rules.SourceProfile.Shared {
    public class TableMarker : NotificationObject, IJobRuleElement {

        #region Fields (6)

        private IJobRuleElement _ruleElement;
        private NameCompareType _tableType;

        private bool _bInvert;
        private bool _bIgnoreAccents;
        private string _tableName = string.Empty;
        /// <summary>
        /// Matching is case-sensitive unless changed.
        /// </summary>
        private bool _bMatchCase = true;

        #endregion Fields

        #region Enumerations (1)

        public enum NameCompareType {
            Equal,
            Start_With,
            End_With,
            Contain,
            Match_WildCard,
            Match_Regular_Expression
        }

        #endregion Enumerations

        #region Constructors (3)

        public TableMarker() {
        }
        internal TableMarker(IJobRuleElement ruleElement) {
            _ruleElement = ruleElement;
        }

        /// <summary>
        /// Copies the values but takes the new owner, so the copy reports through its own
        /// container.
        /// </summary>
        internal TableMarker(IJobRuleElement ruleElement, TableMarker ruleCopy) {
            _ruleElement = ruleElement;
            _tableName = ruleCopy.TableName;
            _tableType = ruleCopy.TableType;
            _bInvert = ruleCopy.Invert;
            _bMatchCase = ruleCopy.MatchCase;
            _bIgnoreAccents = ruleCopy.IgnoreAccents;
        }

        #endregion Constructors

        #region Properties (5)

        public string TableName {
            get {
                return _tableName;
            }
            set {
                // The assigned name goes through CleanName for the current comparison type before
                // it is stored.
                UpdateTableName(_tableType, value);
            }
        }

        public NameCompareType TableType {
            get {
                return _tableType;
            }
            set {
                if (_tableType != value) {
                    // The name is cleaned again for the new type before the type itself changes,
                    // so a name notification, if any, comes before the type's.
                    UpdateTableName(value, _tableName);
                    if (this.SetAndNotifyChanging(ref _tableType, value, nameof(TableType), NotifyChange)) {
                        _ruleElement?.RefreshExecutable();
                    }
                }
            }
        }

        public bool Invert {
            get {
                return _bInvert;
            }
            set {
                this.SetAndNotifyChanging(ref _bInvert, value, nameof(Invert), NotifyChange);
            }
        }

        public bool MatchCase {
            get {
                return _bMatchCase;
            }
            set {
                this.SetAndNotifyChanging(ref _bMatchCase, value, nameof(MatchCase), NotifyChange);
            }
        }

        public bool IgnoreAccents {
            get {
                return _bIgnoreAccents;
            }
            set {
                this.SetAndNotifyChanging(ref _bIgnoreAccents, value, nameof(IgnoreAccents), NotifyChange);
            }
        }

        #endregion Properties

        #region IJobRuleElement

        [XmlIgnore]
        IJobRuleElement IJobRuleElement.Parent => _ruleElement;

        void IJobRuleElement.RefreshExecutable() {
            _ruleElement?.RefreshExecutable();
        }

        #endregion IJobRuleElement

        internal void SetOwner(IJobRuleElement ruleElement) {
            _ruleElement = ruleElement;
        }

        #region Methods (3)

        private void UpdateTableName(NameCompareType tableType, string value) {
            value = CleanName(tableType, value);
            // The owner refreshes only when the stored name actually changed.
            if (this.SetAndNotifyChanging(ref _tableName, value, nameof(TableName), NotifyChange)) {
                _ruleElement?.RefreshExecutable();
            }
        }

        private string CleanName(NameCompareType tableType, string value) {
            return value;
        }

        private void NotifyChange(string propertyName, object oldValue) {
            // The root is reached through the owner.
            _ruleElement.GetRootElement()?.OnValueChanging(this, propertyName, oldValue);
        }

        #endregion Methods
    }


}
