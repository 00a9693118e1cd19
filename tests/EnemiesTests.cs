/*
 * Checks enemy AI by placing the player at chosen spots, advancing time with wait commands, and
 * inspecting health, navigation destinations, spawned objects and private fields read through
 * Play.Field. At, InTheOpen and Car build the starting states; Count and Near are the shared
 * checks. Several tests run long timelines, so each assertion depends on the sum of the waits
 * before it. Changing one wait shifts which phase of a punch, rest, reload or alert is observed.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Zombie, zombie kinds, alert, older enemies, player health (the pen at x 30..60).</summary>
public class EnemiesTests
{
    private static Play At(float x, float y, params string[] commands)
    {
        var play = new Play();
        // The player is moved before any command runs, so enemies can react to it from the first
        // wait.
        play.Find("Player").transform.position = new Vector3(x, y);
        return play.Do(commands);
    }

    /// <summary>
    /// Counts active GameObjects by exact name, keeping only those whose y lies strictly between
    /// above and below. The defaults of −100 and 100 put no limit on the positions used in these
    /// tests.
    /// </summary>
    private static int Count(string name, float below = 100, float above = -100) =>
        Object.FindObjectsOfType<GameObject>().Count(g => g.name == name && g.transform.position.y < below && g.transform.position.y > above);

    /// <summary>
    /// Compares only x and y, within 0.05, and shows both vectors when it fails.
    /// </summary>
    private static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector2.Distance(expected, actual) < 0.05f, expected + " != " + actual);

    /// <summary>A session with the zombie NAME moved into the open at 0,-40, nothing within 20, and the player 1.2 below it.</summary>
    private static T InTheOpen<T>(out Play play, string name) where T : AIBase
    {
        play = new Play();
        // The method is generic over AIBase, so a subclass such as ZedScreamerAi comes back typed.
        var zed = play.Get<T>(name);
        zed.transform.position = new Vector3(0, -40);
        play.Find("Player").transform.position = new Vector3(0, -41.2f);
        return zed;
    }

    /// <summary>A car, its controller off, health 100, armor 3.</summary>
    private static CarHaracteristics Car(Vector3 at)
    {
        // Built from scratch with tag Car and layer 10, which is what the zombies in these tests
        // react to.
        var car = new GameObject("Test car", typeof(BoxCollider2D)) { tag = "Car", layer = 10 };
        car.transform.position = at;
        // The controller component is disabled; tests set its separate enable field to true to
        // make zombies treat the car as a target.
        car.AddComponent<CarController>().enabled = false;
        var stats = car.AddComponent<CarHaracteristics>();
        // A freshly added component has null fields, so World.Set assigns the two sliders.
        World.Set(stats, "health_slider", car.AddComponent<Slider>());
        World.Set(stats, "fuel_slider", car.AddComponent<Slider>());
        stats.health = 100;
        stats.armor = 3;
        return stats;
    }

    [Fact]
    public void zombie_notices_chases_punches_bleeds_and_dies_into_drop_and_corpse()
    {
        var play = At(34, 3, "wait 1.5");
        var zed = play.Get<AIBase>("Zombie");
        // From 34,3, the zombie has noticed the player within 1.5 s, closed to within 1.5 units,
        // is mid-punch, has drawn blood, and one punch has cost 5 to 9 health.
        Assert.True(zed.player_noticed);
        Assert.True(Vector2.Distance(zed.transform.position, new Vector2(34, 3)) <= 1.5f);
        Assert.StartsWith("Zombie punch", play.Get<SpriteRenderer>("Zombie body").sprite.name);
        Assert.InRange(play.Get<PlayerHaracteristics>("Player").player_health, 91, 95);
        Assert.NotNull(zed.transform.Find("Blood(Clone)"));

        // 40 damage through the body's HitColl takes 70 to 31, so 39 is taken, and the messages
        // show "39".
        play.Do("call \"Zombie body\" HitColl.TakeDamage 40");
        Assert.Equal(31, zed.health);
        Assert.Contains(play.Find("Messages").GetComponentsInChildren<Text>(), t => t.text == "39");
        play.Do("call \"Zombie body\" HitColl.TakeDamage 40", "wait 0.9");
        // The second hit kills it. The AIBase object survives 0.9 s and is gone by 1.1 s, leaving
        // a corpse named Zombie with a dead sprite and an apple dropped on its spot.
        Assert.True(zed != null);
        play.Do("wait 0.2");
        Assert.True(zed == null);
        var corpse = play.Find("Zombie");
        Assert.StartsWith("Zombie dead", corpse.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Contains(Object.FindObjectsOfType<ItemObject>(), i => i.item.name == "apple" && i.transform.position == corpse.transform.position);
    }

    [Fact]
    public void zombies_wander_inside_their_cells_and_lose_the_player_behind_a_wall()
    {
        var play = At(34, 3.5f, "wait 0.6");
        var zed = play.Get<AIBase>("Zombie");
        Assert.True(zed.player_noticed);
        play.Find("Player").transform.position = new Vector3(39.5f, 8);
        play.Do("wait 1.1");
        // Moving to 39.5, 8 breaks sight, and the zombie loses the player within 1.1 s.
        Assert.False(zed.player_noticed);

        // Idle heads for the wall its ray hits, never for 0,0 (the player is put back in the corridor).
        play.Find("Player").transform.position = new Vector3(45, 0);
        play.Do("wait 60");
        // After 60 s, each enemy is within 3.5 of its expected x and between 1.5 and 9.5 from y 0,
        // so off the corridor line.
        foreach (var (name, x) in new[] { ("Screamer", 41f), ("Shooter", 49f), ("Toxic", 56f), ("Walker", 34f), ("Crawler", 41f), ("Screaming Crawler", 49f), ("Toxic Crawler", 56f) })
        {
            var p = play.Find(name).transform.position;
            Assert.True(Mathf.Abs(p.x - x) < 3.5f && Mathf.Abs(p.y) > 1.5f && Mathf.Abs(p.y) < 9.5f, name + " at " + p);
        }
    }

    [Fact]
    public void zombie_in_the_open_wanders_near_itself_and_notices_again_after_resting()
    {
        var zed = InTheOpen<AIBase>(out var play, "Zombie");
        var player = play.Find("Player").transform;
        player.position = Vector3.zero;
        // The player is far away but still set as the target; after 3.2 s, the wander destination
        // lies within 15 of the zombie's spot.
        zed.player = player;
        play.Do("wait 3.2");
        Assert.True(Vector2.Distance(zed.agent.destination, new Vector2(0, -40)) < 15, "to " + zed.agent.destination);

        // The player passes while a sight check waits and the 8 s rest check (at 11 s) finds nobody.
        play.Do("wait 7.5");
        player.position = zed.transform.position + new Vector3(0, 1.2f);
        play.Do("wait 0.1");
        player.position = Vector3.zero;
        play.Do("wait 0.3");
        // optimize_idle is set by now; stepping back into view is noticed again within 1 s.
        Assert.True(zed.optimize_idle);
        player.position = zed.transform.position + new Vector3(0, 1.2f);
        play.Do("wait 1");
        Assert.True(zed.player_noticed);
    }

    [Fact]
    public void an_explosion_ends_the_punch_of_a_zombie_that_lost_the_player_and_a_car_stays_in_sight()
    {
        var zed = InTheOpen<AIBase>(out var play, "Zombie");
        var player = play.Find("Player").transform;
        var health = play.Get<PlayerHaracteristics>("Player");
        // attack_speed 4 gives the 4 s punch gap that the comment below relies on.
        zed.attack_speed = 4;
        play.Do("wait 1");
        Assert.InRange(health.player_health, 91, 95);
        player.position = Vector3.zero;
        play.Do("wait 0.7");
        // A plain trigger on layer 11, the layer the grenade's explosion uses, placed 1 unit from
        // the zombie.
        var blast = new GameObject("Blast", typeof(BoxCollider2D)) { layer = 11 };
        blast.GetComponent<BoxCollider2D>().isTrigger = true;
        blast.transform.position = zed.transform.position + new Vector3(1, 0);
        play.Do("wait 0.1");
        Assert.True(zed.anim.enabled);
        // Back within the ended punch's 4 s: one punch, the next only 4 s after it.
        player.position = zed.transform.position + new Vector3(0, -1.2f);
        var before = health.player_health;
        play.Do("wait 3");
        // In 3 s the player takes a single punch of 5 to 9.
        Assert.InRange(before - health.player_health, 5, 9);

        zed = InTheOpen<AIBase>(out play, "Zombie");
        // A car seen on the Car layer stays noticed at every check.
        play.Find("Player").transform.position = Vector3.zero;
        var car = Car(new Vector3(0, -38));
        // enable is a field of CarController, separate from Behaviour.enabled, which stays false.
        car.GetComponent<CarController>().enable = true;
        play.Do("wait 1");
        // Ten checks 0.1 s apart; the loop's increment runs a wait after each assert.
        for (int i = 0; i < 10; i++, play.Do("wait 0.1"))
            Assert.True(zed.player_noticed, "car lost at " + Time.time);
        // The car also takes damage from the zombie.
        Assert.True(car.health < 100);
    }

    [Fact]
    public void alerts_draw_only_zombies_that_have_not_noticed_and_last_a_second()
    {
        var play = new Play("wait 0.1");
        var zed = play.Get<AIBase>("Zombie");
        var screamer = play.Get<ZedScreamerAi>("Screamer");
        var blast = new GameObject("Blast", typeof(BoxCollider2D)) { layer = 11 };
        blast.GetComponent<BoxCollider2D>().isTrigger = true;
        blast.transform.position = new Vector3(36, 7.5f);
        play.Do("wait 1");
        // A blast at 36, 7.5 draws the zombie, which has not noticed anyone: within 1 s it heads
        // there and moves right.
        Near(blast.transform.position, zed.agent.destination);
        Assert.True(zed.transform.position.x > 34.5f);

        blast.transform.position = new Vector3(41, 7.5f);
        play.Do("wait 0.1");
        // The screamer's destination stays more than 1 unit from the second blast.
        Assert.True(Vector2.Distance(screamer.agent.destination, blast.transform.position) > 1);

        play.Find("Player").transform.position = zed.transform.position + new Vector3(0, -2);
        play.Do("wait 0.6");
        Assert.True(zed.player_noticed);
        blast.transform.position = zed.transform.position + new Vector3(2.5f, 0);
        play.Do("wait 0.1");
        // Once the zombie has noticed the player, a blast 2.5 to its side does not change its
        // destination.
        Assert.NotEqual(blast.transform.position.x, zed.agent.destination.x);

        Object.Instantiate(play.world.prefabs.transform.Find("AngryTo").gameObject, new Vector3(34, -5), Quaternion.identity);
        // An AngryTo made from the prefabs holder lasts between 0.9 s and 1.1 s.
        play.Do("wait 0.9");
        Assert.Equal(1, Count("AngryTo(Clone)"));
        play.Do("wait 0.2");
        Assert.Equal(0, Count("AngryTo(Clone)"));
    }

    [Fact]
    public void shooter_fires_its_magazine_at_the_player_then_reloads_for_5_s()
    {
        var play = At(49, 4.2f, "wait 3.5");
        var health = play.Get<PlayerHaracteristics>("Player");
        // Within 3.5 s the shooter empties its magazine (ammo 0), and health falls from 100 to 70.
        Assert.Equal(0, (int)play.Field("Shooter", "ZedShooterAi", "ammo"));
        Assert.Equal(70, health.player_health);
        play.Do("wait 3.5");
        // The next 3.5 s fall inside the 5 s reload, so there is no damage; by 8.5 s firing has
        // resumed, leaving 50 to 60.
        Assert.Equal(70, health.player_health);
        play.Do("wait 1.5");
        Assert.InRange(health.player_health, 50, 60);
    }

    [Fact]
    public void screamer_screams_and_stands_toxic_keeps_one_cloud_and_leaves_one()
    {
        var play = At(41, 4, "wait 0.7");
        var screamer = play.Get<ZedScreamerAi>("Screamer");
        var at = screamer.transform.position;
        Assert.Equal("screamed", play.Get<Animator>("Screamer body").last_trigger);
        // Within 0.7 s the screamer has screamed, with one alert above y 0.
        Assert.Equal(1, Count("AngryTo(Clone)", above: 0));
        play.Do("wait 9");
        Assert.Equal(0, Count("AngryTo(Clone)", above: 0));
        // That alert ends by 9.7 s while the screamer stands still; by 11.2 s a new one has
        // appeared.
        Assert.Equal(at, screamer.transform.position);
        play.Do("wait 1.5");
        Assert.Equal(1, Count("AngryTo(Clone)", above: 0));

        Assert.Equal(1, Count("MiniToxicCloud(Clone)", above: 0));
        // Object.Destroy takes effect at the end of the frame; Toxic replaces the cloud within 1.1
        // s.
        Object.Destroy(Object.FindObjectsOfType<GameObject>().First(g => g.name == "MiniToxicCloud(Clone)" && g.transform.position.y > 0));
        play.Do("wait 1.1");
        Assert.Equal(1, Count("MiniToxicCloud(Clone)", above: 0));
        var toxic = play.Find("Toxic").transform.position;
        play.Do("call \"Toxic body\" HitColl.TakeDamage 100", "wait 1.1");
        // Killing Toxic leaves a ToxicCloud on its position.
        Near(toxic, GameObject.Find("ToxicCloud(Clone)").transform.position);
    }

    [Fact]
    public void screamer_that_loses_the_player_screams_on_return_and_then_waits_10_s()
    {
        var screamer = InTheOpen<ZedScreamerAi>(out var play, "Screamer");
        var player = play.Find("Player").transform;
        play.Do("wait 1");
        // below −30 keeps only objects near the open area at 0,−40.
        Assert.Equal(1, Count("AngryTo(Clone)", -30));
        // Out of sight and back: a second scream, and no third one when the first one's 10 s end.
        player.position = Vector3.zero;
        play.Do("wait 1.2");
        player.position = screamer.transform.position + new Vector3(0, -1.2f);
        play.Do("wait 0.7");
        Assert.Equal(1, Count("AngryTo(Clone)", -30));
        play.Do("wait 8.3");
        // The re-scream's alert is still up at 1.9 s after the return and gone by 10.2 s, with no
        // third one.
        Assert.Equal(0, Count("AngryTo(Clone)", -30));
    }

    [Fact]
    public void a_scream_sends_a_zombie_inside_the_alert_to_the_player()
    {
        var play = new Play();
        var zed = play.Get<AIBase>("Zombie");
        zed.transform.position = new Vector3(36.5f, 5.5f);
        play.Find("Player").transform.position = new Vector3(41, 4);
        play.Do("wait 0.8");
        // The zombie starts inside the screamer's alert; the scream sends its destination to the
        // player at 41, 4, and it moves right.
        Near(new Vector3(41, 4), zed.agent.destination);
        Assert.True(zed.transform.position.x > 36.6f);
    }

    [Fact]
    public void walker_and_crawler_chase_bite_take_damage_die_and_drop()
    {
        var play = At(34, -3.5f, "wait 3");
        var health = play.Get<PlayerHaracteristics>("Player");
        Assert.True(play.Get<EnemyBase>("Walker").run_to_player);
        Assert.InRange(health.player_health, 91, 95);
        // Two hits of 30 kill the walker: its EnemyBase is removed, and an item is dropped at its
        // spot.
        play.Do("call \"Walker body\" HitColl.TakeDamage 30", "call \"Walker body\" HitColl.TakeDamage 30", "wait 1.1");
        Assert.Null(play.Find("Walker").GetComponent<EnemyBase>());
        Assert.Contains(Object.FindObjectsOfType<ItemObject>(), i => i.transform.position == play.Find("Walker").transform.position);

        var crawler = play.Find("Crawler").transform;
        // The player is put 2 units from the crawler, toward the pen's middle line at y −3.5.
        play.Find("Player").transform.position = crawler.position + new Vector3(0, crawler.position.y < -3.5f ? 2 : -2);
        play.Do("wait 3.2");
        Assert.True((bool)play.Field("Crawler", "EnemyController", "run_to_player"));
        // Two bites in total cost 10 to 18 health, so 82 to 90 remain.
        Assert.InRange(health.player_health, 82, 90);
        play.Do("call \"Crawler body\" HitColl.TakeDamage 30");
        // The private current_health is read through Play.Field.
        Assert.Equal(22, (int)play.Field("Crawler", "EnemyController", "current_health"));
    }

    [Fact]
    public void crawler_bites_once_in_3_s_after_the_player_steps_out_and_back()
    {
        var play = new Play();
        var health = play.Get<PlayerHaracteristics>("Player");
        var player = play.Find("Player").transform;
        var crawler = play.Find("Crawler").transform;
        player.position = crawler.position + new Vector3(0, 2);
        play.Do("wait 1");
        // Out of its trigger, still in sight, and back: the old sight loop ends, one bite in 3 s.
        player.position = crawler.position + new Vector3(0, -4);
        play.Do("wait 0.2");
        player.position = crawler.position + new Vector3(0, -1.5f);
        play.Do("wait 0.1");
        var before = health.player_health;
        play.Do("wait 5.8");
        // Only one bite of 5 to 9 lands in 5.8 s after the return.
        Assert.InRange(before - health.player_health, 5, 9);
    }

    [Fact]
    public void walker_and_crawler_without_die_sprites_shrug_off_small_hits_and_stop_biting_when_killed()
    {
        var play = new Play();
        var health = play.Get<PlayerHaracteristics>("Player");
        foreach (var (name, type, chase) in new[] { ("Walker", typeof(EnemyBase), "wait 4.6"), ("Crawler", typeof(EnemyController), "wait 5.5") })
        {
            var enemy = play.Find(name);
            // The case under test is an empty dieSprites array.
            World.Set(enemy.GetComponent(type), "dieSprites", new Sprite[0]);
            play.Find("Player").transform.position = enemy.transform.position + new Vector3(0, enemy.transform.position.y < -3.5f ? 2 : -2);
            play.Do(chase, "call \"" + name + " body\" HitColl.TakeDamage 1");
            // A hit of 1 leaves health at 50.
            Assert.Equal(50, (int)play.Field(name, type.Name, "current_health"));
            var bitten = health.player_health;
            play.Do("call \"" + name + " body\" HitColl.TakeDamage 60", "wait 1.1");
            // After the killing blow there are no further bites, and the object is gone within 1.1
            // s.
            Assert.Equal(bitten, health.player_health);
            Assert.True(enemy == null);
        }
    }

    [Fact]
    public void screaming_crawler_wanders_toxic_crawler_leaves_clouds_cars_only_when_enabled()
    {
        var play = At(49, -3.5f, "wait 0.1");
        Assert.Equal("screamed", play.Get<Animator>("Screaming Crawler body").last_trigger);
        Assert.Equal(1, Count("AngryTo(Clone)"));
        // The screaming crawler screams but does not chase.
        Assert.False((bool)play.Field("Screaming Crawler", "EnemyController", "run_to_player"));

        play.Find("Player").transform.position = new Vector3(56, -3.5f);
        play.Do("wait 0.6");
        // A lower limit of 0 here means only clouds below y 0 are counted.
        Assert.Equal(1, Count("MiniToxicCloud(Clone)", 0));
        play.Do("call \"Toxic Crawler body\" HitColl.TakeDamage 100", "wait 1.1");
        Assert.Equal(1, Count("ToxicCloud(Clone)"));

        play.Find("Player").transform.position = new Vector3(45, 0);
        var walker = play.Get<EnemyBase>("Walker");
        // The car is placed 1.5 units from the walker, toward the pen's middle line.
        var stats = Car(walker.transform.position + new Vector3(walker.transform.position.x < 34 ? 1.5f : -1.5f, 0));
        var controller = stats.GetComponent<CarController>();
        play.Do("wait 0.2");
        Assert.False(walker.run_to_player);
        controller.enable = true;
        play.Do("wait 0.2");
        Assert.True(walker.run_to_player);
        // The walker ignores the car until enable is set, then chases it; the car loses 2 to 6 of
        // its 100.
        Assert.InRange(stats.health, 94, 98);
    }

    [Fact]
    public void health_falls_by_damage_less_armor_and_the_game_ends_once()
    {
        var play = new Play();
        var health = play.Get<PlayerHaracteristics>("Player");
        health.player_armor = 4;
        play.Find("Player").transform.position = new Vector3(34, 3);
        play.Do("wait 1.5");
        // Armor 4 turns a 5 to 9 punch into 1 to 5.
        Assert.InRange(health.player_health, 95, 99);
        health.player_armor = 20;
        play.Do("wait 1");
        // Armor 20 is above a punch, and health stays in the same band.
        Assert.InRange(health.player_health, 95, 99);
        health.player_armor = 0;
        health.player_health = 3;
        play.Do("wait 3");
        // From 3 health with no armor, 3 s of punches drive health below −5, so it is not clamped.
        // Even so, "GameOVer" is printed only once.
        Assert.True(health.player_health < -5);
        Assert.Single(play.lines, l => l == "GameOVer");
    }
}
