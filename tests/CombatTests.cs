using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>J16 throwing, J17 building, J18 firearms, J19 bullets, J20 melee.</summary>
public class CombatTests
{
    /// <summary>A session with the item in Slot1 and the inventory open, as after picking it up.</summary>
    private static Play With(string item, int amount, params string[] commands)
    {
        var play = new Play();
        play.Get<Slot>("Slot1").SetSlot(play.world.items[item], amount, 100);
        return play.Do("call GameManager InventoryManager.OpenInventory").Do(commands);
    }

    private static GameObject Clone(string name) => GameObject.Find(name + "(Clone)");
    private static GameObject Hand(Play play, string name) => play.Find("hand").transform.Find(name).gameObject;

    [Fact]
    public void J16_a_grenade_flies_to_the_tap_and_explodes_after_its_fuse()
    {
        // The camera is on the player at 0,0: screen x 1392 is 4 units to the right.
        var play = With("f1_grenade", 2, "click Slot1", "call ItemMenu ItemMenu.UseItem");
        Assert.False(play.Find("Inventory").activeSelf);
        Assert.Equal(1, play.Get<Slot>("Slot1").amount);
        play.Do("click ThrowLayer 1392 540");
        var grenade = Clone("f1_grenade");
        // Force 100 + 30 per unit of distance, 220 right and 110 up, turned onto the line by the offset.
        Assert.Equal(220 * Mathf.Sqrt(1.25f) * 0.02f, grenade.GetComponent<Rigidbody2D>().velocity.x, 3);
        Assert.Equal(0, grenade.GetComponent<Rigidbody2D>().velocity.y, 3);
        play.Do("wait 1.5");
        Assert.InRange(grenade.transform.position.x, 3.9f, 4f);
        Assert.Equal(Vector2.zero, grenade.GetComponent<Rigidbody2D>().velocity);
        Assert.Null(Clone("explosion"));
        play.Do("wait 1.6");
        Assert.Null(Clone("f1_grenade"));
        Assert.Equal(11, Clone("explosion").layer);
        Assert.Equal(grenade.transform.position, Clone("explosion").transform.position);
    }

    [Fact]
    public void J16_a_molotov_spreads_its_flames_and_a_second_tap_throws_nothing()
    {
        var play = With("molotov cocktail", 1, "click Slot1", "call ItemMenu ItemMenu.UseItem", "click ThrowLayer 960 900");
        // The molotov has no Grenade: it is not stopped at the point, drag slows it.
        Assert.True(Clone("molotov cocktail").GetComponent<Rigidbody2D>().velocity.y > 0);
        Assert.False(play.Get<Image>("ThrowLayer").raycastTarget);
        play.Do("click ThrowLayer 960 900");
        Assert.Single(Object.FindObjectsOfType<Molotov>());
        play.Do("wait 1.9");
        Assert.Null(Clone("flame"));
        play.Do("wait 0.2");
        var molotov = Clone("molotov cocktail").transform.position;
        var flames = Object.FindObjectsOfType<Transform>().Where(t => t.name == "flame(Clone)").ToList();
        Assert.Equal(5, flames.Count);
        Assert.All(flames, f => Assert.InRange(Vector2.Distance(f.position, molotov), 0.5f, 2.6f));
        Assert.True(Clone("molotov cocktail").GetComponent<ParticleSystem>().isPlaying);
        play.Do("wait 0.6");
        Assert.Null(Clone("molotov cocktail"));
    }

    [Fact]
    public void J17_barbed_wire_ghost_follows_the_drag_turns_vertical_and_is_built()
    {
        var play = With("barbedwire", 1, "click Slot1", "call ItemMenu ItemMenu.UseItem");
        var brush = play.Find("Brush");
        var sprite = brush.GetComponent<SpriteRenderer>();
        Assert.True(brush.activeSelf);
        Assert.True(play.Find("BuildButtons").activeSelf);
        Assert.False(play.Find("Inventory").activeSelf);
        // Halfway from Envi at 8,0 to the player at 0,0.
        Assert.True(brush.transform.position == new Vector3(4, 0));
        Assert.Equal("barbedwire ghost", sprite.sprite.name);
        play.Do("drag BuildLayer BuildLayer 960 756");
        Assert.True(brush.transform.position == new Vector3(2, 1));
        play.Do("click RotateButton");
        Assert.Equal("barbedwire vertical ghost", sprite.sprite.name);
        play.Do("click BuildButton");
        Assert.True(Clone("barbedwire vertical").transform.position == new Vector3(2, 1));
        Assert.Null(Clone("barbedwire"));
        Assert.True(play.Get<Animator>("Character").GetBool("interact"));
        Assert.False(brush.activeSelf);
        Assert.False(play.Find("BuildButtons").activeSelf);
    }

    [Fact]
    public void J17_a_claymore_turns_the_ghost_and_cancel_builds_nothing()
    {
        var play = With("claymore", 1, "click Slot1", "call ItemMenu ItemMenu.UseItem", "click RotateButton");
        var brush = play.Find("Brush");
        Assert.Equal(90, brush.transform.eulerAngles.z, 2);
        Assert.Equal("claymore ghost", brush.GetComponent<SpriteRenderer>().sprite.name);
        play.Do("click BuildButton");
        // The piece takes the ghost's turn: angle is one step ahead, hence angle - 90.
        Assert.Equal(90, Clone("claymore").transform.eulerAngles.z, 2);

        play = With("claymore", 1, "click Slot1", "call ItemMenu ItemMenu.UseItem", "click CancelButton");
        Assert.False(play.Find("Brush").activeSelf);
        Assert.False(play.Get<Image>("BuildLayer").raycastTarget);
        Assert.Null(Clone("claymore"));
        Assert.Null(play.Get<Slot>("Slot1").item);
    }

