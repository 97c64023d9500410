/*
 * Maps the Packages table onto the shared Key, Value and Timestamp columns.
 */
using SQLite4Unity3d;

[Table("Packages")]
public class DbTableModelPackages : DbTableModelResponse
{}
