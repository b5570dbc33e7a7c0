// Stand-in for the DataApp.Shared library, which is not available: only the members this project calls.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DataApp.Shared.Engine.FormatList;
using WelmeLio.ApplicationCore.Boot.Interfaces;
using WelmeLio.Core.Collections;
using WelmeLio.Core.Text.Serialisation.JSON;
using WelmeLio.Core.Text.Serialisation.JSON.Output;

namespace DataApp.Shared.Engine.FormatList
{
    /// <summary>
    /// The data profiles: how files of each extension are read.
    /// </summary>
    public class DataProfileCollection : SyncableIndexedNotify<DataProfile>
    {
    }
}

namespace DataApp.Shared.Engine.Helper
{
    /// <summary>
    /// Keeps the data profiles in "Common/DataProfiles.json" under the user data folder.
    /// </summary>
    public static class DataProfileHelperLocal
    {
        public static DataProfileCollection LoadProfiles(IAppEnvironmentService appEnvironment)
        {
            DataProfileCollection profiles = new DataProfileCollection();
            string fileName = ProfilesPath(appEnvironment);

            if (File.Exists(fileName))
            {
                try
                {
                    using (TextReader reader = new StreamReader(fileName, Encoding.UTF8))
                        profiles.Load(JSON.DecodeFrom<List<DataProfile>>(reader).Where(profile => !string.IsNullOrEmpty(profile.Extension)));
                }
                catch
                {
                }
            }

            return profiles;
        }

        public static void SaveProfiles(IAppEnvironmentService appEnvironment, DataProfileCollection profiles)
        {
            try
            {
                using (TextWriter writer = new StreamWriter(ProfilesPath(appEnvironment), false, Encoding.UTF8))
                    JSON.EncodeToFormated(profiles.ToList(), writer, new OutputOptions() { UseExtensions = false });
            }
            catch
            {
            }
        }

        private static string ProfilesPath(IAppEnvironmentService appEnvironment)
        {
            string folder = Path.Combine(appEnvironment.UserDataPath, "Common");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, "DataProfiles.json");
        }
    }
}
