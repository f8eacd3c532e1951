using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Equip a random item. This script is only a whim to make the example easier to use.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;

		// Only the first database's items are drawn from.
		List<InvBaseItem> list = InvDatabase.list[0].items;
		// An empty list returns early, because list[0] would throw.
		if (list.Count == 0) return;

		int qualities = 12;
		int index = Random.Range(0, list.Count);
		InvBaseItem template = list[index];

		// The list index is passed as the item ID.
		InvGameItem item = new InvGameItem(index, template);
		item.quality = (InvGameItem.Quality)Random.Range(0, qualities);
		item.itemLevel = NGUITools.RandomRange(template.minItemLevel, template.maxItemLevel);

		equipment.Equip(item);
	}
}
