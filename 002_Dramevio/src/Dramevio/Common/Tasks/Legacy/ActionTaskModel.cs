/*
 * Plain data holder pairing a task type string with a dictionary of string parameters.
 */
using System.Collections.Generic;

namespace Dramevio.Common.Tasks.Legacy
{

public class ActionTaskModel
{
    public string taskType;
    public Dictionary<string, string> prms;
}
}
