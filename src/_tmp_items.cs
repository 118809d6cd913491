// TEMPORARY until the item classes are written (InventoryItem) and the info classes are merged (ItemInfo): the members
// UITools.SetItemTexture reads. Delete with the real classes.
using UnityEngine;

namespace alrato
{
	public class InventoryItem { public ItemInfo info; }
	public class ItemInfo { public Texture atlas; public Rect atlasCoords; }
}
