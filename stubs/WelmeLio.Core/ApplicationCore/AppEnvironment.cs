// Stand-in for the WelmeLio.ApplicationCore library, which is not available: only the members this project calls.
using System;
using WelmeLio.ApplicationCore.Boot.Interfaces;

namespace WelmeLio.ApplicationCore.Boot.Interfaces
{
    /// <summary>
    /// Where the application keeps its files.
    /// </summary>
    public interface IAppEnvironmentService
    {
        /// <summary>
        /// the folder of the user's data
        /// </summary>
        string UserDataPath { get; }

        /// <summary>
        /// frees the memory of large temporary allocations
        /// </summary>
        void StartMemoryCleanup();
    }
}

namespace WelmeLio.ApplicationCore.Boot
{
    /// <summary>
    /// The environment service of the stand-in: the user data folder it is given.
    /// </summary>
    public class AppEnvironmentService : IAppEnvironmentService
    {
        public AppEnvironmentService(string userDataPath)
        {
            UserDataPath = userDataPath;
        }

        public string UserDataPath { get; }

        public void StartMemoryCleanup()
        {
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Optimized, false);
        }
    }
}
