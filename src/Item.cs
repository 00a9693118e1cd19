using UnityEngine;

/// <summary>
/// Base asset of every item. item_path is the folder under Resources/Items/ that holds the asset,
/// and slot_count is how many inside slots the item opens when worn.
/// </summary>
[CreateAssetMenu(menuName = "Items/Item", fileName = "new Item")]
public class Item : ScriptableObject
{
    public string item_name;
    public Sprite item_sprite;
    public string item_description;
    public ItemType item_type;
    public int item_max_amount = 1;
    public bool stacable;
    public bool use_durability;
    public int slot_count;
    public string item_path;
}
