/*
 * Common base for the editor's side panels: holds the title that subclasses set in their
 * constructors and notifies bindings when it changes.
 */
using WelmeLio.Core.Common;

namespace DataPlus.WPFGUI.WindowView.ProxyConfigEdit.View
{
    public class ProxyEntry_BaseModel : NotificationObject
    {
        private string _strPanelTitle;

        public ProxyEntry_BaseModel()
        {
        }

        public string Title
        {
            get { return _strPanelTitle; }
            protected set
            { SetAndNotify(ref _strPanelTitle, value); }
        }
    }
}
