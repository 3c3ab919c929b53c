/*
 * Tests connecting and the remote client over WCF on loopback. The server interface's Connect and
 * Disconnect fill and clear the shared context and the connected flags of the configured hosts. A
 * cluster service listening at the base port plus five can redirect a connection to a copy of the
 * host. The remote client sends data, security, procedure and message calls over one channel, and
 * it caches dictionaries, elements and security settings per database. RemoteHost finds ports by
 * briefly binding listeners, Serve opens the service on a host, and each using block shuts that
 * service down again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.ServiceModel;
using System.Xml.Serialization;
using BEng.WCF_ImplementsSender;
using BoardBaseClasses;
using BoardCommunicationLayer;
using BoardServiceContract;
using BoardSharedStructures;
using BoardSharedStructures.Security;
using BoardUtilities;
using KeyFileController;
using Procedures;
using Procedures.Action;
using Xunit;
using static BoardServerInterface.Tests.TestDatabase;
using BSI = BoardServerInterface.BoardServerInterface;

namespace BoardServerInterface.Tests
{
    /// <summary>
    /// Connecting the context and the remote client over WCF against the IBoardService
    /// stand-in hosted on 127.0.0.1.
    /// </summary>
    public class ConnectionTests
    {
        /// <summary>
        /// xUnit builds an instance per test, so each test starts with a new client licence in the
        /// shared context.
        /// </summary>
        public ConnectionTests()
        {
            BoardContext.Current.ClientLicense = new ClientLicenseInfo();
        }

        /// <summary>
        /// A remote host on 127.0.0.1 at a free base port whose cluster port (base + 5) is free too.
        /// </summary>
        private static HostDescription RemoteHost()
        {
            // Binding to port 0 lets the system pick a free port, which is released at once before
            // base + 5 is tried. If that bind fails, including when base + 5 passes the last port,
            // the loop starts over.
            while (true)
            {
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                try
                {
                    var cluster = new TcpListener(IPAddress.Loopback, port + 5);
                    cluster.Start();
                    cluster.Stop();
                    return new HostDescription { Host = "127.0.0.1", BasePort = port, IsRemoteHost = true };
                }
                catch (Exception)
                {
                    // Taken, or past the last port: try another.
                }
            }
        }

        private static ServiceHost Serve(HostDescription host)
        {
            // Opens the service implementation at the host's address. The returned ServiceHost is
            // disposed by the caller's using block, which stops the service.
            return RemoteChannelUtils<IBoardService>.Open(new BoardService(), host);
        }

        [Fact]
        public void ConnectFillsTheContextAndDisconnectMarksEveryHost()
        {
            Create("ConnectDb");
            HostDescription host = RemoteHost();
            // This second host starts marked connected, although nothing uses it, so the test can
            // show that Disconnect clears it too.
            var other = new HostDescription { IsConnected = true };
            ClientSettings.Default.Hosts.AddRange(new[] { host, other });
            try
            {
                // Nothing answers at the cluster port: the host is used as configured.
                BSI.FolderProfileStatusSave(true);
                // Connect picks up the folder-profile setting saved just before, and sets the
                // selected host, its connected flag, the databases, the server culture and the
                // machine cookie.
                ConnectResponse first = BSI.Connect(false, host);
                Assert.True(BoardContext.Current.IsSecurityFolderProfileEnabled);
                Guid session = BoardContext.Current.SessionID;
                Assert.Same(host, BoardContext.Current.SelectedHost);
                Assert.True(host.IsConnected);
                Assert.False(BoardContext.Current.RedirectedConnection);
                Assert.Contains("ConnectDb", BoardContext.Current.AvailableDatabases);
                Assert.Equal(CultureInfo.CurrentCulture.Name, BoardContext.Current.ServerCultureInfo);
                Assert.False(string.IsNullOrEmpty(first.MachineCookie));
                Assert.Equal(first.MachineCookie, BoardContext.Current.MachineCookie);

                // Passing the cookie back keeps it, while each connect produces a new session ID.
                ConnectResponse second = BSI.Connect(first.MachineCookie, false, host);
                Assert.Equal(first.MachineCookie, second.MachineCookie);
                Assert.NotEqual(session, BoardContext.Current.SessionID);

                // Disconnect clears IsConnected on every configured host, not only on the selected
                // one.
                BSI.Disconnect();
                Assert.False(host.IsConnected);
                Assert.False(other.IsConnected);

                // That session is over, so the engine refuses a second disconnect: the hosts are
                // marked all the same.
                host.IsConnected = other.IsConnected = true;
                BSI.Disconnect();
                Assert.False(host.IsConnected);
                Assert.False(other.IsConnected);
            }
            finally
            {
                // The settings are global, so the host list is emptied whatever the outcome.
                ClientSettings.Default.Hosts.Clear();
            }
        }

        [Fact]
        public void ClusterRedirectsTheConnectionToACloneOfTheHost()
        {
            HostDescription host = RemoteHost();
            // The cluster service answers at base + 5 with another address, port and node name.
            // Connect then selects a new host description with those values and leaves the
            // configured host unchanged and not connected.
            var cluster = new ClusterService { Address = "localhost", Port = host.BasePort + 1, SlaveName = "node-2" };
            using (RemoteChannelUtils<IClusterService>.Open(cluster, new HostDescription { Host = host.Host, BasePort = host.BasePort + 5 }))
            {
                BSI.Connect(false, host);
                HostDescription selected = BoardContext.Current.SelectedHost;
                Assert.NotSame(host, selected);
                Assert.Equal("localhost", selected.Host);
                Assert.Equal(host.BasePort + 1, selected.BasePort);
                Assert.True(selected.IsConnected);
                Assert.Equal("127.0.0.1", host.Host);
                Assert.False(host.IsConnected);
                Assert.True(BoardContext.Current.RedirectedConnection);
                Assert.Equal("node-2", BoardContext.Current.RedirectedHostName);

                // Without a node name, the connection is still marked redirected, and the stored
                // name becomes empty rather than null.
                cluster.SlaveName = null;
                BSI.Connect(false, host);
                Assert.True(BoardContext.Current.RedirectedConnection);
                Assert.Equal(string.Empty, BoardContext.Current.RedirectedHostName);
            }
        }

        [Fact]
        public void LocalHostConnectFailsOnTheLicenceAndKeepsTheContext()
        {
            // Both values are set beforehand so the test can show that a refused local connect
            // leaves the cookie and session untouched. The refusal wraps an
            // InvalidOperationException.
            BoardContext.Current.MachineCookie = "kept";
            Guid session = BoardContext.Current.SessionID = Guid.NewGuid();
            var local = new HostDescription { Host = "127.0.0.1" };

            var refused = Assert.Throws<BoardClientException>(() => BSI.Connect("other", false, local));
            Assert.IsType<InvalidOperationException>(refused.InnerException);
            Assert.Equal("kept", BoardContext.Current.MachineCookie);
            Assert.Equal(session, BoardContext.Current.SessionID);
            Assert.False(local.IsConnected);
        }

        [Fact]
        public void RemoteClientCallsReachTheEngineOverWcf()
        {
            const string db = "RemoteDb";
            Create(db, 1, 2, 3, 4, 5, 6);
            HostDescription host = RemoteHost();
            // The host supplies a user name and password with the connect.
            host.ProvidesPassword = true;
            host.Username = "ann";
            host.Password = "secret";
            var client = new AngryBoardServerService();
            using (Serve(host))
            {
                Assert.Contains(db, client.Connect(host).AvailableDatabases);
                Assert.True(client.IsConnected);
                Assert.Equal(new[] { "Customer", "Product" }, client.GetDataDictionary(db).Entities.Values.Select(e => e.Name));
                Assert.Equal(new[] { "C1", "C2", "C3" }, client.RetrieveElements(db, Customer).Elements.Select(e => e.Code));
                var cells = new List<SpreadCellChangedClass> { new SpreadCellChangedClass { CubeName = "Sales", Coordinates = { 1, 1 }, NewValue = 10 } };
                // Writing 10 at coordinates (1, 1) changes the first row's value in the layout
                // read back, while the other rows keep theirs.
                client.UpdateCells(cells, Layout(db), new ClientFilters());
                Assert.Equal(new[] { 12.0, 7, 11 }, client.ExecuteLayout(db, Layout(db), new ClientFilters()).Rows.Select(r => r.Values[0]));
                // Every call went over the client's one channel.
                Assert.Single(IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections(), c => c.RemoteEndPoint.Port == host.BasePort && c.State == TcpState.Established);

                // From here on the calls reach the Security and Procedures families.
                var users = new GenericSerializableHashtable<string, BoardAuthenticationObject> { { "ann", new BoardAuthenticationObject() } };
                var profiles = new GenericSerializableHashtable<string, BoardSecurityProfile> { { "Reader", new BoardSecurityProfile() } };
                var dbProfiles = new GenericSerializableHashtable<string, GenericSerializableHashtable<string, BoardDbProfile>>
                {
                    { db, new GenericSerializableHashtable<string, BoardDbProfile> { { "Reader", new BoardDbProfile() } } },
                };
                // Security is saved as three tables: users, profiles, and profiles per database
                // keyed first by database and then by profile name.
                client.SaveSecurity(users, profiles, dbProfiles);
                Assert.Contains("ann", client.GetUsers().Keys);
                Assert.Contains("Reader", client.GetSecurityProfiles().Keys);
                Assert.Contains("Reader", client.GetDbProfiles(db).Keys);
                // After the scan, the lowercase partial text cust finds the Customer entity.
                client.CrawlerScan(db);
                Assert.Equal("Customer", client.CrawlerFind(db, "cust")[CrawlerSourceEnum.Entity].Single().Second.Name);
                var context = new ProcedureContext { Id = Guid.NewGuid() };
                // A reported failure is stored as a message under the context's ID, and
                // DeleteMessage removes it by that ID.
                client.ReportFailedProcedure(context.Id, "Monthly", "today", "DataRead", "failed");
                Assert.Contains(client.GetMessages(), m => m.Id == context.Id);
                client.DeleteMessage(context.Id);
                Assert.DoesNotContain(client.GetMessages(), m => m.Id == context.Id);
                // The Base64 form of a serialized procedure context is stored both as a checkpoint
                // and as a frozen procedure. Each is read back by ID through the server interface
                // and gives null once deleted.
                string frozen = Convert.ToBase64String(context.SerializeToBytes());
                client.UpdateCheckpointProcedure(frozen);
                Assert.Equal(frozen, BSI.GetCheckpointProcedure(context.Id));
                client.DeleteCheckpointProcedure(context.Id);
                Assert.Null(BSI.GetCheckpointProcedure(context.Id));
                client.RunFrozenProcedure(frozen);
                Assert.Equal(frozen, BSI.GetFrozenProcedure(context.Id));
                client.DeleteFrozenProcedure(context.Id);
                Assert.Null(BSI.GetFrozenProcedure(context.Id));

                // A connect answers the stored customizations (kept by the Analysis family).
                BSI.SaveColorCustomization("#336699");
                // Customizations saved through the server interface come back in the next connect
                // response.
                BSI.SaveToolboxCustomization("compact");
                ConnectResponse again = client.Connect(host);
                Assert.Equal("#336699", again.CorporateColors);
                Assert.Equal("compact", again.ToolboxCustomization);
            }

            // That server is gone: a connect to another host still ends the old session.
            HostDescription other = RemoteHost();
            using (Serve(other))
            {
                // After the first service closed, connecting to a new host still works, and
                // Disconnect then answers true and clears the connected flag.
                Assert.Contains(db, client.Connect(other).AvailableDatabases);
                Assert.True(client.Disconnect());
                Assert.False(client.IsConnected);
            }
        }

        [Fact]
        public void RemoteClientCachesPerDatabaseAndEntityUntilDisconnect()
        {
            const string db = "RemoteCacheDb";
            Create(db);
            AddElements(db, Product, "1", "P1 description");
            HostDescription host = RemoteHost();
            var client = new AngryBoardServerService();
            using (Serve(host))
            {
                client.Connect(host);
                DataDictionary dd = client.GetDataDictionary(db);
                // The cached CacheVersion goes with the request, so the engine sends no dictionary back.
                Assert.Same(dd, client.GetDataDictionary(db, true));

                ElementsResponse customers = client.RetrieveElements(db, Customer);
                // Adding an element changes the engine's dictionary: the elements call still
                // returns the cached response, while the refreshing dictionary call returns a new
                // object.
                AddElements(db, Customer, "C4");
                Assert.Same(customers, client.RetrieveElements(db, Customer));
                Assert.NotSame(dd, dd = client.GetDataDictionary(db, true));
                DbSecuritySettings security = client.GetDbSecuritySettings(db);

                // By index, then code, then description.
                var found = client.GetElementsFromString(db, Product, new List<string> { "1", "P1 description", "P2 description" });
                // The text 1 resolves to P1 by index, and P1 description matches an element's code
                // before any description is tried, so only P2 description is found by description.
                Assert.Equal(new[] { "P1", "P1 description", "P2" }, found.Select(e => e.Code));
                // A text that matches no index, code or description throws
                // InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => client.GetElementsFromString(db, Product, new List<string> { "P9" }));

                // Closing the connection keeps the caches, so the dictionary, security settings
                // and elements are still answered from cache while the client is disconnected.
                client.CloseConnection();
                Assert.False(client.IsConnected);
                Assert.Same(dd, client.GetDataDictionary(db));
                Assert.Same(security, client.GetDbSecuritySettings(db));
                Assert.Same(customers, client.RetrieveElements(db, Customer));

                // With no host left, only a cache could answer.
                client.Disconnect();
                // After Disconnect, each of these calls fails with a client exception.
                Assert.Throws<BoardClientException>(() => client.GetDataDictionary(db));
                Assert.Throws<BoardClientException>(() => client.GetDbSecuritySettings(db));
                Assert.Throws<BoardClientException>(() => client.RetrieveElements(db, Customer));
            }
        }

        [Fact]
        public void LoadDatabaseProcedurePointsEveryActionAtTheDatabaseOrAnswersNull()
        {
            const string db = "RemoteProcedureDb";
            // Both rows point actions at Other, and one action names no database, so loading has
            // to rewrite every action.
            var rows = new List<ProcedureActionRow>
            {
                new ProcedureActionRow { ObservableCollection = new ObservableCollection<ProcedureAction> { new ProcedureAction { DatabaseName = "Other" }, new ProcedureAction() } },
                new ProcedureActionRow { ObservableCollection = new ObservableCollection<ProcedureAction> { new ProcedureAction { DatabaseName = "Other" } } },
            };
            var xml = new StringWriter();
            new XmlSerializer(typeof(Procedure)).Serialize(xml, new Procedure { DefaultDatabase = "Other", AdvancedObservableDataModel = new AdvancedObservableDataModel { ObservableDataModel = rows } });
            BSI.SaveDatabaseProcedure(db, "Monthly", xml.ToString());
            // Text that does not deserialize as a procedure is stored anyway, and loading it gives
            // null, just as an unknown name does.
            BSI.SaveDatabaseProcedure(db, "Broken", "not a procedure");
            xml = new StringWriter();
            new XmlSerializer(typeof(Procedure)).Serialize(xml, new Procedure { DefaultDatabase = "Other" });
            // A procedure with no action model still has its default database replaced when
            // loaded.
            BSI.SaveDatabaseProcedure(db, "Empty", xml.ToString());
            HostDescription host = RemoteHost();
            var client = new AngryBoardServerService();
            using (Serve(host))
            {
                client.Connect(host);
                Assert.Contains("Monthly", client.GetDatabaseProcedures(db));
                Procedure loaded = client.LoadDatabaseProcedure(db, "Monthly");
                Assert.Equal(db, loaded.DefaultDatabase);
                Assert.All(loaded.AdvancedObservableDataModel.ObservableDataModel.SelectMany(r => r.ObservableCollection), a => Assert.Equal(db, a.DatabaseName));
                Assert.Equal(db, client.LoadDatabaseProcedure(db, "Empty").DefaultDatabase);
                Assert.Null(client.LoadDatabaseProcedure(db, "Broken"));
                Assert.Null(client.LoadDatabaseProcedure(db, "Missing"));
            }
        }
    }
}
