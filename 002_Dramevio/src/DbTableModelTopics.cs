/*
 * Maps the Topics table onto the shared Key, Value and Timestamp columns.
 */
using SQLite4Unity3d;

[Table("Topics")]
public class DbTableModelTopics : DbTableModelResponse
{}
