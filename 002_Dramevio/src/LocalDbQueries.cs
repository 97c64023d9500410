/// <summary>
/// Builds the SQL text used by LocalDbManager. The Entities methods splice a table name into the
/// statement, so the generic methods can reach any mapped table; the other classes hold fixed
/// statements for Dictionaries, Features, Resources and Users. Each ? is a positional parameter
/// bound from the caller's arguments in order, for example Key then Language.
/// SelectFirstTimestampByEntity takes the row with the lowest rowid and has no parameter. The
/// Dictionaries select by key and language returns only the Value column.
/// </summary>
public static class LocalDbQueries
{
    public static class Entities
    {
        public static string SelectByEntity(string tableName)
        {
            return " select * from " + tableName + ";";
        }

        public static string SelectByEntityAndKey(string tableName)
        {
            return " select * from " + tableName + " where Key = ?;";
        }

        public static string SelectByEntityAndKeyAndLang(string tableName)
        {
            return " select * from " + tableName + " where Key = ? and Language = ?;";
        }

        public static string SelectTimestampByEntityAndKey(string tableName)
        {
            return " select Timestamp from " + tableName + " where Key = ?;";
        }

        public static string SelectFirstTimestampByEntity(string tableName)
        {
            return " select Timestamp from " + tableName + " order by rowid asc limit 1";
        }
    }

    public static class Dictionaries
    {
        public const string SelectTimestampByKeyAndLanguage = " select Timestamp from Dictionaries where Key = ? and Language = ?;";

        public const string SelectDictionaryByKeyAndLanguage = " select Value from Dictionaries where Key = ? and Language = ?;";

        public const string DeleteDictionaryByKeyAndLanguage = " delete from Dictionaries where Key = ? and Language = ?;";
    }

    public static class Features
    {
        public const string SelectByKeyAndLang = " select * from Features where Key = ? and Language = ?;";
    }

    public static class Resources
    {
        public const string SelectByKey = "  select * from Resources where Key = ?;";

        public const string SelectSubversionByKey = " select Subversion from Resources where Key = ?;";
    }

    public static class Users
    {
        public const string SelectById = " select * from Users where Id = ?;";
    }
}
