/*
 * Checks the game clock, the sun light, player movement and pick-up from a fresh session, plus
 * date rollover called directly on GameTime.
 */
using UnityEngine;
using Xunit;

/// <summary>Clock and light, player movement, pick up.</summary>
public class StartTests
{
    [Fact]
    public void clock_starts_at_its_date_and_the_light_follows_the_curve()
    {
        var play = new Play();
        var light = play.Get<Light>("Sun");
        Assert.Equal("26.10.2005", GameTime.StringDate());
        Assert.Equal("09:20", GameTime.StringTime());
        // At start the curve is read at 9:20, 560 / 1440 of the day, not divided a second time.
        Assert.Equal(0.1f + 0.9f * (560f / 1440f) / 0.5f, light.intensity, 3);
        // A 60 s wait moves the clock one minute, 9:21, which is 561 minutes into the 1440-minute
        // day, and the light follows the same formula.
        play.Do("wait 60");
        Assert.Equal("09:21", GameTime.StringTime());
        Assert.Equal(561f / 1440f, GameTime.daycircle, 4);
        Assert.Equal(0.1f + 0.9f * (561f / 1440f) / 0.5f, light.intensity, 3);
    }

    [Fact]
    public void clock_wraps_days_and_months_with_february_of_29_days()
    {
        GameTime.SetGameTime(2005, 2, 29, 23, 59, 59);
        // From the last second of 29 February, one TickTack step rolls to 1 March at midnight, so
        // this clock gives February 29 days. The last second of 31 December rolls into the next
        // year.
        GameTime.TickTack(1, 1, 1, 1);
        Assert.Equal("01.03.2005", GameTime.StringDate());
        Assert.Equal("00:00", GameTime.StringTime());
        GameTime.SetGameTime(2005, 12, 31, 23, 59, 59);
        GameTime.TickTack(1, 1, 1, 1);
        Assert.Equal("01.01.2006", GameTime.StringDate());
    }

    [Fact]
    public void stick_moves_and_turns_the_player_and_stopmove_holds_it()
    {
        var play = new Play("stick MoveStick 1 0", "wait 1");
        var player = play.Find("Player").transform;
        var anim = play.Get<Animator>("Character");
        // One second with the stick fully right moves the player 2 units, and the animator's x
        // matches the stick.
        Assert.Equal(2f, player.position.x, 1);
        Assert.Equal(1f, anim.GetFloat("x"), 2);
        play.Do("stick MoveStick 0 0", "key W down", "wait 0.5", "key W up", "wait 0.1");
        Assert.Equal(1f, player.position.y, 1);
        // Standing, the character keeps facing the way it walked last.
        Assert.Equal(0.05f, anim.GetFloat("y"), 3);
        // With stopmove set, a held D key leaves the position unchanged.
        play.Get<PlayerMove>("Player").stopmove = true;
        var held = player.position;
        play.Do("key D down", "wait 0.5");
        Assert.Equal(held, player.position);
    }

    [Fact]
    public void pick_up_moves_the_item_in_reach_into_a_slot()
    {
        var play = new Play("call GameManager PickUp.PickUpItem", "wait 0.1");
        var slot = play.Get<Slot>("Slot1");
        Assert.Equal("apple", slot.item.name);
        Assert.Equal(3, slot.amount);
        // Only the apple in reach is taken, 3 of it into the first slot. The water bottle stays on
        // the ground.
        Assert.Null(GameObject.Find("apple"));
        Assert.NotNull(GameObject.Find("water bottle"));
    }

    [Fact]
    public void a_full_inventory_leaves_the_item_lying()
    {
        var play = new Play();
        foreach (var slot in play.world.Find("Inventory").GetComponentsInChildren<Slot>(true))
            slot.SetSlot(play.world.items["cap"], 1, 100);
        play.Do("call GameManager PickUp.PickUpItem", "wait 0.1");
        Assert.NotNull(GameObject.Find("apple"));
    }
}
