/*
 * Tracks the selected entry of weaponSlots and keeps animations, ammo, camera zoom and buttons in
 * line with it. Slot 0 goes to the melee controller and the other slots to WeaponController.
 * StartReload takes ammo from the inventory and shows reload_image; Reload adds that ammo when
 * ReloadEnd.EndRealod runs. No switch happens while reload_image is active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WeaponManager : MonoBehaviour
{
    public GameObject weaponJoystick;
    public GameObject reloadBtt;
    public GameObject scopeBtt;
    public weaponItem current_weapon_item;

    public InventoryManager inventory_manager;
    public AnimationManager animation_manager;
    public AnimationController animation_controller;
    public WeaponController weapon_controller;
    public MeleeController melee_controller;
    public Camera mecamera;

    public GameObject reload_image;
    public Image swichImage;
    public Sprite[] swichSprites;

    [SerializeField] int id_slot;

    public List<Slot> weaponSlots;
    public Slot current_weaponSlot;

    [SerializeField] int collect_amount;

    /// <summary>
    /// Subscribing Reload here links the end of the reload animation back to this manager.
    /// </summary>
    private void Start()
    {
        mecamera = Camera.main;
        reload_image.GetComponent<ReloadEnd>().end_reload_act += Reload;
        current_weaponSlot = weaponSlots[id_slot];
    }

    /// <summary>
    /// Steps slot by slot, wrapping at the end, until the slot holding weapon is found; after Count
    /// steps without a match it is back on the start slot. last_id moves in step with id_slot, so
    /// RefreshUI gets equal values and toggles the melee buttons.
    /// </summary>
    public void SwichWeapon(Item weapon)
    {
        if (reload_image.activeSelf || current_weaponSlot.block_slot) return;
        // While scoped, this toggles the scope off. From slot 0, it resets the camera to size 5
        // and hides the aim marker.
        if (weapon_controller.inScope || id_slot==0)
            Scope();
        int last_id = id_slot;

        for (int i = 0; i < weaponSlots.Count; i++)
        {
            last_id = last_id < weaponSlots.Count - 1 ? last_id + 1 : 0;
            last_id = Mathf.Clamp(last_id, 0, weaponSlots.Count);

            id_slot = id_slot < weaponSlots.Count - 1 ? id_slot + 1 : 0;
            id_slot = Mathf.Clamp(id_slot, 0, weaponSlots.Count);

            current_weaponSlot = weaponSlots[id_slot];
            current_weapon_item = current_weaponSlot.item as weaponItem;

            if (weapon == current_weapon_item)
            {
                break;
            }
        }
        if (current_weapon_item == null || current_weapon_item.item_type == ItemType.melee)
        {
            if (current_weapon_item != null && current_weapon_item.item_type == ItemType.melee)
                weapon_controller.scope_direction.SetActive(false);
        }
        // An empty slot other than 0 stops here, before any sprite, ammo or UI update.
        if (current_weapon_item == null && id_slot != 0)
            return;

        swichImage.sprite = swichSprites[id_slot];
        weapon_controller.current_ammo = current_weaponSlot.ammo;
        if (current_weapon_item != null)
        {
            animation_manager.SetClothByName(current_weapon_item.name);
        }

        // An empty slot 0 clears worn items of that slot type. A ranged slot hands the item to
        // WeaponController, and a filled slot 0 configures the melee controller.
        if (id_slot == 0 && current_weapon_item == null)
        {
            animation_manager.ClearClothByType(current_weaponSlot.slotType);
        }
        else if (id_slot != 0)
        {
            weapon_controller.Set(current_weapon_item);
        }
        else if (id_slot == 0 && current_weapon_item != null)
        {
            melee_controller.SetMeleeWeapon(current_weapon_item, current_weaponSlot);
        }
        RefreshUI(last_id);
    }

    public void SwichWeapon()
    {
        if (reload_image.activeSelf || current_weaponSlot.block_slot) return;
        if (weapon_controller.inScope || id_slot == 0)
            Scope();
        int last_id = id_slot;
        last_id = last_id < weaponSlots.Count - 1 ? last_id + 1 : 0;
        last_id = Mathf.Clamp(last_id, 0, weaponSlots.Count);

        id_slot = id_slot < weaponSlots.Count - 1 ? id_slot + 1 : 0;
        id_slot = Mathf.Clamp(id_slot, 0, weaponSlots.Count);

        current_weaponSlot = weaponSlots[id_slot];
        current_weapon_item = current_weaponSlot.item as weaponItem;
        if (current_weapon_item == null || current_weapon_item.item_type == ItemType.melee)
        {
            if (current_weapon_item != null && current_weapon_item.item_type == ItemType.melee)
                weapon_controller.scope_direction.SetActive(false);
        }
        // Empty ranged slots are skipped by recursing. Slot 0 passes even when empty, so the chain
        // stops there at the latest: with three slots, starting at 1 with slot 2 empty, it goes to
        // 2 and then 0.
        if (current_weapon_item == null && id_slot != 0)
        {
            SwichWeapon();
            return;
        }
        swichImage.sprite = swichSprites[id_slot];
        weapon_controller.current_ammo = current_weaponSlot.ammo;
        if (current_weapon_item != null)
        {
            animation_manager.SetClothByName(current_weapon_item.name);
        }

        if (id_slot == 0 && current_weapon_item == null)
        {
            animation_manager.ClearClothByType(current_weaponSlot.slotType);
        }
        else if (id_slot != 0)
        {
            weapon_controller.Set(current_weapon_item);
        }
        else if (id_slot == 0 && current_weapon_item != null)
        {
            melee_controller.SetMeleeWeapon(current_weapon_item, current_weaponSlot);
        }
        RefreshUI(last_id);
    }

    /// <summary>
    /// Selects a slot by its index in weaponSlots and updates sprite, ammo and appearance. It does
    /// not touch the scope, RefreshUI or the melee controller.
    /// </summary>
    public void SetWeaponBySlot(Slot slot)
    {
        if (reload_image.activeSelf) return;
        id_slot = weaponSlots.IndexOf(slot);
        current_weaponSlot = weaponSlots[id_slot];
        current_weapon_item = current_weaponSlot.item as weaponItem;
        swichImage.sprite = swichSprites[id_slot];
        weapon_controller.current_ammo = current_weaponSlot.ammo;
        if (current_weapon_item != null)
        {
            animation_manager.SetClothByName(current_weapon_item.name);
        }

        if (id_slot == 0 && current_weapon_item == null && current_weaponSlot != null)
        {
            animation_manager.ClearClothByType(current_weaponSlot.slotType);
        }
        else if (id_slot != 0 && current_weapon_item != null)
        {
            weapon_controller.Set(current_weapon_item);
        }
    }

    /// <summary>
    /// The block makes both SwichWeapon overloads return until Reload clears it. A larger
    /// reload_time plays the animation faster.
    /// </summary>
    public void StartReload()
    {
        if (Cvalificate())
        {
            current_weaponSlot.block_slot = true;
            Calculate();
            reload_image.GetComponent<Animator>().speed = current_weapon_item.reload_time;
            reload_image.SetActive(true);
        }
    }

    /// <summary>
    /// Calculate fixed collect_amount when the reload started. Writing the total back to the slot
    /// keeps it after switching away.
    /// </summary>
    public void Reload()
    {
        weapon_controller.current_ammo += collect_amount;
        current_weaponSlot.block_slot = false;
        current_weaponSlot.ammo = weapon_controller.current_ammo;
        current_weaponSlot.RefreshText();
    }

    /// <summary>
    /// Allowed only when no reload is running, a weapon is selected, the magazine is below mag_size
    /// and the inventory has a slot for its ammo.
    /// </summary>
    bool Cvalificate()
    {
        if (reload_image.activeSelf)
            return false;
        if (current_weapon_item == null || current_weaponSlot == null)
            return false;
        if (weapon_controller.current_ammo == current_weapon_item.mag_size)
            return false;
        if (inventory_manager.GetSlotByItem(current_weapon_item.ammo) == null)
            return false;
        return true;
    }

    /// <summary>
    /// Takes what the magazine lacks, or the whole stock if that is less. With mag 30, 12 loaded
    /// and 50 in stock, 18 are collected and 32 stay. With 10 in stock, all 10 are collected and
    /// the stack drops to 0.
    /// </summary>
    private void Calculate()
    {
        Slot slot = inventory_manager.GetSlotByItem(current_weapon_item.ammo);
        int stock_ammo = slot.amount;
        int missing_ammo = current_weapon_item.mag_size - weapon_controller.current_ammo;
        if (stock_ammo >= missing_ammo)
        {
            stock_ammo -= missing_ammo;
            slot.amount = stock_ammo;
            slot.UpdateAmount();
            collect_amount = missing_ammo;

        }
        else
        {
            collect_amount = stock_ammo;
            stock_ammo = 0;
            slot.amount = stock_ammo;
            slot.UpdateAmount();
        }
    }

    /// <summary>
    /// An empty selection or slot 0 hides the gun controls and clears both weapon animation flags.
    /// The same index flips the melee buttons; a different one shows them.
    /// </summary>
    private void RefreshUI(int last_id)
    {
        if (id_slot == 0 || current_weaponSlot == null || current_weapon_item == null)
        {
            weaponJoystick.SetActive(false);
            reloadBtt.SetActive(false);
            scopeBtt.SetActive(false);
            if (last_id == id_slot)
            {
                melee_controller.attact_btt.SetActive(!melee_controller.attact_btt.activeSelf);
                melee_controller.switch_enemy_btt.SetActive(!melee_controller.switch_enemy_btt.activeSelf);
            }
            else
            {
                melee_controller.attact_btt.SetActive(true);
                melee_controller.switch_enemy_btt.SetActive(true);
            }
            animation_controller.anim.SetBool("with weapon", false);
            animation_controller.anim.SetBool("with pistol", false);
            return;
        }
        weaponJoystick.SetActive(true);
        reloadBtt.SetActive(true);
        scopeBtt.SetActive(true);
        melee_controller.attact_btt.SetActive(false);
        melee_controller.switch_enemy_btt.SetActive(false);
        // Only rifle and pistol set the flags; other types leave them unchanged.
        if (current_weapon_item.item_type == ItemType.rifle)
        {
            animation_controller.anim.SetBool("with weapon", true);
            animation_controller.anim.SetBool("with pistol", false);
        }
        if (current_weapon_item.item_type == ItemType.pistol)
        {
            animation_controller.anim.SetBool("with pistol", true);
            animation_controller.anim.SetBool("with weapon", false);
        }
    }
    /// <summary>
    /// Needs a selected item. Slot 0 forces size 5 and hides the marker; other slots toggle inScope
    /// and zoom to scope_range or back to 5.
    /// </summary>
    public void Scope()
    {
        if (weapon_controller == null || current_weapon_item==null)
            return;
        if (id_slot==0)
        {
            mecamera.orthographicSize = 5f;
            weapon_controller.scope_direction.SetActive(false);
            return;
        }

        weapon_controller.inScope = !weapon_controller.inScope;
        mecamera.orthographicSize = weapon_controller.inScope ? current_weapon_item.scope_range : 5f;
        weapon_controller.scope_direction.SetActive(weapon_controller.inScope);
    }
}
