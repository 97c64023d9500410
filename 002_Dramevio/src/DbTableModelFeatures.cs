/*
 * Row of the Features table: Categories text per Key and Language, with an auto-increment Id as
 * primary key and a Timestamp.
 */
using SQLite4Unity3d;

[Table("Features")]
public class DbTableModelFeatures
{
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    [NotNull]
    public string Key { get; set; }

    [NotNull]
    public string Language { get; set; }

    [NotNull]
    public string Categories { get; set; }

    [NotNull]
    public long Timestamp { get; set; }
}
