/*
 * Row of the Resources table keyed by Key, holding Path, Subversion and ETag.
 */
using SQLite4Unity3d;

[Table("Resources")]
public class DbTableModelResources
{
    [PrimaryKey, NotNull]
    public string Key { get; set; }

    public string Path { get; set; }

    [NotNull]
    public int Subversion { get; set; }

    public string ETag { get; set; }
}
