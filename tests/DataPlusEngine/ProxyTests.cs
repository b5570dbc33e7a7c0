/*
 * Tests the proxy list in two ways. The first test edits proxies, saves and loads them through
 * AppEnvironmentService in a temporary user folder, exports and re-imports them, and merges an
 * update file. The second test builds two usage-rotated proxies over local ProxyListeners. It then
 * registers a stub internet service carrying a proxy manager in the application zone for one fill
 * run, and checks that the requests were split between the proxies.
 */
using System.IO;
using System.Linq;
using DataApp.Shared.Engine.Constant;
using DataPlus.Engine.Helper;
using DataPlus.Engine.Operation.Definition;
using DataPlus.Engine.ProxyEngine;
using DataPlus.Tests.DataPlusEngine.Support;
using DataPlus.Tests.Support;
using WelmeLio.ApplicationCore.Boot;
using WelmeLio.Core.Architecture.ZoneManager;
using WelmeLio.Core.WEB.Interface;
using WelmeLio.Core.WEB.ProxyManager.Constant;
using WelmeLio.Core.WEB.ProxyManager.Helper;
using WelmeLio.Core.WEB.ProxyManager.Interface;
using WelmeLio.Core.WEB.ProxyManager.Model;
using Xunit;

namespace DataPlus.Tests.DataPlusEngine
{
    [Collection(EngineCollection.Name)]
    public class ProxyTests
    {
        /// <summary>
        /// Stub internet service with no proxy config and a connection check that always reports
        /// false. The test sets ProxyManager before the run.
        /// </summary>
        private class InternetEnvironment : IInternetEnvironmentService
        {
            public ProxyConfig ProxyConfig => null;

            public IProxyManager ProxyManager { get; set; }

            public bool CheckConnection(out string message)
            {
                message = string.Empty;
                return false;
            }
        }

        [Fact]
        public void E5_Proxies_EditSaveLoadImportAndExport()
        {
            using (TempFolder temp = new TempFolder())
            {
                AppEnvironmentService environment = new AppEnvironmentService(Path.Combine(temp.Path, "user"));
                ProxyRecordCollection proxies = environment.LoadProxies();
                Assert.Empty(proxies);

                // AddNextName keeps the name while it is free, so the first record is plain
                // "Office".
                ProxyRecord first = proxies.AddNextName("Office");
                first.Location = "proxy.office.test";
                first.Port = 3128;
                first.UserName = "user";
                first.Password = "pass";
                first.RotationBasis = RotationType.Usage;
                first.RotationValue = 5;
                // A second "Office" becomes "Office 2".
                proxies.AddNextName("Office");
                // Inserts a copy of the first record at the front. Names compare without case, so
                // "office" and "office 2" are taken, and the copy becomes "office 3".
                ProxyRecord copy = proxies.InsertNextName(0, "office", first);
                Assert.Equal(new[] { "office 3", "Office", "Office 2" }, proxies.Select(proxy => proxy.Name));
                Assert.Equal("proxy.office.test", copy.Location);
                // Moving index 0 to 2 sends "office 3" to the end, and the ordinals are renumbered
                // 0, 1, 2.
                proxies.MoveItem(0, 2);
                Assert.Equal(new[] { "Office", "Office 2", "office 3" }, proxies.Select(proxy => proxy.Name));
                Assert.Equal(new[] { 0, 1, 2 }, proxies.Select(proxy => proxy.Ordinal));
                // "Office 2" has no Location, so it is not a valid proxy.
                Assert.Equal(new[] { "Office", "office 3" }, proxies.ValidProxies().Select(proxy => proxy.Name));
                Assert.True(proxies.HasChanged());
                // ResetChanged returns true because there were changes, then clears the flag.
                Assert.True(proxies.ResetChanged());
                Assert.False(proxies.HasChanged());

                environment.SaveProxies(proxies);
                string saved = File.ReadAllText(environment.Proxies_GetPath());
                // DisplayName and Ordinal are not stored in the saved file.
                Assert.DoesNotContain("DisplayName", saved);
                Assert.DoesNotContain("Ordinal", saved);
                ProxyRecordCollection loaded = environment.LoadProxies();
                // DisplayName is built as "Name [Location:Port]". The lookup by "OFFICE" finds
                // "Office" because names ignore case.
                Assert.Equal("Office [proxy.office.test:3128]", loaded["OFFICE"].DisplayName);
                environment.SaveProxies(loaded);
                // Saving an unchanged loaded list reproduces the same file byte for byte.
                Assert.Equal(saved, File.ReadAllText(environment.Proxies_GetPath()));

                string export = Path.Combine(temp.Path, "export.json");
                // Passing true writes indented JSON, as the "\n  {" check shows. The update file
                // below is written with false.
                ProxyRecordCollection.ToFile(loaded, export, true);
                Assert.Contains("\n  {", File.ReadAllText(export));
                ProxyRecordCollection edited = loaded.Clone();
                // RemoveInvalid drops "Office 2", which has no Location, leaving "Office" and
                // "office 3".
                edited.RemoveInvalid();
                foreach (ProxyRecord imported in ProxyRecordCollection.FromFile(export))
                    edited.AddNextName(imported.Name, imported);
                // Imported names are made unique. "Office" becomes "Office 2" because that name is
                // free again after removal. "Office 2" then becomes "Office 2 2", and "office 3"
                // becomes "office 3 2".
                Assert.Equal(new[] { "Office", "office 3", "Office 2", "Office 2 2", "office 3 2" }, edited.Select(proxy => proxy.Name));
                // SetFromCopy gives loaded its own copies (NotSame) and renumbers the ordinals, so
                // the fifth record has Ordinal 4.
                loaded.SetFromCopy(edited);
                Assert.Equal(5, loaded.Count);
                Assert.NotSame(edited[0], loaded[0]);
                Assert.Equal(4, loaded["office 3 2"].Ordinal);

                environment.SaveProxies(loaded);
                ProxyRecordCollection update = new ProxyRecordCollection();
                update.Add("Office 2").Location = "proxy.update.test";
                update.Add("Branch").Location = "proxy.branch.test";
                string updateFile = Path.Combine(temp.Path, "update.json");
                ProxyRecordCollection.ToFile(update, updateFile, false);
                // MergeUpdate updates the Location of the existing "Office 2" and appends the new
                // "Branch" at the end.
                ProxyRecordCollection merged = environment.LoadProxiesMerge(updateFile, ImportMergeMode.MergeUpdate);
                Assert.Equal(new[] { "Office", "office 3", "Office 2", "Office 2 2", "office 3 2", "Branch" }, merged.Select(proxy => proxy.Name));
                Assert.Equal("proxy.update.test", merged["Office 2"].Location);
                // Loading from disk gives the same list, so the merge has also been saved.
                Assert.Equal(merged.Select(proxy => proxy.DisplayName), environment.LoadProxies().Select(proxy => proxy.DisplayName));
            }
        }

