/*
 * Tests the source preview actions end to end. One job mixing directory, Azure blob, HTTP and SQL
 * Server containers with file and table profiles is run through JobActions.FindSources, and the
 * listed items, descriptor types and container links are checked by each profile's external ID. A
 * second test shows a container that cannot be read returning a single error item rather than
 * failing the lookup. A third reads the first rows of a UTF-16 file through LoadBufferFileAction.
 * The tests expect the Azurite emulator and a server named sqlserver holding the queried database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Azure.Storage.Blobs;
using DataApp.Shared.Engine.Exchange.Source.Descriptor;
using DataApp.Shared.Engine.Exchange.Source.Instance.Container;
using DataApp.Shared.Engine.Exchange.Source.Interface;
using DataPlus.Tests.Support;
using DataStream.Engine.Actions.Preview;
using DataStream.Engine.Job;
using DataStream.Engine.Job.Constant;
using DataStream.Engine.Job.Rules.SourceContainer.Containers;
using DataStream.Engine.Job.Rules.SourceContainer.Shared;
using DataStream.Engine.Job.Rules.SourceProfile.Profiles;
using DataStream.Engine.Job.Rules.SourceProfile.Shared;
using WelmeLio.Core.Text.TextFile;
using Xunit;

namespace DataPlus.Tests.DataStreamEngine
{
    public class SourceActionTests
    {
        /// <summary>
        /// Links a profile to its container through ContainerID and sets the ExternalID that
        /// FindSources uses as its dictionary key, so each profile's items can be looked up by that
        /// name.
        /// </summary>
        private static void AddProfile(JobRules job, RuleProfile_Base profile, RuleSource_Base container, string externalID)
        {
            job.SourceProfiles.Add(profile);
            profile.ContainerID = container.ID;
            profile.ExternalID = externalID;
        }

        [Fact]
        public void S7_SourceActions_EachContainerKindMatchedByEachProfileKind()
        {
            using (TempFolder folder = new TempFolder())
            {
                // b.csv.gz sits in a subfolder, so it is only reachable because RecurseDirectory
                // is set on the directory rule below.
                foreach (string name in new[] { "a.csv", "sub/b.csv.gz", "c.htm", "d.json", "e.xml", "f.txt", "g.dat" })
                    folder.File(name);
                // A fresh container name per run keeps blobs from earlier runs out of the listing;
                // the "N" Guid format gives lowercase hex, which blob container names accept.
                BlobContainerClient blobs = new BlobContainerClient(JobActions.Azurite, "s7-" + Guid.NewGuid().ToString("N"));
                blobs.Create();
                // With DirectoryPath "in", other/four.json lies outside the listed folder and
                // three.xml fails the *.json filter, leaving one.json and two.json.
                foreach (string name in new[] { "in/one.json", "in/two.json", "in/three.xml", "other/four.json" })
                    blobs.UploadBlob(name, BinaryData.FromString("{}"));

                JobRules job = JobRules.CreateNew();
                RuleSource_Directory directory = new RuleSource_Directory { DirectoryPath = folder.Path, RecurseDirectory = true };
                RuleSource_AzureBlob azure = new RuleSource_AzureBlob { ConnectionString = JobActions.Azurite, ContainerName = blobs.Name, DirectoryPath = "in" };
                RuleSource_HTTPRequest web = new RuleSource_HTTPRequest { SourcePath = "http://localhost/site" };
                RuleSource_SQLServer sql = new RuleSource_SQLServer { ServerName = "sqlserver", DataBaseName = "dataplus", UserName = "postgres", UserPassword = JobActions.Password };
                foreach (RuleSource_Base container in new RuleSource_Base[] { directory, azure, web, sql })
                    job.SourceContainers.Add(container);
                // Two resources of different types; the HTML-table profile attached to this
                // container is expected to list only list.htm, not feed.xml.
                web.WebResources.Add(new WebResource { ResourceURL = "http://localhost/site/list.htm", FileType = SourceType.HTML });
                web.WebResources.Add(new WebResource { ResourceURL = "http://localhost/site/feed.xml", FileType = SourceType.XML });

                // With ProfilesEnabled the CSV items take their separator from TestEnvironment's
                // csv DataProfile, which the ';' assertion further down checks.
                RuleProfile_CSV csv = new RuleProfile_CSV { ProfilesEnabled = true };
                csv.TextFile.FileNameFilter = "*.csv";
                RuleProfile_HTMLTable html = new RuleProfile_HTMLTable { ElementIndex = 0 };
                html.TextFile.FileNameFilter = "*.htm";
                RuleProfile_JSON json = new RuleProfile_JSON { ElementName = "row" };
                json.TextFile.FileNameFilter = "*.json";
                RuleProfile_XML xml = new RuleProfile_XML { ElementName = "row" };
                // The "*" filter admits every file in the folder, yet the test expects the XML
                // profile to list only e.xml, so g.dat and the others are not offered to it.
                xml.TextFile.FileNameFilter = "*";
                RuleProfile_Token token = new RuleProfile_Token();
                token.TextFile.FileNameFilter = "*.txt";
                RuleProfile_JSON blobJson = new RuleProfile_JSON { ElementName = "row" };
                blobJson.TextFile.FileNameFilter = "*.json";
                // Picks the table by the attribute id="list" instead of by ElementIndex as the
                // folder's HTML profile does.
                RuleProfile_HTMLTable webHtml = new RuleProfile_HTMLTable { AttributeName = "id", AttributeValue = "list" };
                webHtml.TextFile.FileNameFilter = "*";
                RuleProfile_SQLTable tables = new RuleProfile_SQLTable();
                AddProfile(job, csv, directory, "CSV");
                AddProfile(job, html, directory, "HTML");
                AddProfile(job, json, directory, "JSON");
                AddProfile(job, xml, directory, "XML");
                AddProfile(job, token, directory, "TOKEN");
                AddProfile(job, blobJson, azure, "BLOBJSON");
                AddProfile(job, webHtml, web, "WEBHTML");
                AddProfile(job, tables, sql, "SQL");
                // Start_With "Cust" is expected to match both the Customers table and the
                // CustomerNames view.
                tables.Tables.Add(new TableMarker { TableName = "Cust", TableType = TableMarker.NameCompareType.Start_With });
                RuleProfile_SQLTable unnamed = new RuleProfile_SQLTable();
                AddProfile(job, unnamed, sql, "SQLUNNAMED");
                // A marker with no TableName; the test expects FindSourceProfilesAction to leave
                // this profile out entirely, because an empty item list would still have created
                // the SQLUNNAMED key.
                unnamed.Tables.Add(new TableMarker { TableType = TableMarker.NameCompareType.Start_With });
                // Never given a ContainerID, so it is not executable and belongs to no container
                // the lookup walks.
                RuleProfile_SQLTable uncontained = new RuleProfile_SQLTable();
                job.SourceProfiles.Add(uncontained);
                uncontained.Tables.Add(new TableMarker { TableName = "Orders" });
                Assert.False(uncontained.IsExecutable);

                // One executor serves every action call, and TestEnvironment supplies the csv data
                // profile.
                Dictionary<string, List<ISourceDescriptor>> items = JobActions.FindSources(job.CreateExecutor(new TestEnvironment()));

                // Items are compared as sorted Location+Name paths so listing order does not
                // matter; "a.csv" with no prefix shows Location is relative to the folder, and
                // Path.Combine in the expectation keeps the host's separator for "sub" and
                // "b.csv.gz".
                string Names(string profile) => string.Join(",", items[profile].Select(item => Path.Combine(item.Location, item.Name)).OrderBy(name => name));
                Assert.Equal("a.csv," + Path.Combine("sub", "b.csv.gz"), Names("CSV"));
                Assert.Equal("c.htm", Names("HTML"));
                Assert.Equal("d.json", Names("JSON"));
                Assert.Equal("e.xml", Names("XML"));
                Assert.Equal("f.txt", Names("TOKEN"));
                Assert.Equal("one.json,two.json", Names("BLOBJSON"));
                // The web item's Name is its full resource URL.
                Assert.Equal("http://localhost/site/list.htm", Assert.Single(items["WEBHTML"]).Name);
                // Location and Name are joined with "/" and sorted, giving one table and one view
                // whose names start with Cust.
                Assert.Equal("Table/public/Customers,View/public/CustomerNames", string.Join(",", items["SQL"].Select(item => item.Location + "/" + item.Name).OrderBy(name => name)));
                Assert.False(items.ContainsKey("SQLUNNAMED"));

                // Index 0 may be either CSV file; whichever comes first must be a
                // CSVSourceDescriptor whose separator is the ';' from TestEnvironment rather than
                // a comma.
                CSVSourceDescriptor csvItem = Assert.IsType<CSVSourceDescriptor>(items["CSV"][0]);
                Assert.Equal(';', csvItem.Instance.Tokens.FieldSeparate);
                Assert.Equal(folder.Path, Assert.IsType<DirectorySourceContainer>(csvItem.Container).Location);
                // ContainerID leads each runtime container back to the rule it was made from.
                Assert.Equal(directory.ID, csvItem.Container.ContainerID);
                Assert.Equal(azure.ID, Assert.IsType<AzureBlobSourceContainer>(items["BLOBJSON"][0].Container).ContainerID);
                Assert.IsType<HTMLSourceDescriptor>(items["WEBHTML"][0]);
                Assert.Equal("dataplus", Assert.IsType<SQLSourceDescriptor>(items["SQL"][0]).Container.DataBaseName);
            }
        }

        /// <summary>
        /// Database "missing" cannot be opened, yet FindSources still returns; the profile's entry
        /// holds exactly one ErrorSourceDescriptor whose message names the database and whose
        /// container points back to the rule.
        /// </summary>
        [Fact]
        public void S7_SourceActions_UnreadableContainerGivesAnErrorItem()
        {
            JobRules job = JobRules.CreateNew();
            RuleSource_SQLServer sql = new RuleSource_SQLServer { ServerName = "sqlserver", DataBaseName = "missing", UserName = "postgres", UserPassword = JobActions.Password };
            job.SourceContainers.Add(sql);
            RuleProfile_SQLTable tables = new RuleProfile_SQLTable();
            AddProfile(job, tables, sql, "SQL");
            tables.Tables.Add(new TableMarker { TableName = "Customers" });

            ErrorSourceDescriptor error = Assert.IsType<ErrorSourceDescriptor>(Assert.Single(JobActions.FindSources(job.CreateExecutor(new TestEnvironment()))["SQL"]));

            Assert.Contains("missing", error.Error.Message);
            Assert.Equal(sql.ID, error.Container.ContainerID);
        }

        [Fact]
        public void S7_SourceActions_LoadBufferFileReadsFirstLinesInTheDetectedEncoding()
        {
            using (TempFolder folder = new TempFolder())
            {
                string file = Path.Combine(folder.Path, "wide.csv");
                // UnicodeEncoding(false, true) writes little-endian UTF-16 with a byte order mark,
                // which DetectEncoding is expected to report as Unicode.
                File.WriteAllText(file, "h1,h2\nä,1\nö,2\nü,3\n", new UnicodeEncoding(false, true));

                // RowCount 3 of the four lines: the header and the first two data lines come back,
                // the ü line does not.
                LoadBufferFileResult result = ActionRunner.Run<LoadBufferFileAction, LoadBufferFileParams, LoadBufferFileResult>(
                    new LoadBufferFileParams { FileName = file, DetectEncoding = true, RowCount = 3 });

                Assert.Equal(TextFileEncoding.EncodingSupported.Unicode, result.FileEncoding);
                // Lines are rejoined with Environment.NewLine although the file uses "\n", and the
                // third line also ends with one.
                Assert.Equal("h1,h2" + Environment.NewLine + "ä,1" + Environment.NewLine + "ö,2" + Environment.NewLine, result.FileText);
            }
        }
    }
}
