using UnityEngine;

/// <summary>
/// Item slot that links to storage for the item.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Storage Slot")]
public class UIStorageSlot : UIItemSlot
{
	public UIItemStorage storage;
	public int slot = 0;

	protected override InvGameItem observedItem
	{
		get
		{
			// With no storage linked, the slot shows as empty.
			return (storage != null) ? storage.GetItem(slot) : null;
		}
	}

	protected override InvGameItem Replace (InvGameItem item)
	{
		// With no storage, the item is handed back unchanged, so nothing is swapped.
		return (storage != null) ? storage.Replace(slot, item) : item;
	}
}
