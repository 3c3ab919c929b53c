/*
 * Runs one end-to-end session against a board service hosted in-process on a loopback port. It
 * defines two entities and their elements, builds a Sales cube over them, writes cells and selects
 * two regions. It then runs a layout with the filters the selection returns, stores a procedure as
 * XML and reads it back. A second, WCF-based client on the same host then reads the data
 * dictionary and resolves element strings. Everything runs inside the using block, so the hosted
 * channel stays open until both clients have disconnected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Serialization;
using BoardBaseClasses;
using BoardCommunicationLayer;
using BoardServerInterface;
using BoardServerInterface.ServerActions.Workspace;
using BoardServiceContract;
using BoardSharedStructures;
using BoardUtilities;
using KeyFileController;
using Procedures;
using BSI = BoardServerInterface.BoardServerInterface;

namespace Example
{
    /// <summary>
    /// A caller's part against the stand-ins: serve the remote server on 127.0.0.1, connect, define
    /// a small database, write cells, select, run a layout, keep a procedure, then read back over WCF.
    /// </summary>
    internal static class Program
    {
        private const string Db = "Example";
        private const int Region = 1;
        private const int Month = 2;

        private static void Main()
        {
            // Port 0 lets the operating system pick a free port; the listener is stopped before
            // Open so the hosted service can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var host = new HostDescription { Host = "127.0.0.1", BasePort = ((IPEndPoint)listener.LocalEndpoint).Port, IsRemoteHost = true };
            listener.Stop();
            using (RemoteChannelUtils<IBoardService>.Open(new BoardService(), host))
            {
                BoardContext.Current.ClientLicense = new ClientLicenseInfo();
                BSI.Connect(false, host);
                Console.WriteLine("Connected, redirected by a cluster: " + BoardContext.Current.RedirectedConnection);

                var entities = new EntitiesManagementParams();
                // Region and Month idx values also fix the cube's coordinate order at CubeDefine
                // and in Cell, so all three must stay consistent.
                entities.EntitiesChanged.Add(new CoreEntity { Idx = Region, Name = "Region" }, DBActionEnum.Add);
                entities.EntitiesChanged.Add(new CoreEntity { Idx = Month, Name = "Month" }, DBActionEnum.Add);
                BSI.CommitEntitiesChanges(Db, entities);
                // Each argument is split into code and description by AddElements below.
                AddElements(Region, "NO North", "SO South", "WE West");
                AddElements(Month, "JAN January", "FEB February");
                new BoardServerService().CubeDefine(Db, new Cube { Name = "Sales", EntityIdxs = { Region, Month } }, CubeVersionsCreationMode.DoNotAlignToTimeRange, null, false, false);

                var layout = new CoreLayout { DatabaseName = Db, RowEntityIdx = Region, Blocks = { new LayoutBlock { CubeName = "Sales" } } };
                // Each cell gives Region then Month, matching the cube's EntityIdxs order, with
                // one coordinate per entity of the cube.
                var cells = new List<SpreadCellChangedClass> { Cell(1, 1, 120), Cell(1, 2, 80), Cell(2, 1, 95), Cell(3, 2, 40) };
                BSI.UpdateCells(Guid.Empty, cells, layout, new ClientFilters(), null, null, null, false, false, Guid.Empty);

                var filters = new ClientFilters();
                // ElementIdx holds element indices, not codes.
                var regions = new UserSelection { EntityIdx = Region, ElementsList = { new UserSelectionItem { ElementIdx = 1 }, new UserSelectionItem { ElementIdx = 3 } } };
                // Selections are keyed by database name.
                filters.Selections[Db] = new UserSelectionList { Items = { regions } };
                SelectResponse selection = BSI.ExecuteSelection(filters, Db, null);
                Console.WriteLine("Sales by region, North and West selected:");
                // The layout runs with the filters returned by the selection, not the local ones.
                foreach (LayoutRow row in BSI.ExecuteLayoutToSpread(layout, Guid.NewGuid(), Db, selection.ClientFilters, null, null, null, Guid.Empty).Rows)
                {
                    // Values[0] is the layout's only block, the Sales cube.
                    Console.WriteLine("  " + row.Element.Description + ": " + row.Values[0]);
                }

                var xml = new StringWriter();
                // SaveDatabaseProcedure takes the procedure as XML text, so it is serialized here
                // and deserialized after loading.
                new XmlSerializer(typeof(Procedure)).Serialize(xml, new Procedure { Description = "Monthly close", DefaultDatabase = Db });
                BSI.SaveDatabaseProcedure(Db, "Monthly", xml.ToString());
                Console.WriteLine("Procedure loaded: " + SerializationHelper.DeserializeProcedureFromString(BSI.LoadDatabaseProcedure(Db, "Monthly")).Description);

                var client = new AngryBoardServerService();
                client.Connect(host);
                Console.WriteLine("Entities over WCF: " + string.Join(", ", client.GetDataDictionary(Db).Entities.Values.Select(e => e.Name)));
                // Each string is resolved against Region's elements; each member found is printed
                // as its Idx and Code.
                List<Element> found = client.GetElementsFromString(Db, Region, new List<string> { "2", "WE", "North" });
                Console.WriteLine("Members for 2, WE, North: " + string.Join(", ", found.Select(e => e.Idx + " " + e.Code)));
                // The WCF client disconnects before the static connection closes.
                client.Disconnect();
                BSI.Disconnect();
                Console.WriteLine("Disconnected");
            }
        }

        /// <summary>
        /// Adds elements given as "CODE Description".
        /// </summary>
        private static void AddElements(int entityIdx, params string[] elements)
        {
            var changes = new ElementsManagementParams { EntityIdx = entityIdx };
            foreach (string element in elements)
            {
                // A split count of 2 keeps any further spaces inside the description; an entry
                // with no space has no parts[1] and throws.
                string[] parts = element.Split(new[] { ' ' }, 2);
                changes.ElementsChanges.Add(new TypedPair<Element, DBActionEnum>(new Element { Code = parts[0], Description = parts[1] }, DBActionEnum.Add));
            }
            // All of the entity's elements are committed in a single call.
            BSI.CommitElementsChanges(Db, changes);
        }

        private static SpreadCellChangedClass Cell(int region, int month, double value)
        {
            // Coordinates follow the cube's entity order, Region then Month.
            return new SpreadCellChangedClass { CubeName = "Sales", Coordinates = { region, month }, NewValue = value };
        }
    }
}
