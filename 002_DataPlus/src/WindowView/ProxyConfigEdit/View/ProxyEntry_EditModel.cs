/*
 * Backs the panel that edits one ProxyRecord. The Record setter moves the PropertyChanged
 * subscription from the old record to the new one and refreshes every derived property. After
 * that, the record's own change events are relayed so the derived properties stay current. The
 * derived values present BypassLocal as a yes/no pair and turn RotationBasis into a unit label and
 * a visibility flag.
 */
using System.ComponentModel;
using DataPlus.Engine.ProxyEngine;
using WelmeLio.Core.Common;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.WEB.ProxyManager.Constant;

namespace DataPlus.WPFGUI.WindowView.ProxyConfigEdit.View
{
    /// <summary>
    /// View to edit a Proxy Entry
    /// </summary>
    public class ProxyEntry_EditModel: ProxyEntry_BaseModel
    {
        private ProxyRecord _proxyRecord;

        /// <summary>
        /// Created empty in the constructor and exposed through RotationTypes.
        /// </summary>
        private readonly ListEntryCollection<RotationType> _listRotationTypes;

        public ProxyEntry_EditModel()
        {
            Title = "Edit Proxy Entry";

            _listRotationTypes = new ListEntryCollection<RotationType>();
        }

        public ProxyRecord Record
        {
            get
            {
                return _proxyRecord;
            }
            set
            {
                // Reassigning the same record does nothing, so the handler is never attached twice
                // to one record.
                if (!Equals(_proxyRecord, value))
                {
                    if (_proxyRecord != null)
                    {
                        _proxyRecord.PropertyChanged -= _proxyRecord_PropertyChanged;
                    }

                    _proxyRecord = value;

                    if (_proxyRecord != null)
                    {
                        _proxyRecord.PropertyChanged += _proxyRecord_PropertyChanged;
                    }

                    // The derived properties are raised as well because each of them reads the
                    // newly assigned record.
                    RaisePropertyChanged(nameof(Record));
                    RaisePropertyChanged(nameof(ProxyBypassLocalYes));
                    RaisePropertyChanged(nameof(ProxyBypassLocalNo));
                    RaisePropertyChanged(nameof(RotationValueUnits));
                    RaisePropertyChanged(nameof(RotationValueVisible));
                }
            }
        }

        /// <summary>
        /// Every member from here on reads _proxyRecord, so Record must be set before bindings read
        /// them.
        /// </summary>
        public bool ProxyBypassLocalYes
        {
            get { return _proxyRecord.BypassLocal; }
            set
            {
                // Raises nothing itself; ProxyBypassLocalYes and ProxyBypassLocalNo are refreshed
                // when the record raises its BypassLocal change through
                // _proxyRecord_PropertyChanged.
                _proxyRecord.BypassLocal = value;
            }
        }

        /// <summary>
        /// Inverse view of the same flag: setting this to true stores BypassLocal as false, and
        /// setting it to false stores true.
        /// </summary>
        public bool ProxyBypassLocalNo
        {
            get { return !_proxyRecord.BypassLocal; }
            set
            {
                _proxyRecord.BypassLocal = !value;
            }
        }

        /// <summary>
        /// Maps each rotation basis that takes a value to its unit word, for example TimeSec to
        /// "seconds"; any other basis gives an empty string.
        /// </summary>
        public string RotationValueUnits
        {
            get
            {
                switch (_proxyRecord.RotationBasis)
                {
                    case RotationType.Usage:
                        {
                            return "usages";
                        }
                    case RotationType.Error:
                        {
                            return "errors";
                        }
                    case RotationType.TimeSec:
                        {
                            return "seconds";
                        }
                }
                
                return string.Empty;
            }
        }
        
        /// <summary>
        /// True for exactly the three bases that have a unit in RotationValueUnits, so the value
        /// field and its unit label show together.
        /// </summary>
        public bool RotationValueVisible
        {
            get
            {
                switch (_proxyRecord.RotationBasis)
                {
                    case RotationType.Usage:
                    case RotationType.Error:
                    case RotationType.TimeSec:
                    {
                        return true;
                    }
                }
                
                return false;
            }
        }

        public ListEntryCollection<RotationType> RotationTypes
        {
            get { return _listRotationTypes; }
        }
        
        /// <summary>
        /// Translates record property names into the derived properties that depend on them; any
        /// other property name is ignored.
        /// </summary>
        private void _proxyRecord_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ProxyRecord.BypassLocal):
                {
                    RaisePropertyChanged(nameof(ProxyBypassLocalYes));
                    RaisePropertyChanged(nameof(ProxyBypassLocalNo));
                }
                    break;

                case nameof(ProxyRecord.RotationBasis):
                {
                    RaisePropertyChanged(nameof(RotationValueUnits));
                    RaisePropertyChanged(nameof(RotationValueVisible));
                }
                    break;
            }
        }
    }
}
