// Stand-in for the NGUI UI kit: the inventory example's classes that the game's copies of the
// example scripts use (InvBaseItem, InvGameItem, InvEquipment, InvDatabase, UIItemSlot, UIItemStorage).
using System.Collections.Generic;
using UnityEngine;

/// <summary>An item template kept in an InvDatabase.</summary>
[System.Serializable]
public partial class InvBaseItem
{
	public enum Slot { None, Weapon, Shield, Body, Shoulders, Bracers, Boots, Trinket, _LastDoNotUse }

	public int id16;
	public string name;
	public Slot slot = Slot.None;
	public int minItemLevel = 1;
	public int maxItemLevel = 50;
	/// <summary>Prefab put on the equipment's matching InvAttachmentPoint.</summary>
	public GameObject attachment;
	public string iconName = "";
}

/// <summary>An item instance: a template id with a quality and a level.</summary>
[System.Serializable]
public partial class InvGameItem
{
	public enum Quality { Broken, Cursed, Damaged, Worn, Sturdy, Polished, Improved, Crafted, Superior, Enchanted, Epic, Legendary, _LastDoNotUse }

	int mBaseItemID;
	InvBaseItem mBaseItem;

	public Quality quality = Quality.Sturdy;
	public int itemLevel = 1;

	public InvGameItem(int id) { mBaseItemID = id; }
	public InvGameItem(int id, InvBaseItem bi) { mBaseItemID = id; mBaseItem = bi; }

	public int baseItemID { get { return mBaseItemID; } }

	public InvBaseItem baseItem
	{
		get { if (mBaseItem == null) mBaseItem = InvDatabase.FindByID(mBaseItemID); return mBaseItem; }
	}

	public string name { get { return baseItem == null ? null : quality + " " + baseItem.name; } }
}

/// <summary>The items a character wears, one per slot, shown on its InvAttachmentPoints.</summary>
public partial class InvEquipment : MonoBehaviour
{
	InvGameItem[] mItems;

	/// <summary>Puts item in slot and returns what was there; an item made for another slot is handed back.</summary>
	public InvGameItem Replace(InvBaseItem.Slot slot, InvGameItem item)
	{
		InvBaseItem baseItem = item != null ? item.baseItem : null;
		if (slot == InvBaseItem.Slot.None)
		{
			if (item != null) Debug.LogWarning("Can't equip \"" + item.name + "\" because it doesn't specify an item slot");
			return item;
		}
		if (baseItem != null && baseItem.slot != slot) return item;

		if (mItems == null) mItems = new InvGameItem[(int)InvBaseItem.Slot._LastDoNotUse];
		InvGameItem prev = mItems[(int)slot - 1];
		mItems[(int)slot - 1] = item;

		// The attachment points (the game's InvAttachmentPoint scripts) are reached by name: they
		// live in the game's assembly, which this one cannot reference.
		foreach (MonoBehaviour ip in GetComponentsInChildren<MonoBehaviour>())
		{
			System.Type t = ip.GetType();
			System.Reflection.FieldInfo f = t.GetField("slot");
			if (t.Name != "InvAttachmentPoint" || f == null || (InvBaseItem.Slot)f.GetValue(ip) != slot) continue;
			t.GetMethod("Attach").Invoke(ip, new object[] { baseItem != null ? baseItem.attachment : null });
		}
		return prev;
	}

	public InvGameItem Equip(InvGameItem item)
	{
		if (item == null) return null;
		InvBaseItem bi = item.baseItem;
		if (bi != null) return Replace(bi.slot, item);
		Debug.LogWarning("Can't resolve the base item for " + item.baseItemID);
		return item;
	}

	public InvGameItem GetItem(InvBaseItem.Slot slot)
	{
		int index = (int)slot - 1;
		if (slot == InvBaseItem.Slot.None || mItems == null || index >= mItems.Length) return null;
		return mItems[index];
	}
}

/// <summary>A list of item templates. Enabled databases are listed in InvDatabase.list.
/// An item's 32-bit id is (databaseID &lt;&lt; 16) | id16.</summary>
public partial class InvDatabase : MonoBehaviour
{
	static List<InvDatabase> mList = new List<InvDatabase>();

	public static List<InvDatabase> list { get { return mList; } }

	public int databaseID;
	public List<InvBaseItem> items = new List<InvBaseItem>();

	void OnEnable() { if (!mList.Contains(this)) mList.Add(this); }
	void OnDisable() { mList.Remove(this); }

	public static InvBaseItem FindByID(int id32)
	{
		int dbID = (id32 >> 16), id16 = (id32 & 0xFFFF);
		foreach (InvDatabase db in mList)
			if (db != null && db.databaseID == dbID)
				foreach (InvBaseItem item in db.items)
					if (item != null && item.id16 == id16) return item;
		return null;
	}
}

/// <summary>A slot showing one item. A click picks the slot's item up; a click while holding an
/// item puts it in (swapping with what was there).</summary>
public abstract partial class UIItemSlot : MonoBehaviour
{
	public UISprite icon;
	public UILabel label;

	static InvGameItem mDraggedItem;

	/// <summary>The item picked up and not yet put down.</summary>
	public static InvGameItem draggedItem { get { return mDraggedItem; } set { mDraggedItem = value; } }

	protected abstract InvGameItem observedItem { get; }
	protected abstract InvGameItem Replace(InvGameItem item);

	protected void OnClick()
	{
		if (mDraggedItem != null) mDraggedItem = Replace(mDraggedItem);
		else if (observedItem != null) mDraggedItem = Replace(null);
		UpdateView();
	}

	protected void Update() { UpdateView(); }

	void UpdateView()
	{
		InvGameItem item = observedItem;
		InvBaseItem bi = item != null ? item.baseItem : null;
		if (icon != null)
		{
			icon.enabled = bi != null;
			if (bi != null) icon.spriteName = bi.iconName;
		}
		if (label != null) label.text = item != null ? item.name : "";
	}
}

/// <summary>Storage for maxItemCount items, addressed by slot index.</summary>
public partial class UIItemStorage : MonoBehaviour
{
	public int maxItemCount = 8;

	List<InvGameItem> mItems = new List<InvGameItem>();

	public List<InvGameItem> items
	{
		get { while (mItems.Count < maxItemCount) mItems.Add(null); return mItems; }
	}

	public InvGameItem GetItem(int slot) { return (slot >= 0 && slot < items.Count) ? mItems[slot] : null; }

	/// <summary>Puts item in the slot and returns what was there; outside the storage, the item is handed back.</summary>
	public InvGameItem Replace(int slot, InvGameItem item)
	{
		if (slot < 0 || slot >= maxItemCount) return item;
		InvGameItem prev = items[slot];
		mItems[slot] = item;
		return prev;
	}
}
