// TEMPORARY until the item classes are written: the member of InventoryItem that UITools.SetItemTexture reads.
// Delete with the real class.
namespace alrato
{
	public class InventoryItem { public ItemInfo info; }
}
