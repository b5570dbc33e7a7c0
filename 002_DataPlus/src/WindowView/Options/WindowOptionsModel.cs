using DataPlus.WPFGUI.WindowView.Options.Common;
using DataPlus.WPFGUI.WindowView.Options.Interface;
using DataPlus.WPFGUI.WindowView.Options.Pages;
using DataPlus.WPFGUI.WindowView.Options.Pages.Shared;
using WelmeLio.ApplicationCore.WPF.ViewModel;

namespace DataPlus.WPFGUI.WindowView.Options
{
    /// <summary>
    /// View model for the options window.
    /// </summary>
    public class WindowOptionsModel : BaseWindowViewModel, ISettingsContainer
    {
        /// <summary>
        /// One cache per settings store: application-wide and per user.
        /// </summary>
        private readonly OptionCacheSetting _applicationSettings;
        private readonly OptionCacheSetting _userSettings;
        private readonly List<OptionPageBase> _pages;
        private OptionPageBase _pageSelected;

        public WindowOptionsModel()
        {
            _applicationSettings = new OptionCacheSetting(AppFacilities.AppSettings);
            _userSettings = new OptionCacheSetting(AppFacilities.UserSettings);

            // Each page reads and writes through this container; all pages open here and close in
            // DisposeObject.
            _pages = new List<OptionPageBase> { new OptionPageFormatModel(this), new OptionPageNetworkModel(this) };
            foreach (var page in _pages)
                page.PageOpen();

            // The first page is selected from the start, so PageSelected is never null initially.
            _pageSelected = _pages[0];
        }

        protected override void DisposeObject()
        {
            foreach (var page in _pages)
                page.PageClose();

            base.DisposeObject();
        }

        public IOptionCache ApplicationSettings => _applicationSettings;

        public IOptionCache UserSettings => _userSettings;

        public IEnumerable<OptionPageBase> Pages => _pages;

        public OptionPageBase PageSelected
        {
            get => _pageSelected;
            set => SetAndNotify(ref _pageSelected, value);
        }

        /// <summary>
        /// stores the changed values in the settings
        /// </summary>
        public void Save()
        {
            // Settings reach the stores only here; disposing without Save discards the cached
            // changes.
            _applicationSettings.Save();
            _userSettings.Save();
        }
    }
}
