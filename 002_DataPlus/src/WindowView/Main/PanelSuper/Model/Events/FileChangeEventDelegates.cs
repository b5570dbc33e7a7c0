/*
 * Declares handler signatures for file store changes and for file changes raised by a
 * StoreTreeRoot.
 */
namespace DataPlus.WPFGUI.WindowView.Main.PanelSuper.Model.Events
{
    public delegate void FileStoreChangeEventDelegate(object sender, FileStoreChangeEventArgs fcaInfo);

    public delegate void FileChangeEventDelegate(StoreTreeRoot sender, FileChangeEventArgs args);
}
