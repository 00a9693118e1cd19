/*
 * Checks throwing, building, firearms, bullets and melee through scripted sessions. Each test
 * builds a Play, fills inventory slots directly, then drives it with text commands (click, drag,
 * stick, call, wait) and asserts on scene objects, components and fields. With and Armed create
 * the shared starting states, Clone finds spawned copies, and Shoot taps the aim stick briefly.
 * Assertions sit between wait commands, so each one depends on the total time waited before it;
 * changing a wait length shifts which phase of a throw, reload or attack is seen.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Throwing, building, firearms, bullets, melee.</summary>
public class CombatTests
{
    /// <summary>A session with the item in Slot1 and the inventory open, as after picking it up.</summary>
    private static Play With(string item, int amount, params string[] commands)
    {
        var play = new Play();
        // Fills Slot1 directly instead of through a pickup; every test in both files passes 100 as
        // the third argument.
        play.Get<Slot>("Slot1").SetSlot(play.world.items[item], amount, 100);
        // The inventory is opened before the caller's commands, so they start from the same state
        // as after a pickup; the commands then run in the order given.
        return play.Do("call GameManager InventoryManager.OpenInventory").Do(commands);
    }

    /// <summary>
    /// Unity names copies made by Instantiate with a "(Clone)" suffix; GameObject.Find returns null
    /// when no active object has that name, so the tests can check that something has not spawned
    /// yet or is already gone.
    /// </summary>
    private static GameObject Clone(string name) => GameObject.Find(name + "(Clone)");

    [Fact]
    public void a_grenade_flies_to_the_tap_and_explodes_after_its_fuse()
    {
        // The camera is on the player at 0,0: screen x 1392 is 4 units to the right.
        var play = With("f1_grenade", 2, "click Slot1", "call ItemMenu ItemMenu.UseItem");
        Assert.False(play.Find("Inventory").activeSelf);
        play.Do("click ThrowLayer 1392 540");
        var grenade = Clone("f1_grenade");
        // Force 100 + 30 a unit: 220 right, 110 up, turned onto the line by the offset.
        Assert.Equal(220 * Mathf.Sqrt(1.25f) * 0.02f, grenade.GetComponent<Rigidbody2D>().velocity.x, 3);
        Assert.Equal(0, grenade.GetComponent<Rigidbody2D>().velocity.y, 3);
        play.Do("wait 1.5");
        // By 1.5 s the grenade has stopped just short of the tap point, between 3.9 and 4 units,
        // and is at rest but not yet exploded.
        Assert.InRange(grenade.transform.position.x, 3.9f, 4f);
        Assert.Equal(Vector2.zero, grenade.GetComponent<Rigidbody2D>().velocity);
        Assert.Null(Clone("explosion"));
        // By 3.1 s in total the grenade object is gone and an explosion on layer 11 stands where
        // it stopped.
        play.Do("wait 1.6");
        Assert.Null(Clone("f1_grenade"));
        Assert.Equal(11, Clone("explosion").layer);
        Assert.Equal(grenade.transform.position, Clone("explosion").transform.position);
    }

    [Fact]
    public void a_molotov_spreads_flames_and_a_second_tap_throws_nothing()
    {
        var play = With("molotov cocktail", 1, "click Slot1", "call ItemMenu ItemMenu.UseItem", "click ThrowLayer 960 900");
        // After the throw, ThrowLayer no longer takes raycasts, so the repeat click below starts
        // no second throw and exactly one Molotov exists.
        Assert.False(play.Get<Image>("ThrowLayer").raycastTarget);
        play.Do("click ThrowLayer 960 900");
        Assert.Single(Object.FindObjectsOfType<Molotov>());
        // Flames appear between 1.9 s and 2.1 s after the throw, not before.
        play.Do("wait 1.9");
        Assert.Null(Clone("flame"));
        play.Do("wait 0.2");
        var molotov = Clone("molotov cocktail").transform.position;
        var flames = Object.FindObjectsOfType<Transform>().Where(t => t.name == "flame(Clone)").ToList();
        Assert.Equal(5, flames.Count);
        // One unit out, then 10% to 100% of radius 1.5 further out along the same line.
        Assert.All(flames, f => Assert.InRange(Vector2.Distance(f.position, molotov), 1.1f, 2.6f));
        Assert.True(Clone("molotov cocktail").GetComponent<ParticleSystem>().isPlaying);
        // The burning bottle, whose particles were playing, is removed within a further 0.6 s.
        play.Do("wait 0.6");
        Assert.Null(Clone("molotov cocktail"));
    }

    [Fact]
    public void barbed_wire_ghost_is_dragged_turned_vertical_and_built()
    {
        // Using a buildable item shows the Brush ghost instead of starting a throw.
        var play = With("barbedwire", 1, "click Slot1", "call ItemMenu ItemMenu.UseItem");
        var brush = play.Find("Brush");
        var sprite = brush.GetComponent<SpriteRenderer>();
        Assert.True(brush.activeSelf);
        // Halfway from Envi at 8,0 to the player at 0,0.
        Assert.True(brush.transform.position == new Vector3(4, 0));
        Assert.Equal("barbedwire ghost", sprite.sprite.name);
        play.Do("drag BuildLayer BuildLayer 960 756");
        Assert.True(brush.transform.position == new Vector3(2, 1));
        // For barbed wire, rotating swaps the ghost to its vertical sprite.
        play.Do("click RotateButton");
        Assert.Equal("barbedwire vertical ghost", sprite.sprite.name);
        play.Do("click BuildButton");
        // Building places the vertical variant where the ghost was, sets the character's interact
        // flag, and hides both the ghost and the build buttons.
        Assert.True(Clone("barbedwire vertical").transform.position == new Vector3(2, 1));
        Assert.True(play.Get<Animator>("Character").GetBool("interact"));
        Assert.False(brush.activeSelf);
        Assert.False(play.Find("BuildButtons").activeSelf);
    }

    [Fact]
    public void a_claymore_turns_the_ghost_and_cancel_builds_nothing()
    {
        var play = With("claymore", 1, "click Slot1", "call ItemMenu ItemMenu.UseItem", "click RotateButton");
        var brush = play.Find("Brush");
        // For a claymore, rotating turns the ghost 90° and keeps the same sprite; the placed
        // claymore keeps that angle.
        Assert.Equal(90, brush.transform.eulerAngles.z, 2);
        Assert.Equal("claymore ghost", brush.GetComponent<SpriteRenderer>().sprite.name);
        play.Do("click BuildButton");
        Assert.Equal(90, Clone("claymore").transform.eulerAngles.z, 2);

        // A new session: CancelButton ends building without placing anything and stops BuildLayer
        // from taking raycasts.
        play = With("claymore", 1, "click Slot1", "call ItemMenu ItemMenu.UseItem", "click CancelButton");
        Assert.False(play.Find("Brush").activeSelf);
        Assert.False(play.Get<Image>("BuildLayer").raycastTarget);
        Assert.Null(Clone("claymore"));
    }

    /// <summary>The rifle dragged into its slot, 60 rounds of its ammo in Slot2.</summary>
    private static Play Armed()
    {
        var play = With("ak74", 1);
        play.Get<Slot>("Slot2").SetSlot(play.world.items["5.45x39"], 60, 100);
        // Dragging the rifle from Slot1 into RifleSlot equips it; Slot2 is where reloads draw
        // their rounds from.
        return play.Do("drag Slot1 RifleSlot");
    }

    [Fact]
    public void rifle_reloads_fires_a_volley_with_spread_and_scopes()
    {
        var play = Armed();
        var gun = play.Get<WeaponController>("Player");
        Assert.Equal("ak74", play.Get<WeaponManager>("WeaponManager").current_weapon_item.name);
        Assert.True(play.Get<Animator>("Character").GetBool("with weapon"));
        // A reload takes about 2 s. At 1.9 s the 30 rounds have already left Slot2 but the gun
        // still holds 0; by 2.1 s it holds 30.
        play.Do("click ReloadButton", "wait 1.9");
        Assert.Equal(30, play.Get<Slot>("Slot2").amount);
        Assert.Equal(0, gun.current_ammo);
        play.Do("wait 0.2");
        Assert.Equal(30, gun.current_ammo);
        // The RifleSlot label shows loaded rounds over magazine size.
        Assert.Equal("30/30", play.Get<Slot>("RifleSlot").text_amount.text);

        // A stick pushed to 0.4 fires nothing. At full deflection, 0.49 s fires 5 rounds, taking
        // the magazine from 30 to 25.
        play.Do("stick AimStick 0.4 0", "wait 0.5");
        Assert.Equal(30, gun.current_ammo);
        play.Do("stick AimStick 1 0", "wait 0.49");
        Assert.Equal(25, gun.current_ammo);
        var bullets = Object.FindObjectsOfType<Bullet>();
        Assert.Equal(5, bullets.Length);
        // At least one bullet is turned more than 1° off straight, which shows the spread.
        Assert.Contains(bullets, b => b.transform.eulerAngles.z > 1 && b.transform.eulerAngles.z < 359);
        Assert.NotNull(Clone("AngryTo"));
        // Another 3 s at full aim empties the magazine.
        play.Do("wait 3");
        Assert.Equal(0, gun.current_ammo);

        // The first scope click sets camera size 8 and shows the AimMarker; the second click
        // restores size 5.
        play.Do("stick AimStick 0 0", "click ScopeButton");
        Assert.Equal(8, Camera.main.orthographicSize);
        Assert.True(play.Find("AimMarker").activeSelf);
        play.Do("click ScopeButton");
        Assert.Equal(5, Camera.main.orthographicSize);

        // Under a parent off the origin the marker still points where the stick does.
        var holder = new GameObject("Holder");
        // With the holder at 3,0, the player's world and local positions differ; a stick pointing
        // straight up must still give 90°.
        holder.transform.position = new Vector3(3, 0);
        play.Find("Player").transform.SetParent(holder.transform);
        play.Do("stick AimStick 0 0.3", "wait 0.1");
        Assert.Equal(90, play.Find("AimMarker").transform.eulerAngles.z, 1);
    }

    [Fact]
    public void reload_takes_only_what_is_missing_and_what_is_there()
    {
        var play = Armed();
        var gun = play.Get<WeaponController>("Player");
        var ammo = play.Get<Slot>("Slot2");
        ammo.amount = 10;
        // Missing rounds are 30 − 12 = 18, but only 10 are in the inventory, so the magazine ends
        // at 22 and Slot2 empties, leaving its item null.
        gun.current_ammo = 12;
        play.Do("click ReloadButton");
        Assert.Null(ammo.item);
        // Locked until the animation ends: no switch, no second reload.
        play.Do("click SwitchWeaponButton", "click ReloadButton", "wait 2.1");
        Assert.Equal(22, gun.current_ammo);
        // RifleSlot keeps its own round count, and it matches the controller's.
        Assert.Equal(22, play.Get<Slot>("RifleSlot").ammo);
        // A pistol moved between inventory slots leaves the rifle's rounds alone.
        play.Get<Slot>("Slot3").SetSlot(play.world.items["pm"], 1, 100);
        // Moving a pistol between inventory slots must not equip it: the loaded rounds stay at 22
        // and id_slot still reads 1.
        play.Do("drag Slot3 Slot4");
        Assert.Equal(22, gun.current_ammo);
        Assert.Equal(1, play.Field("WeaponManager", "WeaponManager", "id_slot"));

        ammo.SetSlot(play.world.items["5.45x39"], 50, 100);
        // With 50 in Slot2 and 22 loaded, the reload takes 30 − 22 = 8, leaving 42.
        play.Do("click ReloadButton", "wait 2.1");
        Assert.Equal(30, gun.current_ammo);
        Assert.Equal(42, ammo.amount);
        // A full magazine, or no ammo in the inventory, starts no reload.
        play.Do("click ReloadButton");
        // A hidden ReloadImage shows that no reload started.
        Assert.False(play.Find("ReloadImage").activeSelf);
        gun.current_ammo = 5;
        ammo.ClearSlot();
        play.Do("click ReloadButton");
        Assert.False(play.Find("ReloadImage").activeSelf);
    }

    [Fact]
    public void switching_skips_empty_firearm_slots_and_picks_slots()
    {
        var play = Armed();
        var manager = play.Get<WeaponManager>("WeaponManager");
        var knife = play.world.items["knife"];
        play.Get<Slot>("Slot3").SetSlot(knife, 1, 100);
        // Dragging the knife into MeleeSlot equips it at once.
        play.Do("drag Slot3 MeleeSlot");
        Assert.Equal(knife, manager.current_weapon_item);
        // Melee, rifle, then past the empty pistol slot back to melee.
        play.Do("click SwitchWeaponButton");
        // The switch button's sprite names the slot that is now active.
        Assert.Equal("rifle", play.Get<Image>("SwitchWeaponButton").sprite.name);
        play.Do("click SwitchWeaponButton");
        // The second switch wraps back to melee, which reads as id_slot 0.
        Assert.Equal(0, play.Field("WeaponManager", "WeaponManager", "id_slot"));
        Assert.Equal("melee", play.Get<Image>("SwitchWeaponButton").sprite.name);

        // From the pistol, the rifle slot hands its own gun and rounds to the controller.
        play.Get<Slot>("RifleSlot").ammo = 12;
        play.Get<Slot>("Slot3").SetSlot(play.world.items["pm"], 1, 100);
        // SetWeaponBySlot is called while the pistol is current; the rifle model under hand is
        // activated, and the controller takes the slot's item and its 12 rounds.
        play.Do("drag Slot3 PistolSlot", "call WeaponManager WeaponManager.SetWeaponBySlot RifleSlot");
        Assert.Equal("ak74", manager.current_weapon_item.name);
        Assert.True(play.Find("hand").transform.Find("ak74").gameObject.activeSelf);
        Assert.Equal(12, play.Get<WeaponController>("Player").current_ammo);
        Assert.Equal("ak74", ((Item)play.Field("Player", "WeaponController", "weaponItem")).name);
    }

    /// <summary>
    /// Holds the stick for 0.04 s, then releases it and waits 0.2 s for the bullet to land; in
    /// these tests each call uses up one round.
    /// </summary>
    private static void Shoot(Play play, float x, float y) => play.Do($"stick AimStick {x} {y}", "wait 0.04", "stick AimStick 0 0", "wait 0.2");

    [Fact]
    public void a_round_takes_its_damage_off_the_zombie_and_the_car()
    {
        var play = Armed();
        // Three rounds, one for each Shoot below.
        play.Get<WeaponController>("Player").current_ammo = 3;
        var player = play.Find("Player").transform;
        player.position = new Vector3(34, 3);
        Shoot(play, 0, 1);
        // Through the hitbox's HitColl: 25 less the zombie's armor 1.
        Assert.Equal(46, play.Get<AIBase>("Zombie").health);
        // Point-blank: the round is made inside the hitbox and hits before it moves.
        player.position = play.Find("Zombie").transform.position + Vector3.right;
        Shoot(play, -1, 0);
        // A second hit of 24 takes the zombie from 46 to 22.
        Assert.Equal(22, play.Get<AIBase>("Zombie").health);
        player.position = new Vector3(-11, -4.5f);
        Shoot(play, 0, -1);
        // The car loses 23 of its 100 health.
        Assert.Equal(100 - 23, play.Get<CarHaracteristics>("Car").health);
    }

    [Fact]
    public void a_bullet_spares_its_sender_hurts_the_player_and_expires()
    {
        var play = new Play();
        var player = play.Find("Player");
        var body = play.Find("Zombie body");
        // Takes the 9x18 item's bullet prefab directly, with no gun involved.
        var prefab = ((ammoItem)play.world.items["9x18"]).prefabAmmo;
        Bullet Fire(GameObject at, GameObject sender)
        {
            var b = Object.Instantiate(prefab, at.transform.position, Quaternion.identity).GetComponent<Bullet>();
            // Gives the bullet damage 15 and a sender; a bullet never hurts its own sender.
            b.Set(15, sender);
            return b;
        }
        var own = Fire(player, player);
        var zeds = Fire(body, body);
        play.Do("wait 0.1");
        Assert.Equal(100, play.Get<PlayerHaracteristics>("Player").player_health);
        Assert.Equal(70, play.Get<AIBase>("Zombie").health);
        // Unity's overloaded == treats destroyed objects as null, which is why these checks use ==
        // rather than Assert.Null. Bullets that hit nothing are still alive here.
        Assert.True(own != null && zeds != null);
        var hit = Fire(player, body);
        play.Do("wait 0.1");
        Assert.Equal(85, play.Get<PlayerHaracteristics>("Player").player_health);
        // A bullet from the zombie body hurts the player (100 − 15 = 85) and is destroyed on the
        // hit.
        Assert.True(hit == null);
        play.Do("wait 3");
        // Within another 3 s, the unused bullets expire on their own.
        Assert.True(own == null && zeds == null);
    }

    [Fact]
    public void bare_hands_outline_the_zombie_and_hit_it_in_reach()
    {
        var play = new Play();
        play.Find("Player").transform.position = new Vector3(34, 3.5f);
        var zed = play.Get<AIBase>("Zombie");
        // With no firearm, Switch brings up the melee buttons.
        play.Do("click SwitchWeaponButton", "wait 0.1", "click SwitchEnemyButton", "click AttackButton", "wait 0.05");
        // SwitchEnemyButton picks the zombie and the outline moves onto it; the first attack is
        // out of reach, so health stays 70.
        Assert.True(play.Find("OutlineTarget").activeSelf);
        Assert.True(play.Find("OutlineTarget").transform.position == zed.transform.position);
        Assert.Equal(70, zed.health);
        // The zombie comes up; 16 less its armor 1, once per 0.8 s.
        play.Do("wait 1.5", "click AttackButton");
        // 70 − 15 = 55; a hit effect also spawns.
        Assert.Equal(55, zed.health);
        Assert.NotNull(Clone("hit effect"));
        play.Do("click AttackButton");
        // An immediate second attack is blocked by the 0.8 s rate; after the wait, 55 − 15 = 40.
        Assert.Equal(55, zed.health);
        play.Do("wait 0.8", "click AttackButton");
        Assert.Equal(40, zed.health);
    }

    [Fact]
    public void the_melee_slot_weapon_sets_damage_and_rate()
    {
        var play = With("knife", 1, "drag Slot1 MeleeSlot");
        play.Find("Player").transform.position = new Vector3(34, 4.2f);
        var zed = play.Get<AIBase>("Zombie");
        play.Do("click AttackButton");
        // Attacking before a target is picked prints "enemy = null" and does no damage.
        Assert.True(play.Printed("enemy = null"));
        play.Do("wait 0.1", "click SwitchEnemyButton", "click AttackButton");
        Assert.Equal(70 - 29, zed.health);
        play.Do("wait 0.4", "click AttackButton");
        // 0.4 s after a knife hit is still too soon; by 0.5 s the next hit lands, 41 − 29 = 12.
        Assert.Equal(41, zed.health);
        play.Do("wait 0.1", "click AttackButton");
        Assert.Equal(12, zed.health);
        // Taking the knife out switches to it once more, toggling the melee buttons off; Switch brings them back.
        play.Get<Slot>("MeleeSlot").ClearSlot();
        play.Do("wait 0.6", "click SwitchWeaponButton", "click AttackButton");
        // The bare-hand hit of 15 finishes it: 12 − 15 = −3, which shows that health is not
        // clamped at zero.
        Assert.True(zed.IsDie);
        Assert.Equal(-3, zed.health);
    }
}