        [Fact]
        public void E5_Proxies_RotateOverTheRequestsOfAFillRun()
        {
            using (ApiServer api = new ApiServer())
            using (ProxyListener proxyA = new ProxyListener())
            using (ProxyListener proxyB = new ProxyListener())
            using (TempFolder temp = new TempFolder())
            {
                ProxyRecordCollection proxies = new ProxyRecordCollection();
                foreach (ProxyListener listener in new[] { proxyA, proxyB })
                {
                    ProxyRecord record = proxies.AddNextName("Local");
                    record.Location = "127.0.0.1";
                    record.Port = listener.Port;
                    record.BypassLocal = false;
                    record.RotationBasis = RotationType.Usage;
                    record.RotationValue = 2;
                }
                // A record with no Location.
                proxies.Add("Unset");

                string source = Path.Combine(temp.Path, "in.csv");
                // Eight rows with empty Names, so all eight need a request.
                File.WriteAllText(source, "Id,Name\n" + string.Concat(Enumerable.Range(1, 8).Select(row => "r" + row + ",\n")));
                OperationDefinition_FillRemote definition = EngineHost.Define(source, Path.Combine(temp.Path, "out", "out.csv"), new[] { "Id", "Name" });
                definition.RequestUrlTemplate = api.BaseUrl + "json?id=<%Id%>";
                definition.ResultMap.Add("name");
                definition.ResultMap[0].ColumnName = "Name";

                InternetEnvironment internet = new InternetEnvironment();
                // The stub is registered in the shared application zone so the run can find its
                // proxy manager. The finally block registers null afterwards so later tests in the
                // collection do not pick it up.
                ZoneApplication.Current.Services.Register<IInternetEnvironmentService>(internet);
                try
                {
                    internet.ProxyManager = ProxyManagerFactory.CreateManager(proxies, internet.ProxyConfig);
                    EngineHost.Start(definition).WaitComplete();
                }
                finally
                {
                    ZoneApplication.Current.Services.Register<IInternetEnvironmentService>(null);
                }

                // With rotation every 2 uses, the 8 requests are expected to split 4 and 4 between
                // the listeners.
                Assert.Equal(4, proxyA.Requests.Count);
                Assert.Equal(4, proxyB.Requests.Count);
                // The sorted paths the proxies saw must equal the API's requests, so every request
                // went through a proxy.
                Assert.Equal(api.Requests.Select(request => request.PathAndQuery).OrderBy(path => path), proxyA.Requests.Concat(proxyB.Requests).OrderBy(path => path));
                // The backreference \1 makes each row's Name carry that row's own Id, e.g.
                // "r3,Name r3".
                Assert.All(File.ReadAllLines(Path.Combine(temp.Path, "out", "out.csv")).Skip(1), line => Assert.Matches("^(r\\d),Name \\1$", line));
                // The log names the second proxy by its display name once rotation switches to it.
                Assert.Contains("Proxy set to: 'Local 2 [127.0.0.1:" + proxyB.Port + "]'", File.ReadAllText(Path.Combine(temp.Path, "out\\out.log")));
            }
        }
    }
}
