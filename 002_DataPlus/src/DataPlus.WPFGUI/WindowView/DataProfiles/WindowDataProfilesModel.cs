using System.Collections.ObjectModel;
using System.Windows.Input;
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

        private RelayCommand? _cmdAdd;
        private RelayCommand? _cmdDelete;
        private RelayCommand? _cmdSave;

        public WindowDataProfilesModel(DataProfileCollection profiles)
        {
            _profiles = profiles;
            _profilesEdited = new ObservableCollection<DataProfile>(profiles.Select(Copy));
        }

        public ObservableCollection<DataProfile> Profiles => _profilesEdited;

        public DataProfile? ProfileSelected
        {
            get => _profileSelected;
            set => SetAndNotify(ref _profileSelected, value);
        }

        public ICommand CommandAdd => _cmdAdd ??= new RelayCommand(_ =>
        {
            var profile = new DataProfile { Extension = "csv", FirstRowHeader = true, FieldOpen = "\"", FieldClose = "\"", FieldSeparate = ",", EscapeCharacter = "\"" };
            _profilesEdited.Add(profile);
            ProfileSelected = profile;
        });

        public ICommand CommandDelete => _cmdDelete ??= new RelayCommand(_ => _profilesEdited.Remove(_profileSelected!), _ => _profileSelected != null);

        public ICommand CommandSave => _cmdSave ??= new RelayCommand(_ => Save());

        public void Save()
        {
            _profiles.Load(_profilesEdited.Where(profile => !string.IsNullOrWhiteSpace(profile.Extension)).Select(Copy).ToList());
        }

        private static DataProfile Copy(DataProfile profile)
        {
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
