using System.Collections.Generic;
using System.Linq;
using Dramevio.Common.Resources;
using Dramevio.Hospitality.Lessons.Model;
using Dramevio.UI;
using TrolleyInventoryService.Model;
using UnityEngine;

namespace TrolleyInventoryService
{
    /// <summary>
    /// Knows the inventory catalogue and puts a lesson's items on the trolley: each item becomes a
    /// tool in the trolley category the catalogue names.
    /// </summary>
    public class InventoryManager : UnitySingleton<InventoryManager>
    {
        private InvManagerModel _model = new InvManagerModel();

        public void SetSerialized(InvManagerModel model)
        {
            _model = model;
        }

        /// <summary>
        /// The resources the given items need; items missing from the catalogue need none.
        /// </summary>
        public string[] GetLessonDependencies(List<string> items)
        {
            return items.Where(item => _model.items.ContainsKey(item))
                .SelectMany(item => _model.items[item].resources)
                .Distinct()
                .ToArray();
        }

        public void Init(InventoryModel inventory, Widget trolley)
        {
            var popUp = trolley.GetComponentInChildren<TrolleyPopUp>(true);
            foreach (var item in inventory.items)
            {
                InvItemModel model;
                if (!_model.items.TryGetValue(item, out model))
                {
                    Debug.LogWarning("Inventory item " + item + " is not in the catalogue");
                    continue;
                }
                var atlas = ResourceManager.Instance.GetResourceValue<UIAtlas>(model.icon);
                var category = popUp.GetCategory(model.category) ?? popUp.AddCategory(model.category);
                category.AddTool(item).toolDescription = model.locKey;
                category.SetToolIcon(item, atlas, model.icon);
            }
        }
    }
}
