/*
 * Applies the app's colour theme from user settings and lazily supplies a grid highlight scheme.
 * ApplyCurrentTheme reads the accent and colour mode, sets AccentName and DarkMode on the base
 * service, then passes the icon and colour resource paths to the base ApplyTheme.
 */
using DataApp.Shared.WPFGUI.Services;
using DataApp.Shared.WPFGUI.AppearanceManagement.Model;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Architecture.ZoneManager;

namespace DataPlus.WPFGUI.Services;

/* Carries the facilities associated with visual style */
public class DataPlusAppVisualService : DataGearAppVisualService
{
    #region Fields

    private GridSchemeHighlight? _gridSchemeHighlight;

    #endregion

    #region Properties

    public GridSchemeHighlight SchemeHighlight
    {
        get
        {
            // Created on first read and reused afterwards.
            if (_gridSchemeHighlight == null)
                _gridSchemeHighlight = GridSchemeHighlight.CreateSchema();

            return _gridSchemeHighlight;
        }
    }
    #endregion

    #region Service Methods

    public override void ApplyCurrentTheme()
    {
        IAppFacilitiesService        serFacilities        = ZoneApplication.Current.Services.Locate<IAppFacilitiesService>();

        // Falls back to the "Cobalt" accent when no theme is stored.
        base.AccentName = serFacilities.UserSettings.GetValue("Appearance/ColorTheme", "Cobalt");

        // A stored value matching no case leaves DarkMode unchanged.
        switch (serFacilities.UserSettings.GetValue("Appearance/ColorMode", WelmeLio.Core.WPFGUI.Visuals.Constant.ColorMode.Default))
        {
            case WelmeLio.Core.WPFGUI.Visuals.Constant.ColorMode.Default:
                // Default mode follows Windows: a light Windows theme gives light mode, otherwise
                // dark.
                base.DarkMode = !base.IsWindowsThemeLight();
                break;

            case WelmeLio.Core.WPFGUI.Visuals.Constant.ColorMode.Light:
                base.DarkMode = false;
                break;
            case WelmeLio.Core.WPFGUI.Visuals.Constant.ColorMode.Dark:
                base.DarkMode = true;
                break;
        }

        // Runs after AccentName and DarkMode are set; each path is a format pattern with a {0}
        // slot.
        base.ApplyTheme("{0}/ApplicationIcons.small.xaml",
                        "{0}/ApplicationIcons.large.xaml",
                        "{0}/DataEditIcons.small.xaml",
                        "{0}/DataEditIcons.large.xaml",
                        "{0}/DataJobIcons.small.xaml",
                        "{0}/DataJobIcons.large.xaml",
                        "{0}/DataToolsIcons.small.xaml",
                        "{0}/DataToolsIcons.large.xaml",
                        "{0}/SharedImages.small.xaml",
                        "{0}/SharedImages.large.xaml",
                        "{0}/SpecificColors.xaml");
    }
    #endregion
}
