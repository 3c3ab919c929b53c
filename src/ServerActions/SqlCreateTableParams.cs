/*
 * Extends the connection parameters with a cube, a cube version, a date format string and four
 * boolean switches, all of which SqlCreateTableAction forwards to the engine.
 */
using BoardSharedStructures;

namespace BoardServerInterface.ServerActions
{
    class SqlCreateTableParams : SqlConnectionParams
    {
        public string DateFormat { get; set; }
        public Cube Cube { get; set; }
        public short CubeVersion { get; set; }
        public bool User_id { get; set; }
        public bool Date_Created { get; set; }
        public bool Date_Modified { get; set; }
        public bool Date_Custom { get; set; }
    }
}
