/*
 * Keeps option values in memory, keyed by path with case ignored, and leaves the actual reading
 * and writing to subclasses through FetchValue and StoreValue. Both GetValue overloads look in the
 * cache first. On a miss they fetch, then fall back to the default, and cache whatever they
 * return. SetValue changes only the cache and counts real changes. Save then passes every cached
 * entry to StoreValue and resets the count. Clear drops all entries without storing them.
 * GetValueDirect skips the cache in both directions.
 */
using DataPlus.WPFGUI.WindowView.Options.Interface;
using WelmeLio.Core.Settings;
using WelmeLio.Core.WPFGUI.FontManagment.Model;
using WelmeLio.Core.WPFGUI.SettingsSpecialised;
using System;
using System.Collections.Generic;

namespace DataPlus.WPFGUI.WindowView.Options.Common
{
  public abstract class OptionCache : IOptionCache
  {
    #region PRIVATE MEMBERS
    /// <summary>
    /// Keys ignore case, so "Proxy/Port" and "proxy/port" share one entry.
    /// </summary>
    private readonly Dictionary<string, object> _dictionaryCache = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
    private int _intChangeCount;
    #endregion
    #region CONSTRUCTION / DESTRUCTION
    protected OptionCache()
    {
    }
    #endregion
    #region INTERFACE_IOptionCache
    public int ChangeCount => _intChangeCount;

    public T GetValue<T>(string strPath, T objDefault)
    {
      // A cached value of another type counts as a miss, so it is fetched again and then
      // overwritten.
      if(_dictionaryCache.TryGetValue(strPath, out object objTmp) && objTmp is T objReal)
      {
        return objReal;
      }

      objTmp = FetchValue(strPath, objDefault);
      // The pattern fails when the fetched value is null, because FetchValue already returns T. A
      // null fetch therefore falls through to the default.
      if(objTmp is T objReal2)
      {
        _dictionaryCache[strPath] = objTmp;
        return objReal2;
      }

      // Caching the default means later reads of this path never fetch again until Clear.
      _dictionaryCache[strPath] = objDefault;
      return objDefault;
    }

    public T GetValue<T>(string strPath, Func<T> funcDefault)
    {
      if(_dictionaryCache.TryGetValue(strPath, out object objTmp) && objTmp is T objReal)
      {
        return objReal;
      }

      objTmp = FetchValue(strPath, funcDefault);
      if(objTmp is T objReal2)
      {
        _dictionaryCache[strPath] = objTmp;
        return objReal2;
      }

      // The factory runs only when the fetch gave no usable T, and its result is cached like a
      // fetched value.
      objTmp = funcDefault();
      _dictionaryCache[strPath] = objTmp;
      return (T)objTmp;
    }

    public bool SetValue<T>(string strPath, T tValue)
    {
      // Equals(object, object) compares by value. Writing the same value again returns false and
      // leaves ChangeCount unchanged, so callers can raise notifications only on a real change.
      if(_dictionaryCache.TryGetValue(strPath, out object objTmp) && Equals(objTmp,tValue))
      {
        return false;
      }

      _dictionaryCache[strPath] = tValue;
      _intChangeCount++;
      return true;
    }

    /// <summary>
    /// The result is not cached, so repeated calls fetch every time.
    /// </summary>
    public T GetValueDirect<T>(string strPath, T objDefault)
    {
      object objTmp = FetchValue(strPath, objDefault);
      if(objTmp is T objReal)
      {
        return objReal;
      }
      return objDefault;
    }

    /// <summary>
    /// Stores all cached values.
    /// </summary>
    public void Save()
    {
      // Every cached entry is stored, including values that were only read or defaulted. The bool
      // returned by StoreValue is ignored.
      foreach(KeyValuePair<string, object> prs in _dictionaryCache)
      {
        StoreValue(prs.Key, prs.Value);
      }
      _intChangeCount =0;
    }

    /// <summary>
    /// Clears all cached values.
    /// </summary>
    public void Clear()
    {
      _dictionaryCache.Clear();
      _intChangeCount = 0;
    }
    #endregion
    #region PROTECTED METHODS
    protected abstract T FetchValue<T>(string strPath, T objDefault);
    protected abstract T FetchValue<T>(string strPath, Func<T> funcDefault);
    protected abstract bool StoreValue<T>(string strPath, T objValue);
    #endregion
  }
}
