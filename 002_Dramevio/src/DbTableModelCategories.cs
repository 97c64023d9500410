/*
 * Maps the Categories table onto the shared Key, Value and Timestamp columns.
 */
using SQLite4Unity3d;

[Table("Categories")]
public class DbTableModelCategories : DbTableModelResponse
{}
