/*
 * Backs the options page for file defaults. Encoding, cell separator, line separator and the
 * extra-line flag are read and written through ApplicationSettings. Maximum cell size and
 * recent-file count go through UserSettings. Each getter reads through the container on every
 * access, so values already held in the cache come back from the cache. Setters of the
 * ApplicationSettings properties raise PropertyChanged only when SetValue reports a real change.
 * The UserSettings setters first pass the value through a cleaning helper and raise no
 * notification. Two ListEntryCollections hold the drop-down choices and are filled through the
 * factories given to them.
 */
using DataApp.Shared.WPFGUI.Helper;
using DataPlus.WPFGUI.WindowView.Options.Interface;
using DataPlus.WPFGUI.WindowView.Options.Pages.Shared;
using WelmeLio.Core.Text.Common;
using WelmeLio.Core.Text.Constant;
using static WelmeLio.Core.Text.Extensions.LineBreak;
using static WelmeLio.Core.Text.TextFile.TextFileEncoding;
using WelmeLio.Core.WPFGUI.Common;

namespace DataPlus.WPFGUI.WindowView.Options.Pages
{
  public class OptionPageFormatModel : OptionPageBase
  {
    #region PRIVATE MEMBERS
    private readonly ListEntryCollection<EncodingSupported> _listEndodings;
    private readonly ListEntryCollection<Format> _listLineSeperators;
    #endregion
    #region CONSTRUCTION / DESTRUCTION
    public OptionPageFormatModel(ISettingsContainer settingsContainer)
      : base(settingsContainer)
    {
      // Each list gets a factory rather than its items, and the encoding factory passes false to
      // GetTextFileEncoding.
      _listEndodings = new ListEntryCollection<EncodingSupported>(() => DropDownLists.GetTextFileEncoding(false));
      _listLineSeperators = new ListEntryCollection<Format>(DropDownLists.GetLineSeperators);
    }
    #endregion
    #region INTERFACE_ICanOpenClose
    protected internal override void PageOpen()
    {
    }

    /// <summary>
    /// The base call drops the settings container, so the property getters cannot be used after
    /// this.
    /// </summary>
    protected internal override void PageClose()
    {
      base.PageClose();
    }
    #endregion
    #region INTERFACE_IOptionPageBase
    public override string Title => "File/Format Settings";
    #endregion
    #region PUBLIC PROPERTY / COMMAND
    public EncodingSupported Encoding
    {
      get => SettingsContainer.ApplicationSettings.GetValue("Defaults/Encoding", EncodingSupported.Unicode);
      set {
        // SetValue returns false when the stored value is equal, so re-selecting the current
        // encoding raises nothing.
        if(SettingsContainer.ApplicationSettings.SetValue("Defaults/Encoding", value))
        {
          RaisePropertyChanged();
        }
      }
    }

    /// <summary>
    /// Shares the Format type and the CRLF default with LineSeperator, but is kept under its own
    /// settings path.
    /// </summary>
    public Format CellSeperator
    {
      get => SettingsContainer.ApplicationSettings.GetValue("Defaults/CellSeperator", Format.CRLF);
      set {
        if(SettingsContainer.ApplicationSettings.SetValue("Defaults/CellSeperator", value))
        {
          RaisePropertyChanged();
        }
      }
    }

    public Format LineSeperator
    {
      get => SettingsContainer.ApplicationSettings.GetValue("Defaults/LineSeperator", Format.CRLF);
      set {
        if(SettingsContainer.ApplicationSettings.SetValue("Defaults/LineSeperator", value))
        {
          RaisePropertyChanged();
        }
      }
    }

    public bool AppendExtraLine
    {
      get => SettingsContainer.ApplicationSettings.GetValue("Defaults/AppendExtraLine", false);
      set {
        if(SettingsContainer.ApplicationSettings.SetValue("Defaults/AppendExtraLine", value))
        {
          RaisePropertyChanged();
        }
      }
    }

    public int MaxCellSize
    {
      get => SettingsContainer.UserSettings.GetValue("File/MaxCellSize", 128);
      set {
        // The value is cleaned by CleanMaxCellSize before storing. No PropertyChanged is raised,
        // so a bound view shows the cleaned value only after it reads the property again.
        value = ParserConstants.CleanMaxCellSize(value);
        SettingsContainer.UserSettings.SetValue("File/MaxCellSize", value);
      }
    }

    public int MaxRecentFiles
    {
      get => SettingsContainer.UserSettings.GetValue("File/MaxRecentFiles", 10);
      set {
        // The same pattern applies with CleanMaxRecentEntries: the value is cleaned before storing
        // and no notification is raised.
        value = MRUConstants.CleanMaxRecentEntries(value);
        SettingsContainer.UserSettings.SetValue("File/MaxRecentFiles", value);
      }
    }

    public ListEntryCollection<EncodingSupported> EncodingsSupported => _listEndodings;

    /// <summary>
    /// Constant true, so encoding selection is always enabled on this page.
    /// </summary>
    public bool EnableEncodings => true;

    public ListEntryCollection<Format> LineSeperators => _listLineSeperators;
    #endregion
  }
}
