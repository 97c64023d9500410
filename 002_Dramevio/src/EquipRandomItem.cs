using UnityEngine;

/// <summary>
/// Simple example script showing how to create an item from the list of Items in your database.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;

		// Randomly pick items by making a list of all Items in the database
		var items = InvDatabase.list[0].items;

		if (items.Count == 0)
		{
			return;
		}
		else
		{
			// Integer Random.Range excludes 12, so quality is 0..11.
			int max = 12;

			// Randomly select an index
			int randomIndex = Random.Range(0, items.Count);

			// Retrieve the item
			InvBaseItem template = items[randomIndex];

			// Create the item
			InvGameItem item = new InvGameItem(randomIndex, template);

			// Give it a randomized quality
			item.quality = (InvGameItem.Quality)Random.Range(0, max);

			// Give it a randomized level
			item.itemLevel = NGUITools.RandomRange(template.minItemLevel, template.maxItemLevel);

			// Equip this item
			equipment.Equip(item);
		}
	}
}
