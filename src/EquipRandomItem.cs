using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Attaching this script to a UIButton lets you quickly equip a random item.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;
		// Only the first database is used. The list index is passed as the item ID.
		List<InvBaseItem> items = InvDatabase.list[0].items;
		if (items.Count == 0) return;

		int numQualities = 12;
		// The upper bound is exclusive, so the index always stays within the list.
		int index = Random.Range(0, items.Count);
		InvBaseItem bi = items[index];
		InvGameItem item = new InvGameItem(index, bi);
		item.quality = (InvGameItem.Quality)Random.Range(0, numQualities);
		item.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);
		equipment.Equip(item);
	}
}