    /// <summary>The rifle dragged into its slot, 60 rounds of its ammo in Slot2.</summary>
    private static Play Armed()
    {
        var play = With("ak74", 1);
        play.Get<Slot>("Slot2").SetSlot(play.world.items["5.45x39"], 60, 100);
        return play.Do("drag Slot1 RifleSlot");
    }

    [Fact]
    public void J18_rifle_reloads_fires_a_volley_with_spread_and_scopes()
    {
        var play = Armed();
        var gun = play.Get<WeaponController>("Player");
        Assert.Equal("ak74", play.Get<WeaponManager>("WeaponManager").current_weapon_item.name);
        Assert.True(play.Find("AimStick").activeSelf);
        Assert.True(play.Get<Animator>("Character").GetBool("with weapon"));
        play.Do("click ReloadButton", "wait 1.9");
        Assert.Equal(30, play.Get<Slot>("Slot2").amount);
        Assert.Equal(0, gun.current_ammo);
        play.Do("wait 0.2");
        Assert.Equal(30, gun.current_ammo);
        Assert.Equal("30/30", play.Get<Slot>("RifleSlot").text_amount.text);

        play.Do("stick AimStick 0.4 0", "wait 0.5");
        Assert.Equal(30, gun.current_ammo);
        play.Do("stick AimStick 1 0", "wait 0.49");
        Assert.Equal(25, gun.current_ammo);
        var bullets = Object.FindObjectsOfType<Bullet>();
        Assert.Equal(5, bullets.Length);
        Assert.Contains(bullets, b => b.transform.eulerAngles.z > 1 && b.transform.eulerAngles.z < 359);
        Assert.True(play.Get<PlayerMove>("Player").stopmove);
        Assert.NotNull(Clone("AngryTo"));
        play.Do("wait 3");
        Assert.Equal(0, gun.current_ammo);

        play.Do("stick AimStick 0 0", "click ScopeButton");
        Assert.Equal(8, Camera.main.orthographicSize);
        Assert.True(play.Find("AimMarker").activeSelf);
        play.Do("click ScopeButton");
        Assert.Equal(5, Camera.main.orthographicSize);
    }

    [Fact]
    public void J18_reload_takes_only_what_is_missing_and_what_is_there()
    {
        var play = Armed();
        var gun = play.Get<WeaponController>("Player");
        var ammo = play.Get<Slot>("Slot2");
        ammo.amount = 10;
        gun.current_ammo = 12;
        play.Do("click ReloadButton");
        Assert.Null(ammo.item);
        // Locked until the animation ends: no switch, no second reload.
        play.Do("click SwitchWeaponButton", "click ReloadButton", "wait 2.1");
        Assert.Equal(22, gun.current_ammo);
        Assert.Equal(22, play.Get<Slot>("RifleSlot").ammo);
        Assert.Equal(1, play.Field("WeaponManager", "WeaponManager", "id_slot"));

        ammo.SetSlot(play.world.items["5.45x39"], 50, 100);
        play.Do("click ReloadButton", "wait 2.1");
        Assert.Equal(30, gun.current_ammo);
        Assert.Equal(42, ammo.amount);
        // A full magazine, or no ammo in the inventory, starts no reload.
        play.Do("click ReloadButton");
        Assert.False(play.Find("ReloadImage").activeSelf);
        gun.current_ammo = 5;
        ammo.ClearSlot();
        play.Do("click ReloadButton");
        Assert.False(play.Find("ReloadImage").activeSelf);
    }

    [Fact]
    public void J18_switching_skips_empty_firearm_slots_and_picks_slots()
    {
        var play = Armed();
        var manager = play.Get<WeaponManager>("WeaponManager");
        var knife = play.world.items["knife"];
        play.Get<Slot>("Slot3").SetSlot(knife, 1, 100);
        play.Do("drag Slot3 MeleeSlot");
        Assert.Equal(knife, manager.current_weapon_item);
        Assert.Equal(30, play.Field("Melee", "MeleeController", "damage"));
        Assert.False(play.Find("AimStick").activeSelf);
        // Melee, rifle, then past the empty pistol slot back to melee.
        play.Do("click SwitchWeaponButton");
        Assert.Equal("rifle", play.Get<Image>("SwitchWeaponButton").sprite.name);
        play.Do("click SwitchWeaponButton");
        Assert.Equal(0, play.Field("WeaponManager", "WeaponManager", "id_slot"));
        Assert.Equal("melee", play.Get<Image>("SwitchWeaponButton").sprite.name);
        Assert.True(play.Find("AttackButton").activeSelf);
        Assert.False(play.Get<Animator>("Character").GetBool("with weapon"));

        play.Do("call WeaponManager WeaponManager.SetWeaponBySlot RifleSlot");
        Assert.Equal("ak74", manager.current_weapon_item.name);
        Assert.True(Hand(play, "ak74").activeSelf);
        play.Do("call WeaponManager WeaponManager.SwichWeapon knife");
        Assert.Equal(knife, manager.current_weapon_item);
        Assert.True(Hand(play, "knife").activeSelf);
    }
}
