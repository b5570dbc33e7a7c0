/*
 * Declares a path-keyed option store with typed reads that take a default, writes that report a
 * bool, save, clear and a change counter.
 */
using System;

namespace DataPlus.WPFGUI.WindowView.Options.Interface
{
    public interface IOptionCache
    {
        int ChangeCount { get; }

        T GetValue<T>(string strPath, T objDefault);
        T GetValue<T>(string strPath, Func<T> funcDefault);

        bool SetValue<T>(string strPath, T tValue);

        T GetValueDirect<T>(string strPath, T objDefault);

        void Save();
        void Clear();
    }
}
