/*
 * Groups the application-level and user-level option caches behind one container.
 */
namespace DataPlus.WPFGUI.WindowView.Options.Interface
{
    public interface ISettingsContainer
    {
        IOptionCache ApplicationSettings { get; }
        IOptionCache UserSettings { get; }
    }
}
