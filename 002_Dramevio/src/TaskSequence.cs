/*
 * Serializable data for a sequence quiz: a list of items, each with sprite, task and text keys,
 * plus an order list of strings. Each item reports its sprite key as a resource dependency.
 */
using System.Collections.Generic;
using Dramevio.Common.Resources;
using Dramevio.Common.Tasks;

[System.Serializable]
public class SequenceQuizData
{
    public List<TaskSequenceItemData> items;

    public List<string> order;

    /// <summary>
    /// Both lists start empty, never null.
    /// </summary>
    public SequenceQuizData()
    {
        items = new List<TaskSequenceItemData>();
        order = new List<string>();
    }
}

[System.Serializable]
public class TaskSequenceItemData : IResourceDependent
{
    public string spriteKey;
    public string taskKey;
    public string textKey;

    /// <summary>
    /// Returns a list with only the sprite key, or an empty list when none is set.
    /// </summary>
    public List<string> GetResourceDependencies()
    {
        if (string.IsNullOrEmpty(spriteKey))
        {
            return new List<string>();
        }
        else
        {
            return new List<string>(1) { spriteKey };
        }
    }
}
