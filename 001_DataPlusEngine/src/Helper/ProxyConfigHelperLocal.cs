/*
 * Loads, merges and saves the user's proxy list as a JSON file in the Common folder under the user
 * data path. Every entry point swallows file and parse exceptions: loading falls back to an empty
 * collection, merging falls back to what is already stored, and saving just gives up. A merge
 * writes its result back to the stored file before returning it.
 */
using DataPlus.Engine.ProxyEngine;

using WelmeLio.ApplicationCore.Boot.Interfaces;

namespace DataPlus.Engine.Helper
{
    public static class ProxyConfigHelperLocal
    {
        public static ProxyRecordCollection LoadProxies(this IAppEnvironmentService appEnvironment)
        {
            ProxyRecordCollection dataProxies = null;

            try
            {
                string fileName = appEnvironment.Proxies_GetPath();

                if (System.IO.File.Exists(fileName))
                {
                    dataProxies = ProxyRecordCollection.FromFile(fileName);
                }
            }
            catch
            {
            }

            // A missing or unreadable file gives an empty collection whose change count is reset,
            // so it does not report as changed.
            if (dataProxies == null)
            {
                dataProxies = new ProxyRecordCollection();
                dataProxies.ResetChanged();
            }

            return dataProxies;
        }

        public static ProxyRecordCollection LoadProxiesMerge(this IAppEnvironmentService appEnvironment, string updateFileName, DataApp.Shared.Engine.Constant.ImportMergeMode mergeMode)
        {
            string destFileName = appEnvironment.Proxies_GetPath();

            ProxyRecordCollection dataLoad = null;
            ProxyRecordCollection dataMerge = null;

            try
            {
                if (System.IO.File.Exists(updateFileName))
                {
                    dataMerge = ProxyRecordCollection.FromFile(updateFileName);
                }

                // Replace takes the update file as the whole result, and MergeUpdate starts from
                // the stored file. Any other mode leaves dataLoad null, so the update records are
                // copied into a fresh collection.
                switch (mergeMode)
                {
                    case DataApp.Shared.Engine.Constant.ImportMergeMode.Replace:
                        dataLoad = dataMerge;
                        dataMerge = null;
                        break;
                    case DataApp.Shared.Engine.Constant.ImportMergeMode.MergeUpdate:
                        if (System.IO.File.Exists(destFileName))
                        {
                            dataLoad = ProxyRecordCollection.FromFile(destFileName);
                        }
                        break;
                }

                if (dataMerge != null)
                {
                    dataLoad ??= new ProxyRecordCollection();

                    foreach (ProxyRecord proxyMerge in dataMerge)
                    {
                        // Matches by name, ignoring case. For example, stored [A, B] merged with
                        // [b, C] becomes [A, b, C]: b takes B's position and C is appended. Each
                        // record is copied through the ProxyRecord constructor, which trims the
                        // name and clamps the port.
                        int index = dataLoad.IndexOf(dataLoad[proxyMerge.Name]);

                        if (index != -1)
                        {
                            dataLoad.RemoveAt(index);
                        }

                        dataLoad.Insert(index != -1 ? index : dataLoad.Count, new ProxyRecord(proxyMerge));
                    }
                }

                if (dataLoad != null)
                {
                    ProxyRecordCollection.ToFile(dataLoad, destFileName, false);
                }
            }
            catch
            {
            }

            // Reached when Replace finds no update file, or when an exception came before dataLoad
            // was set; the stored file is then reloaded unchanged.
            if (dataLoad == null)
            {
                dataLoad = LoadProxies(appEnvironment);
            }

            return dataLoad;
        }

        public static void SaveProxies(this IAppEnvironmentService appEnvironment, ProxyRecordCollection dataProxies)
        {
            try
            {
                ProxyRecordCollection.ToFile(dataProxies, appEnvironment.Proxies_GetPath(), false);
            }
            catch
            {
            }
        }

        public static string Proxies_GetPath(this IAppEnvironmentService appEnvironment)
        {
            // Creates the Common folder on every call, so callers can write the file without
            // checking that the folder exists.
            string strPath = appEnvironment.UserDataPath + @"\Common";

            System.IO.Directory.CreateDirectory(strPath);

            return strPath + @"\Proxies.json";
        }
    }
}
