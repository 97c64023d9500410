/*
 * Maps the Words table onto the shared Key, Value and Timestamp columns.
 */
using SQLite4Unity3d;

[Table("Words")]
public class DbTableModelWords : DbTableModelResponse
{}
