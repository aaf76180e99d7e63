/*
 * On start, looks up each configured item ID in the item database and equips a game item with a
 * random quality and a level in the item's range; unknown IDs only log a warning.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	public int[] itemIDs;

	void Start ()
	{
		if (itemIDs != null && itemIDs.Length > 0)
		{
			InvEquipment equip = GetComponent<InvEquipment>();
			if (equip == null) equip = gameObject.AddComponent<InvEquipment>();

			int numQualities = 12;

			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int id = itemIDs[i];

				InvBaseItem bi = InvDatabase.FindByID(id);

				if (bi != null)
				{
					InvGameItem item = new InvGameItem(id, bi);
					item.quality = (InvGameItem.Quality)Random.Range(0, numQualities);
					item.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);
					equip.Equip(item);
				}
				else Debug.LogWarning("Can't resolve the item ID of " + id);
			}
		}
		
		// Runs even when the ID list is null or empty, so the component always removes itself
		// after its first Start.
		Destroy(this);
	}
}
