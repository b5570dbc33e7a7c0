namespace DataPlus.WPFGUI.WindowView.ProxyConfigEdit.View
{
    /// <summary>
    /// View for the Proxy Entries guide
    /// </summary>
    public class ProxyEntry_HomeModel: ProxyEntry_BaseModel
    {
        public ProxyEntry_HomeModel()
        {
            // This panel's title is fixed once, at construction.
            Title = "Guide";
        }
    }
}
