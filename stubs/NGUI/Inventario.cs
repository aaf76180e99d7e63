// Stand-in for the UI toolkit's inventory example (NGUI 2.x): item database, base and game items,
// and equipment, with the members EquipItems and EquipRandomItem call.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class InvBaseItem
{
	public int id16;
	public string name;
	public int minItemLevel = 1;
	public int maxItemLevel = 50;
}

public class InvGameItem
{
	public enum Quality { Broken, Cursed, Damaged, Worn, Sturdy, Polished, Improved, Crafted, Superior, Enchanted, Epic, Legendary }

	public int id;
	public InvBaseItem baseItem;
	public Quality quality = Quality.Sturdy;
	public int itemLevel = 1;

	public InvGameItem(int id, InvBaseItem bi)
	{
		this.id = id;
		baseItem = bi;
	}
}

/// <summary>An item ID is the database ID in the high 16 bits and the item's id16 in the low ones.</summary>
public class InvDatabase : MonoBehaviour
{
	static List<InvDatabase> lista = new List<InvDatabase>();
	public static List<InvDatabase> list { get { lista.RemoveAll(delegate (InvDatabase d) { return d == null; }); return lista; } }
	public int databaseID;
	public List<InvBaseItem> items;

	void Awake() { lista.Add(this); }

	public static InvBaseItem FindByID(int id)
	{
		foreach (InvDatabase db in list)
			if (db.databaseID == (id >> 16))
				foreach (InvBaseItem item in db.items)
					if (item.id16 == (id & 0xFFFF)) return item;
		return null;
	}
}

public class InvEquipment : MonoBehaviour
{
	public List<InvGameItem> equipped = new List<InvGameItem>();

	public InvGameItem Equip(InvGameItem item)
	{
		equipped.Add(item);
		print("Equipped " + item.baseItem.name + " (" + item.quality + ", level " + item.itemLevel + ")");
		return item;
	}
}
