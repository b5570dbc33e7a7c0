/*
 * Lets the user edit a working list of data profiles without touching the live collection until
 * save. The constructor fills an observable list with trimmed copies of the given profiles, and
 * add and delete act only on that list and the selection. Save copies the edited entries once more
 * and hands them to the collection's Load, dropping any whose extension is blank.
 */
using System.Collections.ObjectModel;
using DataApp.Shared.Engine.FormatList;
using WelmeLio.ApplicationCore.WPF.ViewModel;
using WelmeLio.Core.MVVM.Helper;

namespace DataPlus.WPFGUI.WindowView.DataProfiles
{
    /// <summary>
    /// Edits copies of the data profiles; Save puts them back, which stores them.
    /// </summary>
    public class WindowDataProfilesModel : BaseWindowViewModel
    {
        private readonly DataProfileCollection _profiles;
        private readonly ObservableCollection<DataProfile> _profilesEdited;
        private DataProfile? _profileSelected;

        private RelayCommand? _relayCmdAdd;
        private RelayCommand? _relayCmdDelete;
        private RelayCommand? _relayCmdSave;

        public WindowDataProfilesModel(DataProfileCollection profiles)
        {
            _profiles = profiles;
            // Each profile goes through Copy, so a stored extension of " .csv " appears here as
            // "csv".
            _profilesEdited = new ObservableCollection<DataProfile>(profiles.Select(Copy));
        }

        public ObservableCollection<DataProfile> Profiles => _profilesEdited;

        public DataProfile? ProfileSelected
        {
            get => _profileSelected;
            set => SetAndNotify(ref _profileSelected, value);
        }

        public RelayCommand CommandAdd => _relayCmdAdd ?? (_relayCmdAdd = new RelayCommand(ActionAdd));
        public RelayCommand CommandDelete => _relayCmdDelete ?? (_relayCmdDelete = new RelayCommand(ActionDelete, ActionCanDelete));
        public RelayCommand CommandSave => _relayCmdSave ?? (_relayCmdSave = new RelayCommand(ActionSave));

        private void ActionAdd(object objParam)
        {
            // A new profile is comma separated, with a header row and double quotes for open,
            // close and escape, and is selected at once so it can be edited straight away.
            var profile = new DataProfile { Extension = "csv", FirstRowHeader = true, FieldOpen = "\"", FieldClose = "\"", FieldSeparate = ",", EscapeCharacter = "\"" };
            _profilesEdited.Add(profile);
            ProfileSelected = profile;
        }

        private void ActionDelete(object objParam)
        {
            // Only runs once ActionCanDelete has seen a selected profile.
            _profilesEdited.Remove(_profileSelected!);
        }

        private bool ActionCanDelete(object objParam)
        {
            return _profileSelected != null;
        }

        private void ActionSave(object objParam)
        {
            // Profiles with an empty or whitespace extension are dropped; the others are copied
            // again, so further edits in this window don't reach the objects just saved.
            _profiles.Load(_profilesEdited.Where(profile => !string.IsNullOrWhiteSpace(profile.Extension)).Select(Copy).ToList());
        }

        private static DataProfile Copy(DataProfile profile)
        {
            // Builds a new object with every field taken over and the extension trimmed of spaces
            // and leading dots: "..txt" becomes "txt", while a null extension stays null.
            return new DataProfile
            {
                Extension = profile.Extension?.Trim().TrimStart('.'),
                FirstRowHeader = profile.FirstRowHeader,
                FieldOpen = profile.FieldOpen,
                FieldClose = profile.FieldClose,
                FieldSeparate = profile.FieldSeparate,
                EscapeCharacter = profile.EscapeCharacter
            };
        }
    }
}
