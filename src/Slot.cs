/*
 * Represents one inventory UI cell holding an Item with its amount, durability and ammo, filled
 * through the SetSlot overloads once Cvalification approves and emptied through ClearSlot. Awake
 * finds the InventoryManager, and Init copies the panels and weapon controller that the drag, drop
 * and menu handlers rely on. With cloth_slot set, a slot drives the character's clothing or weapon
 * through UpdateCloth, and items with a slot_count open that many insideSlots. Dragging the icon
 * moves, stacks or swaps items between slots, or throws them onto the drop panel; drop slots stand
 * for a ground ItemObject and destroy themselves once emptied.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Slot : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler,IPointerUpHandler
{
    public Image icon;
    /// <summary>
    /// Kept in step with item: SetSlot clears it and ClearSlot sets it, and drag handling reads it
    /// instead of checking item.
    /// </summary>
    public bool isEmpty = true;
    /// <summary>
    /// ItemType.none makes a general slot that accepts any item type; any other value accepts only
    /// items of that type.
    /// </summary>
    public ItemType slotType;
    public Item item;
    public Text text_amount;
    public int amount;
    public int durability, ammo;
    /// <summary>
    /// Shown by ClearSlot when set; without it, the emptied icon is made fully transparent.
    /// </summary>
    public Sprite standart_icon;
    Vector2 lastMousePosition;
    /// <summary>
    /// The icon's local position, captured in Init and restored after every drag or pointer
    /// release.
    /// </summary>
    public Vector2 defPos;
    public bool cloth_slot;
    public Text cloth_text;
    /// <summary>
    /// Fixed label prefix that UpdateCloth puts before the item name or the empty text.
    /// </summary>
    [SerializeField] private string first_cloth_name;
    // additions
    [SerializeField] private GameObject outpanel;
    /// <summary>
    /// Child slots opened by a container item; only the first item.slot_count of them stay active.
    /// </summary>
    [SerializeField] private Slot[] insideSlots;
    //  drop slots settings
    public bool is_drop_slot;
    /// <summary>
    /// Ground object this drop slot stands for; set by SetSlot(ItemObject) and destroyed together
    /// with the slot when its contents leave.
    /// </summary>
    [SerializeField] ItemObject local_io;
    [SerializeField] private GameObject drop_panel;
    public WeaponController weapon_controller;
    /// <summary>
    /// While set, Cvalification refuses new items, and drags and clicks are ignored.
    /// </summary>
    public bool block_slot;

    /// <summary>
    /// Runs Init with the scene's InventoryManager, so one must exist when the slot wakes.
    /// </summary>
    private void Awake()
    {
        Init(FindObjectOfType<InventoryManager>());
    }
    /// <summary>
    /// Copies shared references from the manager: the drag handlers need drop_panel and outpanel,
    /// and UpdateInsideSlots here hides every inside slot if no item is set.
    /// </summary>
    public void Init(InventoryManager inventoryManager)
    {
        weapon_controller = inventoryManager.weaponController;
        drop_panel = inventoryManager.drop_panel;
        UpdateInsideSlots();
        outpanel = inventoryManager.output_panel;
        // Remembered so the icon can return to this exact spot after being dragged.
        defPos = icon.transform.GetComponent<RectTransform>().localPosition;
        if (cloth_slot)
        {
            // Keeps the part before the first '[': for example "Body[jacket] - 80%" gives "Body",
            // so later labels don't repeat an old item.
            first_cloth_name = cloth_text.text.Split('[')[0];
        }
    }
    private void OnEnable()
    {
        // Writes the controller's ammo into the text when this is the current weapon slot; the
        // checks short-circuit before weapon_controller is touched.
        if (slotType != ItemType.none && item is weaponItem && weapon_controller.manager.current_weaponSlot == this)
        {
            RefreshText();
        }
        // A drop slot whose ground object is gone has nothing to show, so it removes itself.
        if(is_drop_slot && local_io == null)
        {
            Destroy(gameObject);
        }
    }
    private void OnDestroy()
    {
        // Mid-drag the icon may sit under outpanel rather than under this slot, so it is destroyed
        // explicitly.
        Destroy(icon.gameObject);
    }
    /// <summary>
    /// Amount is added to what the slot already holds, but durability is overwritten rather than
    /// merged. This overload leaves ammo alone, so a pistol or rifle in a weapon slot pushes this
    /// slot's existing ammo to the controller.
    /// </summary>
    public bool SetSlot(Item other_item, int amount, int durability)
    {
        // All state changes come after Cvalification passes, so a refused call leaves the slot
        // untouched.
        if (Cvalification(other_item,amount))
        {
            item = other_item;
            // Example: holding 3 and adding 2 gives 5; Cvalification has already made sure the sum
            // stays within item_max_amount.
            this.amount += amount;
            this.durability = durability;
            icon.sprite = other_item.item_sprite;
            if (slotType != ItemType.none && item is weaponItem)
            {
                // A weapon in a typed slot shows its fullSprite at native size instead of
                // item_sprite.
                icon.sprite = (item as weaponItem).fullSprite;
                icon.SetNativeSize();
            }
            // Alpha goes back to 1, because ClearSlot without a standart_icon leaves it at 0.
            icon.color = new Color(1, 1, 1, 1);
            isEmpty = false;
            if(slotType != ItemType.none && (item.item_type == ItemType.pistol || item.item_type == ItemType.rifle))
            {
                FindObjectOfType<WeaponController>().current_ammo = ammo;
            }
            // Inside slots and equipment are updated first, and RefreshText runs last, after the
            // ammo value has been written.
            UpdateInsideSlots();
            UpdateCloth();
            RefreshText();
            return true;
        } else
        {
            return false;
        }
    }
    /// <summary>
    /// Works like the three-argument overload, but also stores ammo, and the value pushed to the
    /// weapon controller is the ammo passed in; the drag handlers use this overload to carry ammo
    /// between slots.
    /// </summary>
    public bool SetSlot(Item other_item, int amount, int durability, int ammo)
    {
        if (Cvalification(other_item, amount))
        {
            item = other_item;
            this.amount += amount;
            this.durability = durability;
            this.ammo = ammo;
            icon.sprite = other_item.item_sprite;
            if (slotType != ItemType.none && item is weaponItem)
            {
                icon.sprite = (item as weaponItem).fullSprite;
                icon.SetNativeSize();
            }
            icon.color = new Color(1, 1, 1, 1);
            isEmpty = false;
            if (slotType != ItemType.none && (item.item_type == ItemType.pistol || item.item_type == ItemType.rifle))
            {
                FindObjectOfType<WeaponController>().current_ammo = ammo;
            }
            UpdateInsideSlots();
            UpdateCloth();
            RefreshText();
            return true;
        }
        else
        {
            return false;
        }
    }
    /// <summary>
    /// Fills the slot from a world ItemObject by copying its item, amount, durability and ammo;
    /// local_io is assigned before the check, so it stays set even when the item is refused.
    /// </summary>
    public bool SetSlot(ItemObject other_item_io)
    {
        local_io = other_item_io;
        Item other_item = other_item_io.item;
        int amount = other_item_io.amount;
        int durability = other_item_io.durability;
        int ammo = other_item_io.ammo;
        if (Cvalification(other_item, amount))
        {
            item = other_item;
            this.amount += amount;
            this.durability = durability;
            this.ammo = ammo;
            icon.sprite = other_item.item_sprite;
            if (slotType != ItemType.none && item is weaponItem)
            {
                icon.sprite = (item as weaponItem).fullSprite;
                icon.SetNativeSize();
            }
            icon.color = new Color(1, 1, 1, 1);
            isEmpty = false;
            if (slotType != ItemType.none && (item.item_type == ItemType.pistol || item.item_type == ItemType.rifle))
            {
                print(weapon_controller);
                print(ammo);
                FindObjectOfType<WeaponController>().current_ammo = ammo;
            }
            UpdateInsideSlots() ;
            UpdateCloth();
            RefreshText();
            return true;
        }
        else
        {
            return false;
        }

    }
    /// <summary>
    /// Only cloth_slot slots get past the first check. A non-weapon item dresses the character
    /// through SetClothByName with the asset name and writes a label such as "Body[jacket] - 80%".
    /// With no item, the clothing of that slotType and the melee weapon are cleared and the label
    /// becomes the name plus "[пусто]". A weapon also passes through that empty branch first, so
    /// clothing and melee are cleared before its label is written and WeaponManager switches to it.
    /// </summary>
    private void UpdateCloth()
    {
        if (!cloth_slot)
        {
            return;
        }
        if(item != null && !(item is weaponItem))
        {
            FindObjectOfType<AnimationManager>().SetClothByName(item.name);
            cloth_text.text = string.Format("{0}[{1}] - {2}%",first_cloth_name,item.item_name,durability);
        } else
        {
            FindObjectOfType<AnimationManager>().ClearClothByType(slotType);
            FindObjectOfType<MeleeController>().SetMeleeWeapon(null, null);
            cloth_text.text = first_cloth_name + "[пусто]";
        }
        if(item != null && item is weaponItem)
        {
            cloth_text.text = string.Format("{0} [{1}] - {2}%", first_cloth_name, item.item_name, durability);
            FindObjectOfType<WeaponManager>().SwichWeapon(item);
            icon.SetNativeSize();
        }
    }
    public void RefreshText()
    {
        // Without an item there is nothing to show; ClearSlot empties the text itself.
        if (item == null) { return; }
        // Stackable items show the count only when more than one fits, e.g. "5"; drop slots add
        // the name, as "[Name] - x5" or just "[Name]".
        if (item.stacable)
        {
            text_amount.text = item.item_max_amount > 1 ? amount.ToString() : "";
            if (is_drop_slot) { text_amount.text = item.item_max_amount > 1 ? "[" + item.item_name + "] - x" + amount.ToString() : "[" + item.item_name + "]"; }
        }
        else
        {
            // A single item with durability, other than a weapon and not in the melee slot, shows
            // its wear, such as "80%".
            if(item.use_durability && amount <= 1 && !(item is weaponItem) && slotType != ItemType.melee)
            {
                text_amount.text = is_drop_slot ? "[" + item.item_name + "] - " + durability.ToString() + "%" : durability.ToString() + "%";
                return;
            } else if(!item.stacable && !item.use_durability)
            {
                // Non-stackable items without durability follow the same count rules as stackable
                // ones.
                text_amount.text = item.item_max_amount > 1 ? amount.ToString() : "";
                if (is_drop_slot) { text_amount.text = item.item_max_amount > 1 ? "[" + item.item_name + "] - x" + amount.ToString() : "[" + item.item_name + "]"; }
            }
            else
            {
                // The remaining cases are non-stackable items with durability. A weapon in a
                // typed, non-melee, non-drop slot shows the controller's live ammo against
                // mag_size, e.g. "7/12", not this slot's ammo field.
                if (item is weaponItem && slotType != ItemType.melee && !is_drop_slot && slotType != ItemType.none)
                {
                    text_amount.text = weapon_controller.current_ammo.ToString() + "/" + (item as weaponItem).mag_size.ToString();
                    return;
                }
                else if(item is weaponItem && slotType == ItemType.none)
                {
                    // A weapon in a general slot or in the melee slot shows durability instead,
                    // with the name added in drop slots.
                    text_amount.text = is_drop_slot ? "[" + item.item_name + "] - " + durability.ToString() + "%" : durability.ToString() + "%";
                    return;
                }
                else if(item is weaponItem && slotType == ItemType.melee)
                {
                    text_amount.text = is_drop_slot ? "[" + item.item_name + "] - " + durability.ToString() + "%" : durability.ToString() + "%";
                    return;
                }
                // Anything else, such as a stack of several durability items, gets no label.
                text_amount.text = "";
            }
        }
    }
    /// <summary>
    /// The checks run in a fixed order and the first failing one decides; a filled slot can only
    /// take more of the same asset.
    /// </summary>
    private bool Cvalification(Item item, int amount)
    {
        if(item == null)
        {
            Debug.Log("item null! in " + gameObject.name);
            return false;
        }
        if (block_slot)
        {
            Debug.Log("Слот заблокирован");
            return false;
        }
        // Inactive inside slots refuse items, but drop slots accept them while inactive.
        if(!gameObject.activeSelf && !is_drop_slot)
        {
            Debug.Log("slot not active " + gameObject.name);
            return false;
        }
        // A filled slot refuses any different asset; the comparison is by reference.
        if (this.item != null && this.item != item)
        {
            return false;
        }
        // After the check above, item != this.item here means the slot is empty, so this limit
        // only applies to a first placement.
        if (item.use_durability && !item.stacable && this.amount + amount > item.item_max_amount && item != this.item)
        {
            Debug.Log("Нельзя добавить т.к предмет не стакается или не подходит: " + item.item_name);
            return false;
        }
        // General slots (ItemType.none) skip the type match.
        if (item.item_type != slotType && slotType != ItemType.none)
        {
            Debug.Log("Нельзя добавить т.к типы предмета и слота не совпадают: " + item.item_name);
            return false;
        }
        // Capacity example: with item_max_amount 10 and 7 held, adding 4 gives 11 and is refused,
        // while adding 3 fits.
        if (this.amount + amount > item.item_max_amount)
        {
            Debug.Log("Нехватает места что бы добавить в инвентарь: " + item.item_name);
            return false;
        }
        return true;
    }
    
    public void ClearSlot()
    {
        // Inside slots are emptied first, and their contents are dropped through
        // InventoryManager.DropItem. UpdateInsideSlots(0) ends with UpdateCloth while the old item
        // is still set, so the final UpdateCloth is what shows the slot as empty.
        UpdateInsideSlots(0);
        if (!standart_icon)
        {
            icon.color = new Color(1, 1, 1, 0);
            icon.sprite = null;
        }
        else
        {
            icon.sprite = standart_icon;
        }
        // This test needs the old item, so the fields are reset only afterwards.
        if(slotType != ItemType.none && item is weaponItem)
        {
            icon.SetNativeSize();
        }
        text_amount.text = "";
        item = null;
        amount = 0;
        durability = 0;
        ammo = 0;
        isEmpty = true;
        UpdateCloth();
    }
    /// <summary>
    /// For callers that changed amount directly: zero or below empties the slot, otherwise only the
    /// label is refreshed.
    /// </summary>
    public void UpdateAmount()
    {
        if(amount <= 0)
        {
            ClearSlot();
        } else
        {
            RefreshText();
        }
    }

    /// <summary>
    /// Puts the icon back at the slot's local origin; drag end uses defPos instead.
    /// </summary>
    public void RePos()
    {
        icon.transform.SetParent(transform);
        icon.transform.SetSiblingIndex(0);
        icon.GetComponent<RectTransform>().localPosition = Vector2.zero;
    }
    /// <summary>
    /// Shows as many inside slots as the current item's slot_count. Example: with slot_count 2 and
    /// four inside slots, 0 and 1 stay active, while 2 and 3 are hidden once empty or once their
    /// contents are dropped. A slot whose drop is refused stays active and keeps its item. With no
    /// item, all of them are hidden without dropping their contents.
    /// </summary>
    public void UpdateInsideSlots()
    {
        for (int i = 0; i < insideSlots.Length; ++i)
        {
            if (item != null)
            {
                if (i + 1 > item.slot_count)
                {
                    if (insideSlots[i].isEmpty)
                    {
                        insideSlots[i].ClearSlot();
                        insideSlots[i].gameObject.SetActive(false);
                        continue;
                    }
                    else
                    {
                        bool canDrop = FindObjectOfType<InventoryManager>().DropItem(insideSlots[i].item, insideSlots[i].amount,insideSlots[i].durability,insideSlots[i].ammo);
                        if (canDrop)
                        {
                            insideSlots[i].ClearSlot();
                            insideSlots[i].gameObject.SetActive(false);
                            continue;
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
                else
                {
                    insideSlots[i].gameObject.SetActive(true);
                }
            }
            else
            {
                insideSlots[i].gameObject.SetActive(false);
                continue;
            }
        }
    }
    /// <summary>
    /// Applies the same rule with an explicit count and no null-item case; ClearSlot passes 0, so
    /// every filled inside slot is dropped. It ends with UpdateCloth.
    /// </summary>
    public void UpdateInsideSlots(int slot_count)
    {
        for (int i = 0; i < insideSlots.Length; ++i)
        {
            if (i + 1 > slot_count)
            {
                if (insideSlots[i].isEmpty)
                {
                    insideSlots[i].ClearSlot(); insideSlots[i].gameObject.SetActive(false);
                    continue;
                }
                else
                {
                    bool canDrop = FindObjectOfType<InventoryManager>().DropItem(insideSlots[i].item, insideSlots[i].amount, insideSlots[i].durability,insideSlots[i].ammo);
                    if (canDrop)
                    {
                        insideSlots[i].ClearSlot();
                        insideSlots[i].gameObject.SetActive(false);
                        continue;
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            else
            {
                insideSlots[i].gameObject.SetActive(true);
            }
        }
        UpdateCloth();
    }

    /// <summary>
    /// Empty or blocked slots don't drag. While the icon follows the pointer it sits under
    /// outpanel, and non-drop slots show the drop panel.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (item == null || block_slot)
        {
            return;
        }
        if (!is_drop_slot) { drop_panel.SetActive(true); }
        lastMousePosition = eventData.position;
        icon.transform.SetParent(outpanel.transform);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (item == null || block_slot)
        {
            return;
        }
        RectTransform rectTransform = icon.GetComponent<RectTransform>();
        // On each drag event the icon moves halfway to the pointer: for example, 100 px away
        // becomes 50 px.
        rectTransform.position = Vector2.Lerp(rectTransform.position, Input.mousePosition, 0.5f);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // Only a release over a raycast UI object does anything; otherwise just the icon reset at
        // the end runs.
        if (eventData.pointerCurrentRaycast.gameObject)
        {
            if (eventData.pointerCurrentRaycast.gameObject.GetComponent<Slot>())
            {
                Slot selectedSlot = eventData.pointerCurrentRaycast.gameObject.GetComponent<Slot>();
                // This return also skips the icon reset below; OnPointerUp resets the icon too.
                if (selectedSlot == this || item == null) { return; }
                // таре
                if (!selectedSlot.isEmpty)
                {
                    // Duct tape dropped on a filled pants, backpack, body, head or shield slot
                    // opens the item menu with that slot as select_slot; the move checks below
                    // still run afterwards.
                    if (selectedSlot.slotType == ItemType.pants || selectedSlot.slotType == ItemType.backpack || selectedSlot.slotType == ItemType.body || selectedSlot.slotType == ItemType.head || selectedSlot.slotType == ItemType.shield)
                    {
                        if (item.name == "duct tape")
                        {
                            FindObjectOfType<InventoryManager>().item_menu_panel.transform.position = eventData.position - new Vector2(10, 10);
                            FindObjectOfType<InventoryManager>().item_menu_panel.GetComponent<ItemMenu>().usesItem = this.item;
                            FindObjectOfType<InventoryManager>().item_menu_panel.GetComponent<ItemMenu>().usesSlot = this;
                            FindObjectOfType<InventoryManager>().item_menu_panel.GetComponent<ItemMenu>().select_slot = selectedSlot;
                            FindObjectOfType<InventoryManager>().item_menu_panel.SetActive(true);
                        }
                    }
                }
                if (!selectedSlot.isEmpty)
                {
                    // A sewing kit works the same way, but the shield slot is not one of its
                    // targets.
                    if (selectedSlot.slotType == ItemType.pants || selectedSlot.slotType == ItemType.backpack || selectedSlot.slotType == ItemType.body || selectedSlot.slotType == ItemType.head)
                    {
                        if (item.name == "sewing Kit")
                        {
                            FindObjectOfType<InventoryManager>().item_menu_panel.transform.position = eventData.position - new Vector2(10, 10);
                            FindObjectOfType<InventoryManager>().item_menu_panel.GetComponent<ItemMenu>().usesItem = this.item;
                            FindObjectOfType<InventoryManager>().item_menu_panel.GetComponent<ItemMenu>().usesSlot = this;
                            FindObjectOfType<InventoryManager>().item_menu_panel.GetComponent<ItemMenu>().select_slot = selectedSlot;
                            FindObjectOfType<InventoryManager>().item_menu_panel.SetActive(true);
                        }
                    }
                }
                // Marks that one of the three actions (move to an empty slot, stack, swap) has
                // handled the drop, so the later ones are skipped.
                bool moved = false;
                if (selectedSlot.isEmpty)
                {
                    // The target takes the move only if its type matches the item or it is a
                    // general slot; SetSlot then runs the full Cvalification.
                    if (selectedSlot.slotType == item.item_type || selectedSlot.slotType == ItemType.none)
                    {
                        bool canSet = selectedSlot.SetSlot(item, amount, durability, ammo);
                        // A refused move leaves this slot as it is. A drop slot moved into the
                        // inventory removes its ground object and then itself.
                        if (canSet && !is_drop_slot) { ClearSlot(); }
                        else if (canSet)
                        {
                            Destroy(local_io.gameObject);
                            Destroy(gameObject);
                        }
                        // Set even when SetSlot refuses, so an empty target never falls through to
                        // stacking or swapping.
                        moved = true;
                    }
                }
                // Stacking needs the same stackable asset on both sides and does not go through
                // Cvalification.
                if(!moved && selectedSlot.item != null && selectedSlot.item == item && selectedSlot.item.stacable)
                {
                    if (selectedSlot.slotType == item.item_type || selectedSlot.slotType == ItemType.none)
                    {
                        // Adds into the target first. Example: max 10, target 7, this slot 5 gives
                        // summ 12 and overflow 2, so this slot keeps 2 (and so does its ground
                        // object for a drop slot) and the target is capped at 10.
                        int summ = selectedSlot.amount += amount;
                        int overflow = 0;
                        if(summ > item.item_max_amount)
                        {
                            overflow = summ - item.item_max_amount;
                            amount = overflow;
                            if (is_drop_slot) { local_io.amount = overflow; }
                            selectedSlot.amount = item.item_max_amount;
                            RefreshText();
                        }
                        else
                        {
                            // Everything fitted, so the source empties; for a drop slot, its
                            // ground object and the slot itself are destroyed.
                            if (!is_drop_slot) { ClearSlot(); }
                            else
                            {
                                Destroy(local_io.gameObject);
                                Destroy(gameObject);
                            }
                        }
                        selectedSlot.RefreshText();
                        moved = true;
                    }
                }
                if (!moved)
                {
                    if (!is_drop_slot)
                    {
                        // A swap happens only between filled slots of the same slotType. The
                        // target's item is reloaded from Resources using item_path and the asset
                        // name, and its values are saved before it is cleared.
                        if (selectedSlot.item != null && item != null && selectedSlot.slotType == slotType)
                        {
                            Item tempItem = (Item)Resources.Load("Items/" + selectedSlot.item.item_path + selectedSlot.item.name);
                            int tempItemDurab = selectedSlot.durability;
                            int tempAmount = selectedSlot.amount;
                            int tempAmmo = selectedSlot.ammo;
                            selectedSlot.ClearSlot();
                            // SetSlot results are not checked; each side is cleared before
                            // refilling because SetSlot adds to amount rather than replacing it.
                            selectedSlot.SetSlot(item,amount,durability,ammo);
                            ClearSlot();
                            SetSlot(tempItem, tempAmount, tempItemDurab,tempAmmo);
                        }
                    }
                    else
                    {
                        // From a drop slot, the target's previous contents are spawned on the
                        // ground at the ground object's position, then the same swap runs, and
                        // this slot and its old ground object are destroyed.
                        if (selectedSlot.item != null && item != null && selectedSlot.slotType == slotType)
                        {
                            Item tempItem = (Item)Resources.Load("Items/" + selectedSlot.item.item_path + selectedSlot.item.name);
                            int tempItemDurab = selectedSlot.durability;
                            int tempAmount = selectedSlot.amount;
                            int tempAmmo = selectedSlot.ammo;
                            InventoryManager.instSpawnItem(tempItem, tempAmount, tempItemDurab,tempAmmo,local_io.transform.position);
                            selectedSlot.ClearSlot();
                            selectedSlot.SetSlot(item, amount, durability,ammo);
                            ClearSlot();
                            SetSlot(tempItem, tempAmount, tempItemDurab,tempAmmo);
                            Destroy(local_io.gameObject);
                            Destroy(gameObject);
                        }
                    }
                }
            }
            // Dropping on the object named "drop panel" throws the whole stack to the ground; a
            // refused drop keeps it in the slot.
            if (eventData.pointerCurrentRaycast.gameObject.name == "drop panel" && !is_drop_slot)
            {
                if (FindObjectOfType<InventoryManager>().DropItem(item,amount,durability,ammo)) { ClearSlot(); }
            }
        }
        // Whatever happened above, the icon always returns to defPos and the drop panel is hidden.
        icon.transform.SetParent(transform);
        icon.transform.SetSiblingIndex(0);
        icon.GetComponent<RectTransform>().localPosition = defPos;
        if (!is_drop_slot) { drop_panel.SetActive(false); }
    }

    /// <summary>
    /// A click on a filled inventory slot opens the item menu 10 px left of and below the pointer
    /// for this item and slot; no select_slot is set here.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (item == null || is_drop_slot || block_slot)
        {
            return;
        }
        else
        {
            FindObjectOfType<InventoryManager>().item_menu_panel.transform.position = eventData.position - new Vector2(10,10);
            FindObjectOfType<InventoryManager>().item_menu_panel.GetComponent<ItemMenu>().usesItem = item;
            FindObjectOfType<InventoryManager>().item_menu_panel.GetComponent<ItemMenu>().usesSlot = this;
            FindObjectOfType<InventoryManager>().item_menu_panel.SetActive(true);
            if (!is_drop_slot) { drop_panel.SetActive(false); }
        }
    }

    /// <summary>
    /// Any release restores the icon and hides the drop panel, which also covers presses that ended
    /// without a drag.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        icon.transform.SetParent(transform);
        icon.transform.SetSiblingIndex(0);
        icon.GetComponent<RectTransform>().localPosition = defPos;
        if (!is_drop_slot) { drop_panel.SetActive(false); }
    }
}
