// Stand-in for NGUI's example inventory: item templates in databases (InvDatabase, InvBaseItem), items
// made from them (InvGameItem), a character's equipment slots (InvEquipment) and the UI slot base class
// (UIItemSlot) that shows the observed item and swaps it with the one held by the pointer on click or drop.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class InvBaseItem
{
    public enum Slot
    {
        None,
        Weapon,
        Shield,
        Body,
        Shoulder,
        Bracers,
        Boots,
        Trinket,
        _LastDoNotUse
    }

    public int id16;
    public string name;
    public Slot slot = Slot.None;
    public int minItemLevel = 1;
    public int maxItemLevel = 50;
}

[Serializable]
public class InvGameItem
{
    public enum Quality
    {
        Broken,
        Cursed,
        Damaged,
        Worn,
        Sturdy,
        Polished,
        Improved,
        Crafted,
        Superior,
        Enchanted,
        Epic,
        Legendary,
        _LastDoNotUse
    }

    [SerializeField] private int mBaseItemID;
    public Quality quality = Quality.Sturdy;
    public int itemLevel = 1;
    private InvBaseItem mBaseItem;

    public InvGameItem(int id, InvBaseItem bi)
    {
        mBaseItemID = id;
        mBaseItem = bi;
    }

    public int baseItemID
    {
        get { return mBaseItemID; }
    }

    public InvBaseItem baseItem
    {
        get
        {
            if (mBaseItem == null) mBaseItem = InvDatabase.FindByID(mBaseItemID);
            return mBaseItem;
        }
    }

    /// <summary>The quality and the template's name, e.g. "Sturdy Sword".</summary>
    public string name
    {
        get { return baseItem == null ? null : quality + " " + baseItem.name; }
    }
}

public class InvDatabase : MonoBehaviour
{
    private static InvDatabase[] mList;
    private static bool mIsDirty = true;

    public int databaseID;
    public List<InvBaseItem> items = new List<InvBaseItem>();

    /// <summary>The active databases.</summary>
    public static InvDatabase[] list
    {
        get
        {
            if (mIsDirty)
            {
                mIsDirty = false;
                mList = FindObjectsOfType<InvDatabase>();
            }
            return mList;
        }
    }

    private void OnEnable()
    {
        mIsDirty = true;
    }

    private void OnDisable()
    {
        mIsDirty = true;
    }

    /// <summary>Finds a template by its 32-bit id: database id in the high 16 bits, item id in the low 16.</summary>
    public static InvBaseItem FindByID(int id32)
    {
        int dbID = id32 >> 16;
        int id16 = id32 & 0xFFFF;
        foreach (var db in list)
        {
            if (db.databaseID != dbID) continue;
            foreach (var item in db.items)
                if (item.id16 == id16) return item;
        }
        return null;
    }
}

public class InvEquipment : MonoBehaviour
{
    private InvGameItem[] mItems;

    /// <summary>Puts the item in its template's slot and returns what was there (or the item itself if it cannot go in).</summary>
    public InvGameItem Equip(InvGameItem item)
    {
        if (item == null) return null;
        var baseItem = item.baseItem;
        if (baseItem != null) return Replace(baseItem.slot, item);
        Debug.LogWarning("Can't resolve the item ID of " + item.baseItemID);
        return item;
    }

    /// <summary>Puts the item (or nothing) in the slot and returns the previous one; an item for another slot is handed back.</summary>
    public InvGameItem Replace(InvBaseItem.Slot slot, InvGameItem item)
    {
        var baseItem = item != null ? item.baseItem : null;
        if (slot == InvBaseItem.Slot.None)
        {
            if (item != null) Debug.LogWarning("Can't equip \"" + item.name + "\" because it doesn't specify an item slot");
            return item;
        }
        if (baseItem != null && baseItem.slot != slot) return item;
        if (mItems == null) mItems = new InvGameItem[(int)InvBaseItem.Slot._LastDoNotUse];
        var prev = mItems[(int)slot - 1];
        mItems[(int)slot - 1] = item;
        return prev;
    }

    public InvGameItem GetItem(InvBaseItem.Slot slot)
    {
        if (slot == InvBaseItem.Slot.None || mItems == null) return null;
        int index = (int)slot - 1;
        return index < mItems.Length ? mItems[index] : null;
    }
}

public abstract class UIItemSlot : MonoBehaviour
{
    /// <summary>The item the pointer holds, shared by all slots.</summary>
    private static InvGameItem mDraggedItem;

    public UILabel label;

    private InvGameItem mItem;
    private string mText = "";

    protected abstract InvGameItem observedItem { get; }

    protected abstract InvGameItem Replace(InvGameItem item);

    /// <summary>Drops the held item here, or picks this slot's item up.</summary>
    private void OnClick()
    {
        if (mDraggedItem != null) OnDrop(null);
        else if (mItem != null) mDraggedItem = Replace(null);
    }

    private void OnDrag(Vector2 delta)
    {
        if (mDraggedItem == null && mItem != null) mDraggedItem = Replace(null);
    }

    /// <summary>Swaps the held item with this slot's; a refused item stays held.</summary>
    private void OnDrop(GameObject go)
    {
        mDraggedItem = Replace(mDraggedItem);
    }

    /// <summary>Shows the observed item's name in the label (its own text when empty).</summary>
    private void Update()
    {
        var i = observedItem;
        if (mItem == i) return;
        mItem = i;
        if (label != null)
        {
            if (string.IsNullOrEmpty(mText)) mText = label.text;
            label.text = i != null ? i.name : mText;
        }
    }
}
