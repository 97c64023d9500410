/*
 * Row of the Dictionaries table: a Value per Key and Language, with a Timestamp and no primary
 * key.
 */
using SQLite4Unity3d;

[Table("Dictionaries")]
public class DbTableModelDictionary
{
    [NotNull]
    public string Key { get; set; }

    public string Value { get; set; }

    [NotNull]
    public string Language { get; set; }

    [NotNull]
    public long Timestamp { get; set; }


}
