// Stand-in for the SQLite4Unity3d plug-in: its connection type, on the sqlite-net-pcl package, which has the same
// API. The table attributes ([Table], [PrimaryKey], [AutoIncrement], [NotNull]) are sqlite-net's own, bound in the
// game project by global using aliases, because sqlite-net finds them by their exact type.
namespace SQLite4Unity3d
{
    public class SQLiteConnection : SQLite.SQLiteConnection
    {
        /// <summary>Opens the database file for reading and writing, creating it if it does not exist.</summary>
        public SQLiteConnection(string databasePath)
            : base(databasePath, SQLite.SQLiteOpenFlags.ReadWrite | SQLite.SQLiteOpenFlags.Create | SQLite.SQLiteOpenFlags.FullMutex)
        {
        }
    }
}
