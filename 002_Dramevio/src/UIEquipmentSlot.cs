using UnityEngine;

/// <summary>
/// This is a script example you can use to create your own custom inventory slots.
/// Simple drag & drop functionality.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Equipment Slot")]
public class UIEquipmentSlot : UIItemSlot
{
	/// <summary>
	/// With no equipment set, the slot shows nothing and Replace hands the dropped item straight
	/// back unequipped.
	/// </summary>
	public InvEquipment equipment;
	public InvBaseItem.Slot slot;

	/// <summary>
	/// Get the item that should be observed.
	/// </summary>

	protected override InvGameItem observedItem { get { return (equipment != null) ? equipment.GetItem(slot) : null; } }

	/// <summary>
	/// Get the item that would be equipped if the dragged item gets dropped at the current position.
	/// </summary>

	protected override InvGameItem Replace (InvGameItem item) { return (equipment != null) ? equipment.Replace(slot, item) : item; }
}
