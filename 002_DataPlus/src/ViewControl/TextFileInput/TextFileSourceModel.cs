/*
 * View model for text file input encoding settings. It wraps a delimiters rule object and exposes
 * two encoding lists, each filled by a producer method. EnableEncodingsSpecific is derived from
 * the rule's Encoding. The model listens to the rule's PropertyChanged so that this flag is
 * re-announced whenever the rule object or any of its properties changes. Disposal clears the rule
 * through the setter, which removes that subscription.
 */
using DataApp.Shared.WPFGUI.Helper;

using WelmeLio.Core.Common;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.Text;
using WelmeLio.Core.Text.Common;
using static WelmeLio.Core.Text.TextFile.TextFileEncoding;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;


using DataPlus.Engine.Operation.Definition.Shared;

namespace DataPlus.WPFGUI.ViewControl.TextFileInput
{
    public class TextFileSourceModel : BaseViewModel
    {
        /// <summary>
        /// The setter keeps exactly one PropertyChanged subscription, on whichever rule is
        /// currently held.
        /// </summary>
        private DelimitersRuleSource _delimeters;
        private readonly ListEntryCollection<EncodingSupported?> _listEndodings;
        private readonly ListEntryCollection<string> _listEndodingsSpecific;


        public TextFileSourceModel()
        {
            _listEndodings = new ListEntryCollection<EncodingSupported?>(GetEnums, "Auto Detect");
            _listEndodingsSpecific = new ListEntryCollection<string>(GetEncodings);
        }

        protected override void DisposeObject()
        {
            // Going through the setter unhooks the handler before base disposal, so the rule's
            // event no longer references this model.
            Delimeters = null;
            base.DisposeObject();
        }

        public DelimitersRuleSource Delimeters
        {
            get { return _delimeters; }
            set
            {
                // An equal value skips everything, so assigning the same rule again neither adds a
                // second subscription nor raises notifications.
                if (!Equals(_delimeters, value))
                {
                    if (_delimeters != null)
                    {
                        _delimeters.PropertyChanged -= _delimeters_PropertyChanged;
                    }
                    _delimeters = value;
                    if (_delimeters != null)
                    {
                        _delimeters.PropertyChanged += _delimeters_PropertyChanged;
                    }
                    RaisePropertyChanged(nameof(Delimeters));
                    // The flag reads the rule, so replacing the rule must re-announce it.
                    RaisePropertyChanged(nameof(EnableEncodingsSpecific));
                }
            }
        }

        public ListEntryCollection<EncodingSupported?> EncodingsSupported
        {
            get { return _listEndodings; }
        }

        public ListEntryCollection<string> EncodingsSpecific
        {
            get { return _listEndodingsSpecific; }
        }


        public bool EnableEncodingsSpecific
        {
            get {
                // False when no rule is set; for example, Encoding Custom gives true and any other
                // value gives false.
                return _delimeters != null && _delimeters.Encoding == EncodingSupported.Custom;
            }
        }


        /// <summary>
        /// The property name in the arguments is not checked, so a change to any rule property
        /// refreshes the flag.
        /// </summary>
        private void _delimeters_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(EnableEncodingsSpecific));
        }

        private IEnumerable<ListEntry<EncodingSupported?>> GetEnums()
        {
            // Yields one entry per EncodingSupported value, in the order Enum<>.GetValues returns
            // them.
            foreach (EncodingSupported encodingSupported in Enum<EncodingSupported>.GetValues())
            {
                yield return new ListEntry<EncodingSupported?>(encodingSupported);
            }
        }

        private IEnumerable<ListEntry<string>> GetEncodings()
        {
            // Lists each encoding .NET reports, sorted by name. The shown text is like "UTF-8 -
            // Unicode (UTF-8)", while the stored value is the raw name "utf-8".
            foreach (EncodingInfo encoding in Encoding.GetEncodings().OrderBy(ei => ei.Name))
            {
                yield return new ListEntry<string>(encoding.Name.ToUpper() + " - " + encoding.DisplayName, encoding.Name);
            }

        }

    }
}
