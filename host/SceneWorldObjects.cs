using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// World objects (pump, loot box, car wreck, plant), the cloth slots, the fireplace prefab and two
/// piles of items to try them with, all in the area x -16..-6, y 4..12.
/// </summary>
public partial class World
{
    partial void BuildWorldObjects()
    {
        Trigger(Make("Waterpump", null, typeof(SpriteRenderer), typeof(Waterpump)), -8, 5, 1, 1);

        var box = Trigger(Make("LootBox", null, typeof(SpriteRenderer), typeof(LootBox)), -10.5f, 5, 1, 1);
        box.GetComponent<SpriteRenderer>().sprite = new Sprite("box closed");
        Make("Lid", box);
        Make("Shadow", box);
        // LootPoint sits 0.6 below the box.
        Make("LootPoint", box).transform.localPosition = new Vector3(0, -0.6f);
        var loot_box = box.GetComponent<LootBox>();
        Set(loot_box, "loot_list", new List<LootBox.Loot>
        {
            new LootBox.Loot { name = "water", chanse = 100, item = items["water bottle"], amount = new Vector2(1, 1), durability = new Vector2(100, 100) },
            new LootBox.Loot { name = "matches", chanse = 50, item = items["matches"], amount = new Vector2(1, 3), durability = new Vector2(100, 100) }
        });
        Set(loot_box, "spawn_offset", new Vector4(-0.3f, 0.3f, -0.1f, 0.1f));
        Set(loot_box, "spawn_count", 2);
        Set(loot_box, "open_sprite", new Sprite("box open"));

        // A wreck looted from its right side only; chanse -1 is under every roll, so it always drops.
        var wreck = Trigger(Make("CarWreck", null, typeof(SpriteRenderer), typeof(CarEnvi)), -13.5f, 5, 2, 1.2f);
        // LootPoint sits 0.8 below the wreck.
        Make("LootPoint", wreck).transform.localPosition = new Vector3(0, -0.8f);
        var car_envi = wreck.GetComponent<CarEnvi>();
        Set(car_envi, "loot_list", new List<Struct.Loot>
        {
            new Struct.Loot { name = "gasoline", chanse = -1, item = items["gasoline"], amount = new Vector2(1, 1), durability = new Vector2(100, 100) }
        });
        Set(car_envi, "sprites", new[] { new Sprite("wreck looted"), new Sprite("wreck full") });
        // The wreck starts on the second entry of sprites, the full one.
        wreck.GetComponent<SpriteRenderer>().sprite = new Sprite("wreck full");
        Set(car_envi, "time_growth", 20);
        Set(car_envi, "right", true);
        car_envi.ready = true;

        var bush = Trigger(Make("AppleBush", null, typeof(SpriteRenderer), typeof(Plant)), -8, 8, 1, 1);
        var plant = bush.GetComponent<Plant>();
        plant.sp = bush.GetComponent<SpriteRenderer>();
        plant.step_sprites = new[] { new Sprite("bush 1"), new Sprite("bush 2"), new Sprite("bush ripe") };
        plant.time_growth = 9;
        plant.drop_item = items["apple"];

        // The campfire template lives under prefabs and is registered under its item name at the
        // same path Throwable uses.
        var campfire = Trigger(Make("campfire", prefabs, typeof(SpriteRenderer), typeof(Animator), typeof(fireplace)), 0, 0, 1.5f, 1.5f);
        var flame = Make("Flame", campfire, typeof(ParticleSystem));
        flame.SetActive(false);
        var fire = campfire.GetComponent<fireplace>();
        Set(fire, "anim", campfire.GetComponent<Animator>());
        Set(fire, "particles", new[] { flame });
        Set(fire, "groph_time", 10f);
        Resources.Register("Items/items prefabs/campfire", campfire);

        // Cloth slots with their labels, and the backpack's inside slots (hidden until worn); the
        // inside slots join the inventory, so picked up items fill them too.
        var cloth = new Dictionary<string, ItemType>
        {
            ["Head"] = ItemType.head, ["Body"] = ItemType.body, ["Pants"] = ItemType.pants, ["Backpack"] = ItemType.backpack, ["Vest"] = ItemType.shield
        };
        var slots = new Dictionary<string, Slot>();
        // Rows step down 100 from y 900. Each label sits at x 400, beside its slot at x 300.
        int y = 900;
        foreach (var pair in cloth)
        {
            var slot = slots[pair.Key] = MakeSlot(pair.Key + "Slot", inventory, 300, y, pair.Value);
            slot.cloth_slot = true;
            slot.cloth_text = Ui(pair.Key + "Label", inventory, 400, y, typeof(Text)).GetComponent<Text>();
            slot.cloth_text.text = pair.Key + "[пусто]";
            y -= 100;
        }
        var inside = new Slot[3];
        for (int i = 0; i < inside.Length; i++)
        {
            // Inside slots sit at x 600, 700 and 800, y 440, 100 below Slot1..Slot3. They are
            // appended after the six main slots.
            inside[i] = MakeSlot("BackpackSlot" + (i + 1), inventory, 600 + i * 100, 440, ItemType.none);
            inside[i].gameObject.SetActive(false);
            manager.GetComponent<InventoryManager>().slots.Add(inside[i]);
        }
        Set(slots["Backpack"], "insideSlots", inside);
    }

    partial void AfterStartWorldObjects()
    {
        foreach (var name in new[] { "campfire", "matches", "raw meat" })
            InventoryManager.instSpawnItem(items[name], name == "raw meat" ? 2 : 1, 100, 0, new Vector2(-14, 10));
        InventoryManager.instSpawnItem(items["cap"], 1, 60, 0, new Vector2(-11, 10));
        InventoryManager.instSpawnItem(items["backpack"], 1, 80, 0, new Vector2(-11, 10));
        InventoryManager.instSpawnItem(items["duct tape"], 1, 100, 0, new Vector2(-11, 10));
        InventoryManager.instSpawnItem(items["sewing Kit"], 1, 100, 0, new Vector2(-11, 10));
    }

    /// <summary>Places an object and gives it a trigger of that size.</summary>
    private static GameObject Trigger(GameObject g, float x, float y, float width, float height)
    {
        g.transform.position = new Vector3(x, y);
        Box(g, width, height);
        return g;
    }
}
