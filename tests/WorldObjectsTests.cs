/*
 * Places the player next to world objects and calls PlayerMove.Interact, drags stacks between
 * slots and the drop panel, and drives ItemMenu to eat, drop, mend, light and cook. At moves the
 * player and waits, so the next command sees the new place. Holding fills slots from Slot1 with
 * items at durability 60 and opens the inventory. Ground finds loose item objects by name.
 * ActionLog is read through its static getters after the scene has updated.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>World objects, inventory drag and drop, item menu, clothing, fireplace, action log.</summary>
public class WorldObjectsTests
{
    private static Play At(Play play, float x, float y)
    {
        play.Find("Player").transform.position = new Vector3(x, y);
        // The wait runs frames after the move, so the next command finds the player at the new
        // place.
        return play.Do("wait 0.1");
    }

    private static ItemObject[] Ground(string name) => Object.FindObjectsOfType<ItemObject>().Where(i => i.item.name == name).ToArray();

    private static GameObject Piece(Play play, string group, string name) =>
        play.Find("Character").transform.Find(group).Find(name).gameObject;

    private static Play Holding(params (string item, int amount)[] held)
    {
        var play = new Play();
        for (int i = 0; i < held.Length; i++)
            play.Get<Slot>("Slot" + (i + 1)).SetSlot(play.world.items[held[i].item], held[i].amount, 60);
        return play.Do("call GameManager InventoryManager.OpenInventory");
    }

    [Fact]
    public void interact_drains_the_pump_opens_the_box_loots_the_wreck_and_harvests_the_plant()
    {
        // The pump is set to 20. One interaction takes it to 4 and leaves player_water at 116.
        var play = At(new Play("call Waterpump Waterpump.SetWater 20"), -8, 5).Do("call Player PlayerMove.Interact");
        Assert.Equal(116, play.Get<PlayerHaracteristics>("Player").player_water);
        Assert.Equal(4, play.Get<Waterpump>("Waterpump").water);

        At(play, -10.5f, 5).Do("call Player PlayerMove.Interact");
        Assert.Equal("box open", play.Get<SpriteRenderer>("LootBox").sprite.name);
        // An opened box loses its LootBox component and keeps the spawned items as children.
        Assert.Null(play.Get<LootBox>("LootBox"));
        Assert.NotEmpty(play.Find("LootBox").GetComponentsInChildren<ItemObject>());

        At(play, -12.9f, 5).Do("call Player PlayerMove.Interact");
        Assert.Equal("gasoline", play.Find("CarWreck").GetComponentInChildren<ItemObject>().item.name);
        // Looting the wreck leaves gasoline under it and clears ready.
        Assert.False(play.Get<CarEnvi>("CarWreck").ready);

        // Nine seconds ripen the bush. Harvesting holds the player, with PlayerMove still off at 1
        // s and back on by 3.1 s, then removes the bush and leaves 1 to 3 apples where it stood.
        At(play, -8, 8).Do("wait 9", "call Player PlayerMove.Interact", "wait 1");
        Assert.False(play.Get<PlayerMove>("Player").enabled);
        play.Do("wait 2.1");
        Assert.True(play.Get<PlayerMove>("Player").enabled);
        Assert.Null(GameObject.Find("AppleBush"));
        var apples = Ground("apple").Single(i => i.transform.position == new Vector3(-8, 8));
        Assert.InRange(apples.amount, 1, 3);
    }

    [Fact]
    public void objects_refuse_when_unripe_empty_unready_or_from_the_wrong_side()
    {
        // An unripe plant gives nothing; one kept after harvest regrows from its first sprite.
        var play = At(new Play(), -8, 8).Do("call Player PlayerMove.Interact");
        var plant = play.Get<Plant>("AppleBush");
        Assert.True(play.Get<PlayerMove>("Player").enabled);
        plant.dont_destroy = true;
        // With dont_destroy set, the bush survives harvest, returns to its first sprite and to not
        // ready, and drops a single apple stack.
        play.Do("wait 9", "call Player PlayerMove.Interact", "wait 3.1");
        Assert.False(plant.ready);
        Assert.Equal("bush 1", plant.sp.sprite.name);
        Assert.Single(Ground("apple"), i => i.transform.position == new Vector3(-8, 8));

        // Ten units of water give 110, and the second call on the emptied pump adds nothing.
        At(play, -8, 5).Do("call Waterpump Waterpump.SetWater 10", "call Player PlayerMove.Interact", "call Player PlayerMove.Interact");
        Assert.Equal(110, play.Get<PlayerHaracteristics>("Player").player_water);

        // From x -14.1 the wreck is approached from the wrong side and stays ready.
        At(play, -14.1f, 5).Do("call Player PlayerMove.Interact");
        var wreck = play.Get<CarEnvi>("CarWreck");
        Assert.True(wreck.ready);
        // A second interaction right after looting adds no item. After 20 s the wreck is ready
        // again with its full sprite.
        At(play, -12.9f, 5).Do("call Player PlayerMove.Interact", "call Player PlayerMove.Interact");
        Assert.Single(play.Find("CarWreck").GetComponentsInChildren<ItemObject>());
        play.Do("wait 20");
        Assert.True(wreck.ready);
        Assert.Equal("wreck full", play.Get<SpriteRenderer>("CarWreck").sprite.name);
    }

    [Fact]
    public void a_loot_box_whose_later_roll_is_empty_still_opens_once()
    {
        var play = At(new Play(), -10.5f, 5);
        var box = play.Get<LootBox>("LootBox");
        // One entry at chanse 50 over ten rolls with seed 1: the box must still open and hold
        // items even if later rolls come up empty.
        World.Set(box, "loot_list", new List<LootBox.Loot> { new LootBox.Loot { chanse = 50, item = play.world.items["matches"], amount = Vector2.one } });
        World.Set(box, "spawn_count", 10);
        Random.InitState(1);
        play.Do("call Player PlayerMove.Interact");
        Assert.Equal("box open", play.Get<SpriteRenderer>("LootBox").sprite.name);
        Assert.NotEmpty(play.Find("LootBox").GetComponentsInChildren<ItemObject>());
    }

    [Fact]
    public void drop_list_slot_moves_into_the_inventory_and_back_onto_the_drop_panel()
    {
        // DropSlot(Clone) is the list entry for the apple stack on the ground. Dragging it into
        // Slot2 moves all 3 apples and removes the ground object.
        var play = new Play("call GameManager InventoryManager.OpenInventory", "drag \"DropSlot(Clone)\" Slot2");
        Assert.Equal(3, play.Get<Slot>("Slot2").amount);
        Assert.Empty(Ground("apple"));
        play.Do("drag Slot2 \"drop panel\"");
        Assert.True(play.Get<Slot>("Slot2").isEmpty);
        Assert.Equal(3, Ground("apple").Single().amount);
        // A stack the drop refuses (here one with no count) stays in its slot.
        play.Get<Slot>("Slot1").SetSlot(play.world.items["ak74"], 0, 100);
        play.Do("drag Slot1 \"drop panel\"");
        // The null-conditional makes the assert report a cleared slot as a mismatch instead of
        // throwing.
        Assert.Equal("ak74", play.Get<Slot>("Slot1").item?.name);
    }

    [Fact]
    public void drags_merge_with_overflow_swap_and_refuse_the_wrong_type()
    {
        // 4 + 3 apples fill Slot1 to 5 and leave 2, so an apple stack holds at most 5.
        var play = Holding(("apple", 4), ("apple", 3), ("water bottle", 1)).Do("drag Slot2 Slot1");
        Assert.Equal(5, play.Get<Slot>("Slot1").amount);
        Assert.Equal(2, play.Get<Slot>("Slot2").amount);
        // Different items swap places: the water bottle goes to Slot1 and the 5 apples to Slot3.
        play.Do("drag Slot3 Slot1");
        Assert.Equal("water bottle", play.Get<Slot>("Slot1").item.name);
        Assert.Equal(5, play.Get<Slot>("Slot3").amount);
        // HeadSlot refuses apples, and the source slot keeps them.
        play.Do("drag Slot3 HeadSlot");
        Assert.True(play.Get<Slot>("HeadSlot").isEmpty);
        Assert.Equal(5, play.Get<Slot>("Slot3").amount);
        // From the drop list, what does not fit stays on the ground.
        play.Do("drag \"DropSlot(Clone)\" Slot3");
        Assert.Equal(5, play.Get<Slot>("Slot3").amount);
        Assert.Equal(3, Ground("apple").Single().amount);
        // A blocked empty slot refuses a move: the stack and the ground object stay.
        play.Get<Slot>("Slot4").block_slot = true;
        play.Do("drag Slot2 Slot4", "drag \"DropSlot(Clone)\" Slot4");
        Assert.Equal(2, play.Get<Slot>("Slot2").amount);
        Assert.Equal(3, Ground("apple").Single().amount);
    }

    [Fact]
    public void a_slot_refuses_blocked_wrong_type_full_other_item_and_hidden()
    {
        var play = new Play();
        var items = play.world.items;
        var slot = play.Get<Slot>("Slot1");
        slot.block_slot = true;
        // SetSlot returns false and changes nothing for a blocked slot, a slot of the wrong type,
        // an amount that would overflow the stack (4 + 2 over 5), a different item, and a hidden
        // backpack slot.
        Assert.False(slot.SetSlot(items["apple"], 1, 100));
        slot.block_slot = false;
        Assert.False(play.Get<Slot>("HeadSlot").SetSlot(items["apple"], 1, 100));
        Assert.True(slot.SetSlot(items["apple"], 4, 100));
        Assert.False(slot.SetSlot(items["apple"], 2, 100));
        Assert.False(slot.SetSlot(items["matches"], 1, 100));
        Assert.False(play.Get<Slot>("BackpackSlot1").SetSlot(items["apple"], 1, 100));
        Assert.Equal(4, slot.amount);
    }

    [Fact]
    public void item_menu_eats_informs_drops_and_closes()
    {
        // After the three apples are picked up, a click on Slot1 opens the menu with the eat
        // label.
        var play = new Play("call GameManager PickUp.PickUpItem", "call GameManager InventoryManager.OpenInventory", "click Slot1");
        Assert.Equal("Съесть", play.Get<UnityEngine.UI.Text>("Label").text);
        play.Do("call ItemMenu ItemMenu.UseItem", "call ItemMenu ItemMenu.InfoItem");
        // Eating one apple takes hunger from 100 to 110 and leaves 2, which the info text reports.
        Assert.Equal(110, play.Get<PlayerHaracteristics>("Player").player_hungry);
        Assert.Equal("количество: 2", play.Get<UnityEngine.UI.Text>("Count").text);
        Assert.True(play.Find("Description").activeSelf);
        play.Do("call ItemMenu ItemMenu.DropItem", "exit ItemMenu");
        // DropItem lays one apple on the ground, and exit closes the menu.
        Assert.Equal(1, play.Get<Slot>("Slot1").amount);
        Assert.Equal(1, Ground("apple").Single().amount);
        Assert.False(play.Find("ItemMenu").activeSelf);
    }

    [Fact]
    public void worn_clothes_dress_and_label_and_the_backpack_drops_its_contents_when_taken_off()
    {
        var play = Holding(("cap", 1), ("backpack", 1), ("apple", 2)).Do("drag Slot1 HeadSlot", "drag Slot2 BackpackSlot");
        // The label shows the worn item and its durability, 60 from Holding. A worn backpack
        // reveals BackpackSlot2 but not BackpackSlot3.
        Assert.Equal("Head[cap] - 60%", play.Get<UnityEngine.UI.Text>("HeadLabel").text);
        Assert.True(Piece(play, "head", "cap").activeSelf);
        Assert.True(play.Find("BackpackSlot2").activeSelf);
        Assert.False(play.Find("BackpackSlot3").activeSelf);
        // Taking the backpack off with apples inside hides its slots, empties the label and drops
        // the 2 apples at the origin.
        play.Do("drag Slot3 BackpackSlot2", "drag BackpackSlot Slot1");
        Assert.Equal("Backpack[пусто]", play.Get<UnityEngine.UI.Text>("BackpackLabel").text);
        Assert.False(Piece(play, "backpack", "backpack").activeSelf);
        Assert.False(play.Find("BackpackSlot2").activeSelf);
        Assert.Equal(2, Ground("apple").Single(i => i.transform.position == Vector3.zero).amount);
    }

    [Fact]
    public void duct_tape_and_sewing_kit_mend_worn_clothes_through_the_menu()
    {
        var play = Holding(("cap", 1), ("duct tape", 2), ("sewing Kit", 2), ("vest", 1)).Do("drag Slot1 HeadSlot", "drag Slot4 VestSlot");
        // Dropping a repair item on a worn slot opens ItemMenu. Tape lifts durability from 60 to
        // 75, and the sewing kit from 75 to 125.
        play.Do("drag Slot2 HeadSlot", "call ItemMenu ItemMenu.UseItem");
        Assert.Equal(75, play.Get<Slot>("HeadSlot").durability);
        Assert.Equal("75%", play.Get<Slot>("HeadSlot").text_amount.text);
        play.Do("exit ItemMenu", "drag Slot3 HeadSlot", "call ItemMenu ItemMenu.UseItem");
        Assert.Equal(125, play.Get<Slot>("HeadSlot").durability);
        // Tape mends the vest; the sewing kit is not for it.
        play.Do("exit ItemMenu", "drag Slot2 VestSlot");
        Assert.True(play.Find("ItemMenu").activeSelf);
        play.Do("exit ItemMenu", "drag Slot3 VestSlot");
        Assert.False(play.Find("ItemMenu").activeSelf);
    }

    [Fact]
    public void campfire_is_placed_lit_and_cooks_raw_meat()
    {
        // At (-15, 8) the campfire item is placed, the matches light it, and raw meat is put on.
        var play = At(Holding(("campfire", 1), ("matches", 1), ("raw meat", 2)), -15, 8);
        play.Do("click Slot1", "call ItemMenu ItemMenu.UseItem", "wait 0.1", "click Slot2");
        Assert.Equal("Разжечь", play.Get<UnityEngine.UI.Text>("Label").text);
        play.Do("call ItemMenu ItemMenu.UseItem", "click Slot3");
        Assert.Equal("Приготовить", play.Get<UnityEngine.UI.Text>("Label").text);
        play.Do("call ItemMenu ItemMenu.UseItem");
        // One of the two meats goes on the fire. It is not cooked at 9.9 s and is cooked at 10.1
        // s.
        Assert.Equal(1, play.Get<Slot>("Slot3").amount);
        Assert.True(play.Find("Flame").activeSelf);
        play.Do("wait 9.9");
        Assert.Empty(Ground("cooked meat"));
        play.Do("wait 0.2");
        Assert.Single(Ground("cooked meat"));
    }

    [Fact]
    public void an_unlit_fire_refuses_food_and_one_burnt_out_mid_cook_gives_it_back()
    {
        var play = At(Holding(("campfire", 1), ("matches", 1), ("raw meat", 2)), -15, 8);
        // Using raw meat with no lit fire neither takes it nor feeds the player.
        play.Do("click Slot1", "call ItemMenu ItemMenu.UseItem", "wait 0.1", "click Slot3", "call ItemMenu ItemMenu.UseItem");
        Assert.Equal(2, play.Get<Slot>("Slot3").amount);
        Assert.Equal(100, play.Get<PlayerHaracteristics>("Player").player_hungry);
        play.Do("exit ItemMenu", "click Slot2", "call ItemMenu ItemMenu.UseItem", "click Slot3", "call ItemMenu ItemMenu.UseItem", "wait 5");
        // The fire burns out 360 s after it is placed; here it goes out mid-cook.
        Object.Destroy(GameObject.Find("campfire(Clone)"));
        play.Do("wait 6");
        Assert.Empty(Ground("cooked meat"));
        // The raw meat returns to the ground within 0.2 units of the fire's place.
        Assert.Single(Ground("raw meat"), i => Vector2.Distance(i.transform.position, new Vector2(-15, 8)) < 0.2f);
    }

    [Fact]
    public void action_log_keeps_the_fireplace_while_the_player_is_around()
    {
        var play = At(Holding(("campfire", 1)), -15, 8).Do("click Slot1", "call ItemMenu ItemMenu.UseItem", "wait 0.1");
        // While the player is near, the log value is the fire object itself. Walking away logs
        // both messages in order and sets the value to false.
        Assert.Equal("campfire(Clone)", ((Object)ActionLog.GetValue("around fireplace")).name);
        At(play, -10, 10);
        Assert.Equal(new[] { "player around fireplace", "player not around fireplace" }, ActionLog.GetLogList());
        Assert.Equal(false, ActionLog.GetValue("around fireplace"));
    }

    [Fact]
    public void action_log_keeps_ten_messages_and_the_latest_car()
    {
        new Play();
        ActionLog.Action("first", null);
        // Eleven car messages after the first one leave 10 entries, with the first one dropped,
        // and the value is the latest argument, 10. The not-around message sets the value to
        // false.
        for (int i = 0; i < 11; i++) ActionLog.Action("player around car", i);
        Assert.Equal(10, ActionLog.GetLogList().Count);
        Assert.DoesNotContain("first", ActionLog.GetLogList());
        Assert.Equal(10, ActionLog.GetValue("around car"));
        ActionLog.Action("player not around car", null);
        Assert.Equal(false, ActionLog.GetValue("around car"));
    }
}
