// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Collections.ObjectModel;
using WelmeLio.Core.MVVM.ViewModel;
using WelmeLio.Core.Settings;
using WelmeLio.Core.WPFGUI.Common;
using WelmeLio.Core.WPFGUI.FontManagment.Model;

namespace WelmeLio.Core.WPFGUI.Common
{
    /// <summary>
    /// Recently used files, most recent first, at most the given number.
    /// </summary>
    public class MRUFileCollection : ObservableCollection<string>
    {
        private readonly int _maxEntries;

        public MRUFileCollection(int maxEntries)
        {
            _maxEntries = MRUConstants.CleanMaxRecentEntries(maxEntries);
        }

        /// <summary>
        /// puts the file first
        /// </summary>
        public new void Add(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || (Count > 0 && string.Equals(this[0], fileName, StringComparison.OrdinalIgnoreCase)))
                return;

            for (int index = Count - 1; index >= 0; index--)
            {
                if (string.Equals(this[index], fileName, StringComparison.OrdinalIgnoreCase))
                    RemoveAt(index);
            }

            Insert(0, fileName);
            while (Count > _maxEntries)
                RemoveAt(Count - 1);
        }
    }

    public static class MRUConstants
    {
        public static int CleanMaxRecentEntries(int maxEntries)
        {
            return Math.Clamp(maxEntries, 1, 50);
        }
    }
}

namespace WelmeLio.Core.WPFGUI.FontManagment.Model
{
    /// <summary>
    /// A font: family and size in points.
    /// </summary>
    public class FontInfo
    {
        public string FamilyName { get; set; } = "Segoe UI";

        public double SizePoints { get; set; } = 11;
    }
}

namespace WelmeLio.Core.WPFGUI.SettingsSpecialised
{
    /// <summary>
    /// Reads and writes file lists and fonts in settings.
    /// </summary>
    public static class General
    {
        public static void FileListRead(Setting setting, string key, MRUFileCollection files)
        {
            int count = setting.GetValue(key + "/Count", 0);
            for (int index = count - 1; index >= 0; index--)
                files.Add(setting.GetValue(key + "/MRU" + index, string.Empty));
        }

        public static void FileListWrite(Setting setting, string key, string prefix, MRUFileCollection files)
        {
            setting[key + "/Count"] = files.Count;
            for (int index = 0; index < files.Count; index++)
                setting[key + "/" + prefix + index] = files[index];
        }

        public static FontInfo FontRead(Setting setting, string name)
        {
            FontInfo font = new FontInfo();
            font.FamilyName = setting.GetValue(name + "/Family", font.FamilyName);
            font.SizePoints = setting.GetValue(name + "/Size", font.SizePoints);
            return font;
        }

        public static void FontWrite(Setting setting, string name, FontInfo font)
        {
            setting[name + "/Family"] = font.FamilyName;
            setting[name + "/Size"] = font.SizePoints;
        }
    }
}

namespace WelmeLio.Core.WPFGUI.AttachedProperties.Interfaces
{
    /// <summary>
    /// A view that holds its own view model.
    /// </summary>
    public interface IViewModelContainer
    {
        BaseViewModel LocalViewModel { get; }
    }
}
