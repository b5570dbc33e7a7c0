using WelmeLio.Core.Settings;
using WelmeLio.Core.WPFGUI.FontManagment.Model;
using WelmeLio.Core.WPFGUI.SettingsSpecialised;
using System;
using System.Collections.Generic;

namespace DataPlus.WPFGUI.WindowView.Options.Common
{
  /// <summary>
  /// Backs the cache with a Setting tree. Plain values go through Setting.GetValue and SetValue.
  /// Types registered in the two maps, which is FontInfo here, are read and written by their own
  /// delegates.
  /// </summary>
  public class OptionCacheSetting : OptionCache
  {
    #region PRIVATE MEMBERS
    private readonly Setting _settingRoot;
    private readonly Dictionary<Type, Func<string, object>> _mapSpecialRead = new Dictionary<Type, Func<string, object>>();
    private readonly Dictionary<Type, Action<string, object>> _mapSpecialWrite = new Dictionary<Type, Action<string, object>>();
    #endregion
    #region CONSTRUCTION / DESTRUCTION
    public OptionCacheSetting(Setting settingRoot)
    {
      _settingRoot = settingRoot;

      // Both delegates capture _settingRoot, so font values live under the same root as the other
      // settings.
      _mapSpecialRead.Add(typeof(FontInfo), name => General.FontRead(_settingRoot, name));
      _mapSpecialWrite.Add(typeof(FontInfo), (name, value) => General.FontWrite(_settingRoot, name, value as FontInfo));
    }
    #endregion
    #region PROTECTED
    protected override T FetchValue<T>(string strPath, T objDefault)
    {
      return _settingRoot.GetValue(strPath, objDefault);
    }

    protected override T FetchValue<T>(string strPath, Func<T> funcDefault)
    {
      // Only types with a registered reader are handled here. Any other T returns default(T), and
      // for a reference type the base GetValue then falls back to funcDefault.
      if(_mapSpecialRead.TryGetValue(typeof(T), out Func<string, object> funcRead))
      {
        try
        {
          // If the reader throws or returns the wrong type, the exception is swallowed and the
          // default factory supplies the value.
          return (T)funcRead(strPath);
        }
        catch {}
        return funcDefault();
      }
      
      return default(T);
    }

    protected override bool StoreValue<T>(string strPath, T objValue)
    {
      bool bRet = false;
      // A null value has no runtime type, so the declared T is used instead. Otherwise the runtime
      // type must match a map key exactly, so a derived type falls through to SetValue.
      Type typeValue = Equals(objValue, default(T)) ? typeof(T) : objValue.GetType();
      if(_mapSpecialWrite.TryGetValue(typeValue, out Action<string, object> actWrite))
      {
        try
        {
          actWrite(strPath, objValue);
          bRet = true;
        }
        catch { }
        return bRet;
      }

      // bRet becomes true only if Setting invokes the callback.
      _settingRoot.SetValue(strPath, objValue, () => bRet = true);
      return bRet;
    }
    #endregion
  }
}
