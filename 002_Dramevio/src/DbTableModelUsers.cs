/*
 * Row of the Users table keyed by Id, holding Settings plus three text fields (OwnedPackages,
 * LearningProgress, RepetitionVocabularyByFeature), each with its own double timestamp.
 */
using SQLite4Unity3d;

[Table("Users")]
public class DbTableModelUsers
{
    [PrimaryKey, NotNull]
    public string Id { get; set; }

    public string Settings { get; set; }

    public string OwnedPackages { get; set; }

    public string LearningProgress { get; set; }

    [NotNull]
    public double OwnedPackagesTimestamp { get; set; }

    [NotNull]
    public double LearningProgressTimestamp { get; set; }

    public string RepetitionVocabularyByFeature { get; set; }

    [NotNull]
    public double RepetitionVocabularyByFeatureTimestamp { get; set; }
}
