/*
 * Adds combat to the scene: a throw layer and throwable templates, and a build layer with the
 * brush under "Envi" and the buildable pieces. It also gives the firearm items their bullet and
 * reload times, and adds a weapon manager with its buttons and equipment slots and a melee reach
 * under the player. It depends on BuildScene having run first. From it, the code needs the
 * InventoryManager on manager, the ItemMenu on item_menu, the player's first child and the bullet
 * and angry_to templates. It also needs the item assets already in items. AfterStartCombat later
 * lays caches at (5, 3), (5, -3) and (8, 0).
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Combat: the throw layer and its prefabs, the build layer and the brush under "Envi",
/// the weapon manager, its slots and the player's firearm parts and the melee controller.
/// World objects sit at x 4..12, y -4..4; the UI under "Canvas".
/// </summary>
public partial class World
{
    partial void BuildCombat()
    {
        var inventory_manager = manager.GetComponent<InventoryManager>();
        var item_menu_script = item_menu.GetComponent<ItemMenu>();
        // The Character child made first under Player in BuildScene.
        var character = player.transform.GetChild(0).gameObject;

        // ---- throwing ----
        var throw_layer = Ui("ThrowLayer", canvas, 960, 540, typeof(Image), typeof(ThrowingManager));
        // Keeps this full-screen image from catching UI raycasts meant for the controls under it.
        throw_layer.GetComponent<Image>().raycastTarget = false;
        var throwing = throw_layer.GetComponent<ThrowingManager>();
        throwing.player = player.transform;
        Set(throwing, "inventoryManager", inventory_manager);
        Set(throwing, "force", 100f);
        // The push is right + up / 2, which leans 26.565 degrees off the spawn rotation; the offset
        // turns it back onto the line to the tap.
        Set(throwing, "offset", -26.565f);
        Set(item_menu_script, "throwingManager", throwing);

        // Goes on layer 11 ("Explode") with a trigger of radius 3, and is given to the grenade
        // below.
        var explosion = Make("explosion", prefabs, typeof(SpriteRenderer), typeof(CircleCollider2D));
        explosion.layer = 11;
        explosion.GetComponent<CircleCollider2D>().isTrigger = true;
        explosion.GetComponent<CircleCollider2D>().radius = 3;
        // The grenade has drag 0 and slides without slowing; the flare and molotov use drag 1.
        var grenade = Throwable("f1_grenade", 0, typeof(Grenade));
        Set(grenade.GetComponent<Grenade>(), "explosion", explosion);
        Throwable("flaer", 1);
        // A flame template for the molotov, which uses a 2 s timer, a count of 5 and a radius of
        // 1.5.
        var flame = Make("flame", prefabs, typeof(SpriteRenderer));
        var molotov = Throwable("molotov cocktail", 1, typeof(ParticleSystem), typeof(Molotov));
        var molotov_script = molotov.GetComponent<Molotov>();
        Set(molotov_script, "timer", 2f);
        Set(molotov_script, "particle", molotov.GetComponent<ParticleSystem>());
        Set(molotov_script, "flame", flame);
        Set(molotov_script, "count", 5);
        Set(molotov_script, "radius", 1.5f);

        // ---- building ----
        var build_layer = Ui("BuildLayer", canvas, 960, 540, typeof(Image), typeof(BuildManager));
        // Same reason as the throw layer: the overlay must not swallow taps.
        build_layer.GetComponent<Image>().raycastTarget = false;
        var build = build_layer.GetComponent<BuildManager>();
        Set(build, "inventory", inventory_manager);
        Set(item_menu_script, "buildManager", build);
        // The rotate, build and cancel buttons sit at x 1020, 1060 and 1100, y 640, and start
        // hidden.
        var buttons = Ui("BuildButtons", build_layer, 1060, 640);
        Ui("RotateButton", buttons, 1020, 640, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(build.Rotate);
        Ui("BuildButton", buttons, 1060, 640, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(build.Build);
        Ui("CancelButton", buttons, 1100, 640, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(build.Cancel);
        buttons.SetActive(false);

        var envi = Make("Envi", null);
        envi.transform.position = new Vector3(8, 0);
        Make("Ground", envi);
        Make("Props", envi);
        var building = Make("Building", envi);
        // A hidden child of Building.
        Make("Brush", building, typeof(SpriteRenderer)).SetActive(false);
        // These names must match the buildItem assets from BuildItems, or the cast fails.
        foreach (var name in new[] { "barbedwire", "claymore", "landmine", "beartrap" })
        {
            var item = (buildItem)items[name];
            item.hor_build = Make(name, prefabs, typeof(SpriteRenderer));
            item.ghost_hor_build = new Sprite(name + " ghost");
            // A claymore only turns; the others swap to a vertical piece.
            if (name == "claymore") continue;
            // The vertical template is the name plus " vertical", for example "landmine vertical".
            item.vert_build = Make(name + " vertical", prefabs, typeof(SpriteRenderer));
            item.ghost_vert_build = new Sprite(name + " vertical ghost");
        }

        // ---- firearms, bullets ----
        ((ammoItem)items["5.45x39"]).prefabAmmo = bullet;
        ((ammoItem)items["9x18"]).prefabAmmo = bullet;
        ((weaponItem)items["ak74"]).reload_time = 1;
        ((weaponItem)items["pm"]).reload_time = 2;

        // Child of the player, hidden, and given to the weapon controller as scope_direction.
        var aim_marker = Make("AimMarker", player, typeof(SpriteRenderer));
        aim_marker.SetActive(false);

        var weapons = Make("WeaponManager", null, typeof(WeaponManager)).GetComponent<WeaponManager>();
        var aim_stick = Ui("AimStick", canvas, 1700, 200, typeof(Image), typeof(Joystick));
        var reload_button = Ui("ReloadButton", canvas, 1600, 400, typeof(Image), typeof(Button));
        reload_button.GetComponent<Button>().onClick.AddListener(weapons.StartReload);
        var scope_button = Ui("ScopeButton", canvas, 1800, 400, typeof(Image), typeof(Button));
        scope_button.GetComponent<Button>().onClick.AddListener(weapons.Scope);
        var switch_button = Ui("SwitchWeaponButton", canvas, 1750, 600, typeof(Image), typeof(Button));
        switch_button.GetComponent<Button>().onClick.AddListener(weapons.SwichWeapon);
        // Covers the screen; its animator's end event calls EndRealod.
        var reload_image = Ui("ReloadImage", canvas, 960, 540, typeof(Image), typeof(ReloadEnd), typeof(Animator));
        // The reload animation's only event, at its end: 2 s at speed 1.
        reload_image.GetComponent<Animator>().events.Add((null, 2f, "EndRealod"));
        reload_image.SetActive(false);
        aim_stick.SetActive(false);
        reload_button.SetActive(false);
        scope_button.SetActive(false);

        weapons.weaponJoystick = aim_stick;
        weapons.reloadBtt = reload_button;
        weapons.scopeBtt = scope_button;
        weapons.inventory_manager = inventory_manager;
        weapons.animation_manager = character.GetComponent<AnimationManager>();
        weapons.animation_controller = character.GetComponent<AnimationController>();
        weapons.weapon_controller = player.GetComponent<WeaponController>();
        weapons.reload_image = reload_image;
        weapons.swichImage = switch_button.GetComponent<Image>();
        // Sprites are ordered melee, rifle, pistol, the same order as weaponSlots below.
        weapons.swichSprites = new[] { new Sprite("melee"), new Sprite("rifle"), new Sprite("pistol") };
        // Equipment slots: a weapon put in one dresses the hand and switches to it (Slot.UpdateCloth).
        weapons.weaponSlots = new System.Collections.Generic.List<Slot>
        {
            WeaponSlot("MeleeSlot", "Melee", 700, ItemType.melee),
            WeaponSlot("RifleSlot", "Rifle", 800, ItemType.rifle),
            WeaponSlot("PistolSlot", "Pistol", 900, ItemType.pistol)
        };

        // The manager and the controller point at each other: weapons.weapon_controller and
        // weapon_controller.manager.
        var weapon_controller = player.GetComponent<WeaponController>();
        weapon_controller.manager = weapons;
        weapon_controller.joystick = aim_stick.GetComponent<Joystick>();
        weapon_controller.scope_direction = aim_marker;
        Set(weapon_controller, "angry", angry_to.GetComponent<AngryTo>());

        // ---- melee ----
        var melee = Make("Melee", player, typeof(MeleeController));
        // On Ignore Raycast (2): the reach is no body, enemies' sight rays pass it to the player.
        melee.layer = 2;
        // attack_distance 1.5 is half of this box's 3-unit width.
        Box(melee, 3, 3);
        var melee_script = melee.GetComponent<MeleeController>();
        melee_script.player = player.transform;
        Set(melee_script, "attack_distance", 1.5f);
        var attack_button = Ui("AttackButton", canvas, 1700, 300, typeof(Image), typeof(Button));
        attack_button.GetComponent<Button>().onClick.AddListener(melee_script.Attack);
        var switch_enemy_button = Ui("SwitchEnemyButton", canvas, 1800, 300, typeof(Image), typeof(Button));
        switch_enemy_button.GetComponent<Button>().onClick.AddListener(melee_script.SwitchEnemy);
        attack_button.SetActive(false);
        switch_enemy_button.SetActive(false);
        melee_script.attact_btt = attack_button;
        melee_script.switch_enemy_btt = switch_enemy_button;
        // A root object, hidden until the melee controller uses it.
        var outline = Make("OutlineTarget", null, typeof(SpriteRenderer), typeof(OutlineTarget));
        outline.SetActive(false);
        melee_script.outlineTarget = outline.GetComponent<OutlineTarget>();
        Set(melee_script, "effect_prefab", Make("hit effect", prefabs, typeof(SpriteRenderer)));
        weapons.melee_controller = melee_script;
    }

    /// <summary>A thrown item's prefab at its Resources path: a body that slides with drag.</summary>
    private GameObject Throwable(string name, float drag, params System.Type[] types)
    {
        // Registered under "Items/items prefabs/" plus the item's name, so each throwable template
        // shares its name with its item asset. Extra component types are added in the order they
        // are given.
        var g = Make(name, prefabs, typeof(SpriteRenderer), typeof(Rigidbody2D));
        foreach (var t in types) g.AddComponent(t);
        g.GetComponent<Rigidbody2D>().gravityScale = 0;
        g.GetComponent<Rigidbody2D>().drag = drag;
        Resources.Register("Items/items prefabs/" + name, g);
        return g;
    }

    /// <summary>A typed equipment slot in the inventory, labelled as Slot's cloth text reads it.</summary>
    private Slot WeaponSlot(string name, string label, float x, ItemType type)
    {
        // Placed in the hidden inventory panel at y 800 and x 700, 800 or 900, with its label 50
        // above at y 850.
        var slot = MakeSlot(name, inventory, x, 800, type);
        slot.cloth_slot = true;
        slot.cloth_text = Ui("Label", slot.gameObject, x, 850, typeof(Text)).GetComponent<Text>();
        slot.cloth_text.text = label;
        return slot;
    }

    /// <summary>Caches on the ground in the combat area, to pick up for each job.</summary>
    partial void AfterStartCombat()
    {
        // Throwables land at (5, 3), traps at (5, -3), and the guns, their ammo and the knife at
        // (8, 0), the centre of "Envi".
        InventoryManager.instSpawnItem(items["f1_grenade"], 3, 100, 0, new Vector2(5, 3));
        InventoryManager.instSpawnItem(items["molotov cocktail"], 1, 100, 0, new Vector2(5, 3));
        InventoryManager.instSpawnItem(items["flaer"], 1, 100, 0, new Vector2(5, 3));
        foreach (var name in new[] { "barbedwire", "claymore", "landmine", "beartrap" })
            InventoryManager.instSpawnItem(items[name], 1, 100, 0, new Vector2(5, -3));
        InventoryManager.instSpawnItem(items["ak74"], 1, 100, 0, new Vector2(8, 0));
        InventoryManager.instSpawnItem(items["5.45x39"], 60, 100, 0, new Vector2(8, 0));
        InventoryManager.instSpawnItem(items["pm"], 1, 100, 0, new Vector2(8, 0));
        InventoryManager.instSpawnItem(items["9x18"], 40, 100, 0, new Vector2(8, 0));
        InventoryManager.instSpawnItem(items["knife"], 1, 100, 0, new Vector2(8, 0));
    }
}
