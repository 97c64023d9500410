/*
 * Shared Key, Value and Timestamp columns, with Key as each derived table's primary key.
 */
using SQLite4Unity3d;

public abstract class DbTableModelResponse
{
    [PrimaryKey, NotNull]
    public string Key { get; set; }

    public string Value { get; set; }

    [NotNull]
    public long Timestamp { get; set; }
}
