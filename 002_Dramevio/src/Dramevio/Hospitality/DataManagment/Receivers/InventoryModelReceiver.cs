/*
 * Loads the "game-inventory" JSON resource as an inventory model and, once processed, hands it to
 * the InventoryManager instance through SetSerialized.
 */
using Dramevio.Common.DataManagment.Receivers;
using TrolleyInventoryService;
using TrolleyInventoryService.Model;

namespace Dramevio.Hospitality.DataManagment.Receivers
{
	public class InventoryModelReceiver : ResourceJsonReceiver<InvManagerModel>
	{
		const string _INVENTORY_RESOURCE_KEY = "game-inventory";

		public InventoryModelReceiver() : base(AppResourcesManager.GetResourceDescriptor(_INVENTORY_RESOURCE_KEY))
		{
			OnProcessed += OnInventoryModelLoaded;
		}

		private void OnInventoryModelLoaded(InvManagerModel lessonsSettings)
		{
			InventoryManager.Instance.SetSerialized(lessonsSettings);
		}
	}
}
