using UnityEngine;

namespace Dramevio.UI
{
    /// <summary>
    /// Original is the default value of an uninitialised field.
    /// </summary>
    public enum OrderDropAreaType
    {
        Original,
        Result
    }

    public delegate void TrolleyItemClickEvent(string itemKey);
}
