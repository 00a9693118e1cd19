/*
 * Tests of the car, run through a Play session: Do plays text commands in order ("key W down",
 * "wait 1", "click Name", "call Object Class.Method args"), while Find and Get reach objects and
 * components by name for the assertions. AtCar first places the player by the car, so each
 * scenario starts from there. The checks cover getting in and out, steering with keys and
 * on-screen buttons, fuel use, wall hits, armor and explosion, and serving the car with inventory
 * items. Positions are world units; the car starts at (-11, -8), as the empty-tank test shows.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Car service, driving, car damage.</summary>
public class CarsTests
{
    /// <summary>A session with the player standing by the car's left door, inside its trigger.</summary>
    private static Play AtCar(params string[] commands)
    {
        var play = new Play();
        // This spot is beside the car's door; the short wait that follows lets the physics step
        // register the player inside the trigger before any command runs.
        play.Find("Player").transform.position = new Vector3(-12.3f, -8.4f);
        return play.Do("wait 0.1").Do(commands);
    }

    [Fact]
    public void enter_drive_turn_and_leave_the_car()
    {
        var play = AtCar("key W down", "wait 0.1", "key W up");
        // Walking by the car leaves its throttle alone.
        Assert.Equal(0f, play.Get<CarController>("Car").force);
        Assert.True(play.Find("IntoCarButton").activeSelf);
        // Entering the car hands control from the player to the car, so each on-foot part is
        // checked as switched off and each driving part as switched on.
        play.Do("click IntoCarButton", "wait 0.1");
        var player = play.Find("Player");
        var camera = play.Get<CameraController>("Main Camera");
        Assert.Equal("CarSeat", player.transform.parent.name);
        Assert.False(play.Find("Character").activeSelf);
        Assert.False(play.Get<PlayerMove>("Player").enabled);
        Assert.True(play.Get<Rigidbody2D>("Player").isKinematic);
        Assert.True(play.Find("DriveUI").activeSelf);
        Assert.False(play.Find("MoveStick").activeSelf);
        Assert.Equal("Car", camera.target.name);

        play.Do("key W down", "wait 1.2");
        var car = play.Get<CarController>("Car");
        // The car starts at x = -11, so this needs more than 0.5 units of travel in 1.2 s, while y
        // stays at -8 to three places: the car drove straight along +x.
        Assert.True(car.transform.position.x > -10.5f);
        Assert.Equal(-8f, car.transform.position.y, 3);
        // 65 physics steps since entering, 0.02 / fuel_profit 10 each.
        Assert.Equal(50f - 65 * 0.002f, play.Get<CarHaracteristics>("Car").fuel, 3);
        // 10 degrees per speed unit down from 90; the manager reads the speed of the step before.
        Assert.InRange(play.Find("SpeedArrow").transform.eulerAngles.z, 85 - 10 * car.unity_car_speed, 95 - 10 * car.unity_car_speed);
        Assert.Equal(0f, play.Get<Animator>("CarBody").GetFloat("angle"));

        // Holding A for 0.25 s turns the heading left from 0 degrees. The range 22.5 to 67.5
        // checks the turn, and a positive y velocity shows the car now moves along the new
        // heading.
        play.Do("key A down", "wait 0.25", "key A up", "key W up");
        Assert.InRange(car.direction.eulerAngles.z, 22.5f, 67.5f);
        Assert.True(car.rb.velocity.y > 0);
        Assert.Equal(7f, play.Get<Animator>("CarBody").GetFloat("angle"));

        play.Do("click IntoCarButton");
        Assert.Null(player.transform.parent);
        // On leaving, the player is put exactly on the CarDoor object's world position, and
        // everything switched over at entry is switched back.
        Assert.Equal(play.Find("CarDoor").transform.position, player.transform.position);
        Assert.True(play.Find("Character").activeSelf);
        Assert.False(play.Get<Rigidbody2D>("Player").isKinematic);
        Assert.Equal("Player", camera.target.name);
        Assert.True(play.Find("MoveStick").activeSelf);
        Assert.False(play.Find("DriveUI").activeSelf);
        Assert.False(car.enable);
        Assert.Equal(0f, car.force);
    }

    [Fact]
    public void buttons_press_like_keys_and_clear_the_opposite()
    {
        var play = AtCar("click IntoCarButton", "call CarManager CarManager.DOWN_MoveUp", "wait 1");
        var car = play.Get<CarController>("Car");
        Assert.True(car.force > 0);
        Assert.True(car.transform.position.x > -10.9f);
        // Pressing the opposite direction clears the first: force turns to reverse.
        play.Do("call CarManager CarManager.DOWN_MoveDown", "wait 1.5");
        Assert.True(car.force < 0);
        Assert.True(car.rb.velocity.x < 0);
        play.Do("call CarManager CarManager.UP_MoveDown", "call CarManager CarManager.DOWN_TurnLeft", "wait 0.2");
        Assert.False(car.pressed);
        var left = car.direction.eulerAngles.z;
        Assert.InRange(left, 1f, 90f);
        play.Do("call CarManager CarManager.DOWN_TurnRight", "wait 0.2", "call CarManager CarManager.UP_TurnRight", "wait 0.2");
        var right = car.direction.eulerAngles.z;
        // A right turn lowers the angle; if it passes 0, eulerAngles wraps to 360, so a value
        // above 270 also counts.
        Assert.True(right < left || right > 270);
    }

    [Fact]
    public void an_empty_tank_stops_pushing_and_an_empty_seat_list_exits_at_the_origin()
    {
        var play = AtCar();
        play.Get<CarHaracteristics>("Car").fuel = 0;
        play.Do("click IntoCarButton", "key W down", "wait 1");
        var car = play.Get<CarController>("Car");
        // With fuel at 0, force still builds, but the car stays at its start position and the fuel
        // does not go below 0.
        Assert.Equal(new Vector3(-11, -8), car.transform.position);
        Assert.True(car.force > 0);
        Assert.Equal(0f, play.Get<CarHaracteristics>("Car").fuel);
        // With CarDoor inactive there is no exit point to use, so LeftTheCar puts the player at
        // the world origin.
        play.Find("CarDoor").SetActive(false);
        play.Do("key W up", "call CarManager CarManager.LeftTheCar");
        Assert.Equal(Vector3.zero, play.Find("Player").transform.position);
    }

    [Fact]
    public void driving_into_the_wall_takes_health_and_the_slider_follows()
    {
        var play = AtCar("click IntoCarButton", "key W down", "wait 2");
        var stats = play.Get<CarHaracteristics>("Car");
        Assert.InRange(stats.health, 90, 98);
        Assert.Equal(stats.health, play.Get<Slider>("CarHealth").value);
        Assert.Equal(stats.fuel, play.Get<Slider>("CarFuel").value);
        // Two seconds of throttle takes the car from x = -11 into the wall, where it is stopped at
        // about -8.05, and both sliders show the same values as the stats.
        Assert.Equal(-8.05f, play.Find("Car").transform.position.x, 2);
    }

    [Fact]
    public void hits_below_speed_2_are_free_faster_ones_cost_the_truncated_speed()
    {
        var play = new Play();
        var car = play.Find("Car");
        var stats = car.GetComponent<CarHaracteristics>();
        car.transform.position = new Vector3(-8.1f, -8);
        car.GetComponent<Rigidbody2D>().velocity = new Vector2(1.9f, 0);
        // At 1.9 units per second the hit costs nothing. From 0.4 units further back at 3 units
        // per second, health drops from 100 to 98.
        play.Do("wait 0.1");
        Assert.Equal(100, stats.health);
        car.transform.position = new Vector3(-8.5f, -8);
        car.GetComponent<Rigidbody2D>().velocity = new Vector2(3f, 0);
        play.Do("wait 0.3");
        Assert.Equal(98, stats.health);
    }

    [Fact]
    public void armor_soaks_damage_the_car_stops_at_0_and_explodes_once_at_minus_100()
    {
        var play = AtCar("click IntoCarButton", "call Car CarHaracteristics.TakeDamage 10");
        var stats = play.Get<CarHaracteristics>("Car");
        var car = play.Get<CarController>("Car");
        // Each hit is reduced by armor: 10 costs 8, and 1 costs nothing. A later 94 takes health
        // from 92 down to 0 and no lower.
        Assert.Equal(92, stats.health);
        play.Do("call Car CarHaracteristics.TakeDamage 1");
        Assert.Equal(92, stats.health);
        play.Do("call Car CarHaracteristics.TakeDamage 94", "key W down", "wait 0.5");
        Assert.Equal(0, stats.health);
        Assert.False(car.enabled);
        // At 0 health the controller is disabled, so holding W leaves the car at its start, and no
        // explosion exists yet.
        Assert.Equal(new Vector3(-11, -8), car.transform.position);
        Assert.Equal(0f, play.Get<Slider>("CarHealth").value);
        Assert.Null(GameObject.Find("CarExplosion(Clone)"));

        play.Do("call Car CarHaracteristics.TakeDamage 150", "call Car CarHaracteristics.TakeDamage 50", "wait 0.1");
        // The two further hits take health to -100, which kills the car, empties its fuel and
        // spawns exactly one explosion clone. The clone is gone again after one second.
        Assert.Equal(-100, stats.health);
        Assert.True(stats.isDie);
        Assert.Equal(0f, stats.fuel);
        Assert.Equal(0f, play.Get<Slider>("CarFuel").value);
        Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "CarExplosion(Clone)");
        play.Do("wait 1");
        Assert.Null(GameObject.Find("CarExplosion(Clone)"));
    }

    [Fact]
    public void gasoline_and_toolbox_serve_the_car_only_next_to_it()
    {
        var play = AtCar("call GameManager PickUp.PickUpItem", "call GameManager PickUp.PickUpItem");
        var stats = play.Get<CarHaracteristics>("Car");
        stats.fuel = 20;
        stats.health = 50;
        // Using Slot1's item by the car adds 50 fuel (20 to 70) and uses one of its two units.
        // Slot2's item adds 25 health (50 to 75) and empties the slot.
        play.Do("call GameManager InventoryManager.OpenInventory", "click Slot1", "call ItemMenu ItemMenu.UseItem");
        Assert.Equal(70f, stats.fuel);
        Assert.Equal(1, play.Get<Slot>("Slot1").amount);
        play.Do("click Slot2", "call ItemMenu ItemMenu.UseItem");
        Assert.Equal(75, stats.health);
        Assert.Null(play.Get<Slot>("Slot2").item);

        // At y = -5 the player has left the car's trigger, so using the item changes no fuel and
        // keeps its amount.
        play.Find("Player").transform.position = new Vector3(-12.3f, -5f);
        play.Do("wait 0.1", "click Slot1", "call ItemMenu ItemMenu.UseItem");
        Assert.Equal(70f, stats.fuel);
        Assert.Equal(1, play.Get<Slot>("Slot1").amount);
    }
}
