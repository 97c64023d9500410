using System.IO;
using SQLite4Unity3d;
using UnityEngine;

/// <summary>
/// Opens the cache database, one SQLite file at the root of the persistent data folder (clearing the cache
/// deletes only the folders there). The tables of the DbTableModel classes are created when the file is new
/// or first opened in this run; existing tables keep their rows.
/// </summary>
public class LocalDbLauncher
{
    private const string _DB_FILE_NAME = "cache.db";
    private static string _preparedPath;

    public SQLiteConnection GetConnection()
    {
        string path = Path.Combine(Application.persistentDataPath, _DB_FILE_NAME);
        bool prepare = _preparedPath != path || !File.Exists(path);
        var connection = new SQLiteConnection(path);
        if (prepare)
        {
            connection.CreateTable<DbTableModelDictionary>();
            connection.CreateTable<DbTableModelResources>();
            connection.CreateTable<DbTableModelFeatures>();
            connection.CreateTable<DbTableModelCategories>();
            connection.CreateTable<DbTableModelPackages>();
            connection.CreateTable<DbTableModelTopics>();
            connection.CreateTable<DbTableModelWords>();
            connection.CreateTable<DbTableModelUsers>();
            _preparedPath = path;
        }
        return connection;
    }
}
