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

    /// <summary>
    /// Marks a drop surface of the order widget as its origin grid or its result grid.
    /// </summary>
    public class OrderDropArea : MonoBehaviour
    {
        public OrderDropAreaType aType;
    }
}
