using UnityEngine;

/// <summary>
/// Assigns random items to the unit. This entire script is just to make the example simple,
/// you can easily define equipment in editor if you want, or you can write your own script
/// that does something more custom.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	public int[] itemIDs;

	void Start ()
	{
		// Equip all specified items
		if (itemIDs != null && itemIDs.Length > 0)
		{
			InvEquipment invEquipment = GetComponent<InvEquipment>();
			// An equipment component is added if there is none, so the listed items always have
			// somewhere to go.
			if (invEquipment == null) invEquipment = gameObject.AddComponent<InvEquipment>();

			// The integer range excludes 12, so the quality cast is 0 to 11.
			int qualities = 12;

			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int id = itemIDs[i];
				InvBaseItem template = InvDatabase.FindByID(id);

				if (template != null)
				{
					InvGameItem item = new InvGameItem(id, template);
					item.quality = (InvGameItem.Quality)Random.Range(0, qualities);
					item.itemLevel = NGUITools.RandomRange(template.minItemLevel, template.maxItemLevel);
					invEquipment.Equip(item);
				}
				else Debug.LogWarning("Can't resolve the item ID of " + id);
			}
		}

		// Even if the user clicks on the "randomize" button, we should no longer be needed
		Destroy(this);
	}
}
