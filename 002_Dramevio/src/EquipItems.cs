using UnityEngine;

/// <summary>
/// This is just a simple script that quickly creates the equipment listed in the itemIDs array.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	public int[] itemIDs;

	void Start ()
	{
		// A null or empty list equips nothing, but the component is still destroyed below.
		if (itemIDs != null && itemIDs.Length > 0)
		{
			// Equipment component must exist before items get equipped on it.
			InvEquipment eq = GetComponent<InvEquipment>();
			if (eq == null) eq = gameObject.AddComponent<InvEquipment>();

			// Integer Random.Range excludes the upper bound, so quality is 0..11.
			int max = 12;

			// Go through all the item IDs
			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int itemID = itemIDs[i];

				// Locate the item data by its ID
				InvBaseItem bi = InvDatabase.FindByID(itemID);

				// Unknown IDs are logged and skipped, and the rest still get equipped.
				if (bi != null)
				{
					// Create a new item using the found data
					InvGameItem item = new InvGameItem(itemID, bi);
					
					// Give it a randomized quality
					item.quality = (InvGameItem.Quality)Random.Range(0, max);

					// Give it a randomized level
					item.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);

					// Add the item to the character's equipment
					eq.Equip(item);
				}
				else Debug.LogWarning("Can't resolve the item ID of " + itemID);
			}
		}

		// No need to think and update this script any more -- delete it.
		Destroy(this);
	}
}
