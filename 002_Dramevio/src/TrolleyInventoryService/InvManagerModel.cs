using System;
using System.Collections.Generic;

namespace TrolleyInventoryService.Model
{
    /// <summary>
    /// The inventory catalogue (the "game-inventory" resource): every item a lesson can put on the
    /// trolley, by item id.
    /// </summary>
    [Serializable]
    public class InvManagerModel
    {
        public Dictionary<string, InvItemModel> items = new Dictionary<string, InvItemModel>();
    }

    /// <summary>
    /// One trolley item: the trolley category it sits in, its localized name, its icon and the
    /// resources the lesson must load for it.
    /// </summary>
    [Serializable]
    public class InvItemModel
    {
        public string category;
        public string locKey;
        public string icon;
        public List<string> resources = new List<string>();
    }
}
