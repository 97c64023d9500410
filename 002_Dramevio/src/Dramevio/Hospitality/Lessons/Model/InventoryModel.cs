using System;
using System.Collections.Generic;

namespace Dramevio.Hospitality.Lessons.Model
{
    /// <summary>
    /// The inventory items a lesson puts on the trolley, by item id.
    /// </summary>
    [Serializable]
    public class InventoryModel
    {
        public List<string> items = new List<string>();
    }
}
