using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the inventory slots, spawns items on the ground and fills the drop list with the items
/// around the player each time the inventory opens.
/// </summary>
public class InventoryManager : MonoBehaviour
{
    public GameObject player;
    public WeaponController weaponController;
    public GameObject drop_panel;
    public GameObject output_panel;
    public GameObject item_menu_panel;

    [Space]
    [SerializeField] private GameObject inventory_panel;
    // Inventory slots of type none, filled in this order.
    public List<Slot> slots = new List<Slot>();
    [SerializeField] private Transform drop_list;
    // Its root is saved inactive, so the Slot's Awake and OnEnable run only after it is linked to
    // its ground object.
    [SerializeField] private GameObject drop_slot_prefab;
    // Ground item: ItemObject, SpriteRenderer and a trigger collider.
    [SerializeField] private GameObject item_prefab;
    [SerializeField] private PickUp pick_up;

    private static InventoryManager instance;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Puts a ground item at position and returns it, so callers can parent it.
    /// </summary>
    public static GameObject instSpawnItem(Item item, int amount, int durability, int ammo, Vector2 position)
    {
        if (instance == null)
        {
            instance = FindObjectOfType<InventoryManager>();
        }
        GameObject item_object = Instantiate(instance.item_prefab, position, Quaternion.identity);
        ItemObject io = item_object.GetComponent<ItemObject>();
        io.item = item;
        io.amount = amount;
        io.durability = durability;
        io.ammo = ammo;
        SpriteRenderer sprite_renderer = item_object.GetComponent<SpriteRenderer>();
        if (sprite_renderer != null)
        {
            sprite_renderer.sprite = item.item_sprite;
        }
        item_object.name = item.name;
        return item_object;
    }

    /// <summary>
    /// The first slot in order that accepts the whole item takes it.
    /// </summary>
    public bool AddItem(ItemObject itemObject)
    {
        foreach (Slot slot in slots)
        {
            if (slot.SetSlot(itemObject))
            {
                return true;
            }
        }
        return false;
    }

    public Slot GetSlotByItem(Item item)
    {
        if (item == null)
        {
            return null;
        }
        foreach (Slot slot in slots)
        {
            if (slot.item == item)
            {
                return slot;
            }
        }
        return null;
    }

    public bool DropItem(Item item, int amount, int durability, int ammo)
    {
        if (item == null || amount <= 0)
        {
            return false;
        }
        instSpawnItem(item, amount, durability, ammo, player.transform.position);
        return true;
    }

    public void OpenInventory()
    {
        bool open = !inventory_panel.activeSelf;
        inventory_panel.SetActive(open);
        if (open)
        {
            UpdateDropList();
        }
    }

    /// <summary>
    /// One drop slot for each item around the player. The old ones are removed first.
    /// </summary>
    private void UpdateDropList()
    {
        for (int i = drop_list.childCount - 1; i >= 0; i--)
        {
            Destroy(drop_list.GetChild(i).gameObject);
        }
        foreach (ItemObject itemObject in pick_up.GetAroundItems())
        {
            // The clone stays inactive until it holds its ground object; an active drop slot
            // without one destroys itself in OnEnable.
            GameObject slot_object = Instantiate(drop_slot_prefab, drop_list);
            Slot slot = slot_object.GetComponent<Slot>();
            slot.is_drop_slot = true;
            slot.SetSlot(itemObject);
            slot_object.SetActive(true);
        }
    }
}
