/*
 * Builds the base scene for the World partial class and the shared objects that the other
 * Scene*.cs files read. BuildScene does its steps in a fixed order. It resets the clock tick and
 * the layer table, then creates a switched-off "prefabs" root and registers the item assets. Next
 * come the alert and bullet templates, the camera, the player, the managers, the day/night
 * objects, the message UI and the inventory. Only then does it call the build hooks. AfterStart
 * runs once the managers are awake: it spawns ground items and then calls the AfterStart hooks in
 * the same order as the build hooks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene, in its plainest form: the camera, the player, the managers, the clock, the inventory
/// and the item assets. The job groups add theirs in the other Scene*.cs files.
/// </summary>
public partial class World
{
    /// <summary>
    /// Filled during BuildScene and BuildInventory and read by the other build hooks, so every hook
    /// must run after BuildInventory.
    /// </summary>
    public GameObject player, camera, manager, canvas, inventory, messages, item_menu, angry_to, bullet;
    public Sprite blank = new Sprite("blank");

    /// <summary>
    /// A partial method that no part implements has its calls removed at compile time, so a missing
    /// job group leaves no gap.
    /// </summary>
    partial void BuildWorldObjects();
    partial void BuildCombat();
    partial void BuildCars();
    partial void BuildEnemies();
    partial void BuildEnvironment();
    partial void AfterStartWorldObjects();
    partial void AfterStartCombat();
    partial void AfterStartCars();
    partial void AfterStartEnemies();
    partial void AfterStartEnvironment();

    private void BuildScene()
    {
        GameTime.tick = null;
        // Later code sets layers by these numbers: the player 8, enemies 9, the car 10 and
        // explosions 11. Layer 2 is set directly by number and is not in this table.
        LayerMask.layers = new Dictionary<string, int>
        {
            ["Default"] = 0, ["UI"] = 5, ["Player"] = 8, ["Enemy"] = 9, ["Car"] = 10, ["Explode"] = 11
        };
        // Templates are parented under this root, which is switched off right away so they do not
        // act as live scene objects.
        prefabs = Make("prefabs", null);
        prefabs.SetActive(false);
        // Must run before anything looks items up by name: the combat and car hooks and AfterStart
        // all do.
        BuildItems();
        // The alert that shots, screams and car doors raise: a trigger living 1 s. On Ignore Raycast (2),
        // so it hides nobody from the zombies' rays.
        angry_to = Make("AngryTo", prefabs, typeof(AngryTo));
        angry_to.layer = 2;
        Box(angry_to, 10, 10);
        // The round that the player's guns and the shooter zombie's gun fire.
        bullet = Make("bullet", prefabs, typeof(Rigidbody2D), typeof(SpriteRenderer), typeof(Bullet));
        bullet.GetComponent<Rigidbody2D>().gravityScale = 0;
        Box(bullet, 0.1f, 0.1f);

        camera = Make("Main Camera", null, typeof(Camera), typeof(CameraController));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        // Its 17.8 by 1 box is handed to the camera controller below as field_of_view.
        var view = Make("view", camera, typeof(FieldOfView));
        view.layer = 2; // Ignore Raycast: the view trigger must not block the zombies' sight rays
        var view_collider = Box(view, 17.8f, 1);

        player = Make("Player", null, typeof(Rigidbody2D), typeof(CapsuleCollider2D), typeof(PlayerMove), typeof(PlayerHaracteristics),
            typeof(WeaponController));
        player.tag = "Player";
        player.layer = 8;
        player.GetComponent<Rigidbody2D>().gravityScale = 0;
        player.GetComponent<CapsuleCollider2D>().size = new Vector2(0.4f, 0.6f);
        // Must stay the first child made under Player, because BuildCombat reaches it through
        // GetChild(0). AimMarker and Melee are added later.
        var character = Make("Character", player, typeof(Animator), typeof(AnimationController), typeof(SpriteRenderer), typeof(AnimationManager));
        character.GetComponent<AnimationController>().anim = character.GetComponent<Animator>();
        // Each key becomes a group under Character, with one child per piece. The piece names
        // match item asset names from BuildItems, such as "ak74" or "vest".
        var pieces = new Dictionary<string, string[]>
        {
            ["head"] = new[] { "cap" }, ["body"] = new[] { "jacket" }, ["pants"] = new[] { "jeans" },
            ["backpack"] = new[] { "backpack" }, ["hand"] = new[] { "ak74", "pm", "knife" }, ["vest"] = new[] { "vest" }
        };
        foreach (var group in pieces)
        {
            var g = Make(group.Key, character);
            // Every piece starts hidden; nothing is worn at the start.
            foreach (var piece in group.Value) Make(piece, g, typeof(SpriteRenderer)).SetActive(false);
        }

        var weapon_controller = player.GetComponent<WeaponController>();
        weapon_controller.playerMove = player.GetComponent<PlayerMove>();
        weapon_controller.animation_controller = character.GetComponent<AnimationController>();

        var camera_controller = camera.GetComponent<CameraController>();
        camera_controller.target = player.transform;
        Set(camera_controller, "field_of_view", view_collider);
        Set(camera_controller, "current_size", 5f);

        // One object carries the managers. Other files reach InventoryManager through
        // manager.GetComponent.
        manager = Make("GameManager", null, typeof(ActionLog), typeof(GameOver), typeof(COMPONENTS), typeof(InitComponent),
            typeof(InventoryManager), typeof(PickUp));
        manager.GetComponent<COMPONENTS>().player = player;
        manager.GetComponent<InitComponent>().cameraController = camera_controller;

        var sun = Make("Sun", null, typeof(Light));
        var day = Make("DayNight", null, typeof(DayNight), typeof(NEWYEaRFIX));
        // The day cycle starts switched off; NEWYEaRFIX holds a reference to it.
        day.GetComponent<DayNight>().enabled = false;
        Set(day.GetComponent<DayNight>(), "dir_light", sun.GetComponent<Light>());
        // Light intensity runs 0.1 at time 0, rises to 1 at 0.5 and falls back to 0.1 at 1.
        Set(day.GetComponent<DayNight>(), "intensityCurve", new AnimationCurve(new Keyframe(0, 0.1f), new Keyframe(0.5f, 1), new Keyframe(1, 0.1f)));
        Set(day.GetComponent<NEWYEaRFIX>(), "day", day.GetComponent<DayNight>());

        canvas = Ui("Canvas", null, 960, 540);
        messages = Ui("Messages", canvas, 960, 700, typeof(DebugMess));
        // Each message is a copy of this hidden template. Its Animator event at 2 s calls Destroy,
        // so a message lasts about 2 s.
        var template = Ui("DebugText", messages, 960, 700, typeof(Text), typeof(Outline), typeof(DebugText), typeof(Animator));
        template.GetComponent<Outline>().enabled = false;
        Set(template.GetComponent<DebugText>(), "speed", 3f);
        template.GetComponent<Animator>().events.Add((null, 2f, "Destroy"));
        template.SetActive(false);
        Set(messages.GetComponent<DebugMess>(), "debugText", template.GetComponent<Text>());

        // SceneCars finds this object by the name "MoveStick" for the car manager's disable_ui
        // list, so the name must stay.
        var move_stick = Ui("MoveStick", canvas, 200, 200, typeof(Image), typeof(Joystick));
        player.GetComponent<PlayerMove>().joystick = move_stick.GetComponent<Joystick>();

        // Must come before the hooks, since BuildCombat reads inventory and item_menu.
        BuildInventory();
        BuildWorldObjects();
        BuildCombat();
        BuildCars();
        BuildEnemies();
        BuildEnvironment();
    }

    private void BuildInventory()
    {
        var inventory_manager = manager.GetComponent<InventoryManager>();
        var pick_up = manager.GetComponent<PickUp>();
        Set(pick_up, "inventoryManager", inventory_manager);
        inventory_manager.player = player;
        inventory_manager.weaponController = player.GetComponent<WeaponController>();
        inventory = Ui("Inventory", canvas, 960, 540, typeof(Image));
        var drop_panel = Ui("drop panel", canvas, 1700, 540, typeof(Image));
        drop_panel.SetActive(false);
        var output_panel = Ui("OutPanel", canvas, 960, 540);
        var drop_list = Ui("DropList", inventory, 1500, 540);
        inventory_manager.drop_panel = drop_panel;
        inventory_manager.output_panel = output_panel;
        // Six bag slots along y 540 at x 600, 700 and on to 1100 (Slot1 to Slot6), all of
        // ItemType.none.
        for (int i = 0; i < 6; i++)
            inventory_manager.slots.Add(MakeSlot("Slot" + (i + 1), inventory, 600 + i * 100, 540, ItemType.none));

        // A 0.3 by 0.3 template that is given to the inventory manager below as item_prefab.
        var item_prefab = Make("ItemPrefab", prefabs, typeof(ItemObject), typeof(SpriteRenderer));
        Box(item_prefab, 0.3f, 0.3f);
        // The drop-list slot template, kept under the hidden prefabs root and switched off.
        var drop_slot = MakeSlot("DropSlot", prefabs, 0, 0, ItemType.none);
        drop_slot.gameObject.SetActive(false);

        // The Use, Drop and Info buttons are stacked at y 330, 300 and 270.
        item_menu = Ui("ItemMenu", canvas, 960, 300, typeof(Image), typeof(ItemMenu));
        var use_button = Ui("UseButton", item_menu, 960, 330, typeof(Image), typeof(Button));
        Ui("Label", use_button, 960, 330, typeof(Text));
        Ui("DropButton", item_menu, 960, 300, typeof(Image), typeof(Button));
        Ui("InfoButton", item_menu, 960, 270, typeof(Image), typeof(Button));
        var description = Ui("Description", canvas, 300, 540, typeof(Image));
        var item_menu_script = item_menu.GetComponent<ItemMenu>();
        item_menu_script.ph = player.GetComponent<PlayerHaracteristics>();
        item_menu_script.inventoryManager = inventory_manager;
        item_menu_script.descriptionPanel = description;
        item_menu_script.item_icon = Ui("Icon", description, 300, 600, typeof(Image)).GetComponent<Image>();
        item_menu_script.item_name = Ui("Name", description, 300, 560, typeof(Text)).GetComponent<Text>();
        item_menu_script.item_amount = Ui("Count", description, 300, 530, typeof(Text)).GetComponent<Text>();
        item_menu_script.item_durability = Ui("Durability", description, 300, 500, typeof(Text)).GetComponent<Text>();
        item_menu_script.item_description = Ui("About", description, 300, 470, typeof(Text)).GetComponent<Text>();
        description.SetActive(false);
        item_menu.SetActive(false);
        inventory_manager.item_menu_panel = item_menu;

        Set(inventory_manager, "inventory_panel", inventory);
        Set(inventory_manager, "drop_list", drop_list.transform);
        Set(inventory_manager, "drop_slot_prefab", drop_slot.gameObject);
        Set(inventory_manager, "item_prefab", item_prefab);
        Set(inventory_manager, "pick_up", pick_up);
        // Hidden last, after all wiring. WeaponSlot in SceneCombat still adds its slots to this
        // hidden panel.
        inventory.SetActive(false);
    }

    /// <summary>A slot with its icon and amount text, as Slot reads them.</summary>
    public Slot MakeSlot(string name, GameObject parent, float x, float y, ItemType type)
    {
        var g = Ui(name, parent, x, y, typeof(Image), typeof(Slot));
        var icon = Ui("Icon", g, x, y, typeof(Image));
        // The amount text sits 30 below the slot: a slot at y 540 puts it at 510.
        var amount = Ui("Amount", g, x, y - 30, typeof(Text));
        var slot = g.GetComponent<Slot>();
        slot.icon = icon.GetComponent<Image>();
        slot.text_amount = amount.GetComponent<Text>();
        slot.slotType = type;
        return slot;
    }

    /// <summary>Ground items, spawned once the managers are awake.</summary>
    private void AfterStart()
    {
        InventoryManager.instSpawnItem(items["apple"], 3, 100, 0, new Vector2(0.3f, 0));
        InventoryManager.instSpawnItem(items["water bottle"], 1, 100, 0, new Vector2(-4, 3));
        AfterStartWorldObjects();
        AfterStartCombat();
        AfterStartCars();
        AfterStartEnemies();
        AfterStartEnvironment();
    }

    /// <summary>
    /// Name, display name and sprite all come from one string, and the description is "about " plus
    /// that name. The asset is stored both in items and at the Resources path "Items/" plus the
    /// name.
    /// </summary>
    private T MakeItem<T>(string name, ItemType type, int max, bool stacable = true, bool durability = false) where T : Item
    {
        var item = ScriptableObject.CreateInstance<T>();
        item.name = name;
        item.item_name = name;
        item.item_sprite = new Sprite(name);
        item.item_description = "about " + name;
        item.item_type = type;
        item.item_max_amount = max;
        item.stacable = stacable;
        item.use_durability = durability;
        item.item_path = "";
        // The indexer assignment replaces an entry of the same name rather than throwing.
        items[name] = item;
        Resources.Register("Items/" + name, item);
        return item;
    }

    /// <summary>The item assets, by the names the scripts test.</summary>
    private void BuildItems()
    {
        var apple = MakeItem<foodItem>("apple", ItemType.none, 5);
        apple.food_point = 10; apple.water_point = 2;
        var water = MakeItem<foodItem>("water bottle", ItemType.none, 1);
        water.water_point = 25;
        var cooked = MakeItem<foodItem>("cooked meat", ItemType.none, 5);
        cooked.food_point = 30; cooked.heal_point = 5;
        var raw = MakeItem<foodItem>("raw meat", ItemType.none, 5);
        // The "cooked meat" asset must already exist, since raw meat links to it.
        raw.food_point = 5; raw.cooked = cooked;
        foreach (var name in new[] { "gasoline", "toolbox", "matches", "duct tape", "sewing Kit", "f1_grenade", "flaer", "campfire", "molotov cocktail" })
            MakeItem<Item>(name, ItemType.none, 3);
        foreach (var name in new[] { "barbedwire", "claymore", "landmine", "beartrap" })
            MakeItem<buildItem>(name, ItemType.none, 3);
        // The ammo assets must exist before the weapons, which look them up in items by name and
        // cast them.
        MakeItem<ammoItem>("5.45x39", ItemType.none, 60);
        MakeItem<ammoItem>("9x18", ItemType.none, 40);
        var rifle = MakeItem<weaponItem>("ak74", ItemType.rifle, 1, false, true);
        // Only the rifle gets a scope_range; the knife has no ammo and no mag_size.
        rifle.mag_size = 30; rifle.damage = 25; rifle.fire_rate = 600; rifle.ammo = (ammoItem)items["5.45x39"]; rifle.scope_range = 8;
        var pistol = MakeItem<weaponItem>("pm", ItemType.pistol, 1, false, true);
        pistol.mag_size = 8; pistol.damage = 15; pistol.fire_rate = 300; pistol.ammo = (ammoItem)items["9x18"];
        var knife = MakeItem<weaponItem>("knife", ItemType.melee, 1, false, true);
        knife.damage = 30; knife.fire_rate = 120;
        // Each weapon's full sprite is its name plus " full", for example "ak74 full".
        foreach (var w in new[] { rifle, pistol, knife }) w.fullSprite = new Sprite(w.name + " full");
        MakeItem<armorItem>("cap", ItemType.head, 1, false, true).armor = 1;
        MakeItem<armorItem>("jacket", ItemType.body, 1, false, true).armor = 2;
        MakeItem<armorItem>("jeans", ItemType.pants, 1, false, true).armor = 1;
        MakeItem<armorItem>("vest", ItemType.shield, 1, false, true).armor = 5;
        // The backpack sets slot_count (2) and no armor value.
        MakeItem<armorItem>("backpack", ItemType.backpack, 1, false, true).slot_count = 2;
    }
}
