/*
 * Drives a fresh Play session for each test and checks scene behaviour through its public surface:
 * the music clip against the game clock, the time-speed slider and buttons, floating debug
 * messages, the camera, the house, door and bunker triggers, loot spawning, and the creative and
 * console panels. The static helpers at the top move the player and read positions, sprite alpha,
 * the door sprite, message copies and loot. Tests set GameTime and Time.timeScale directly, then
 * wait, so the scene's frames have run before anything is asserted.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Music, time speed, messages, camera, buildings, loot, creative menu, console.</summary>
public class EnvironmentTests
{
    /// <summary>
    /// Setting the transform directly, with no walking, puts the player inside or outside a trigger
    /// in one step. The session is returned so commands can be chained.
    /// </summary>
    static Play Place(Play play, float x, float y) { play.Find("Player").transform.position = new Vector3(x, y); return play; }
    static Vector2 At(Play play, string name) => play.Find(name).transform.position;
    /// <summary>
    /// Copies are the DebugText children under Messages. Tests take a snapshot first and use Except
    /// to isolate the copies a step created.
    /// </summary>
    static List<GameObject> Copies(Play play) => play.Find("Messages").GetComponentsInChildren<DebugText>().Select(d => d.gameObject).ToList();
    static float Alpha(Play play, string name) => play.Get<SpriteRenderer>(name).color.a;
    static string DoorSprite(Play play) => play.Get<SpriteRenderer>("HouseDoor").sprite.name;
    /// <summary>
    /// Only items parented under the loot root are counted; items anywhere else are not.
    /// </summary>
    static List<ItemObject> Loot(Play play) => play.Find("loot").GetComponentsInChildren<ItemObject>().ToList();

    [Fact]
    public void music_follows_day_and_night()
    {
        var play = new Play("wait 1");
        var source = play.Get<AudioSource>("Music");
        Assert.Equal("day", source.clip.name);
        Assert.True(source.isPlaying);
        // Jumping to 20:24 crosses into the night range, and the clip changes during the next
        // waited frame.
        GameTime.SetGameTime(2005, 10, 26, 20, 24, 0);
        play.Do("wait 1");
        Assert.Equal("night", source.clip.name);
        // A destroyed manager no longer answers the clock.
        Object.Destroy(play.Get<AudioManager>("Music"));
        GameTime.SetGameTime(2005, 10, 26, 12, 0, 0);
        play.Do("wait 1");
        // Noon would give the day clip to a live manager, so night staying on shows that the
        // destroyed one no longer switches clips.
        Assert.Equal("night", source.clip.name);
    }

    [Fact]
    public void night_from_20_24_to_3_50_and_no_restart()
    {
        var play = new Play();
        var source = play.Get<AudioSource>("Music");
        // The three times bracket both edges: 20:23 is still day, 3:50 is still night and 3:51 is
        // day again.
        foreach (var (hour, minute, clip) in new[] { (20, 23, "day"), (3, 50, "night"), (3, 51, "day") })
        {
            GameTime.SetGameTime(2005, 10, 26, hour, minute, 0);
            play.Do("wait 1");
            Assert.Equal(clip, source.clip.name);
        }
        // Stopping the source by hand checks that the manager only swaps clips and does not start
        // a stopped source again.
        source.Stop();
        play.Do("wait 2");
        Assert.False(source.isPlaying);
    }

    [Fact]
    public void slider_text_and_time_scale()
    {
        // Slider value 8 gives a factor of 3, and the clock text puts the speed line under the
        // time and date after a newline.
        var play = new Play("call TimeSlider Slider.set_value 8", "wait 1", "call TimeSlider CMTimeScaler.UpdateTime");
        Assert.Equal("09:20 26.10.2005\nУсторенно в 3 раза", play.Get<Text>("TimeText").text);
        Assert.Equal(3f, Time.timeScale);
    }

    [Fact]
    public void left_slows_centre_is_one()
    {
        // Values 8 and 2 lie three steps either side of 5 and give 3 and 1/3, so the left half
        // slows by the factor the right half speeds up; 5 itself gives 1.
        var play = new Play("call TimeSlider Slider.set_value 2", "wait 1", "call TimeSlider CMTimeScaler.UpdateTime");
        Assert.EndsWith("Замедленно в 3 раза", play.Get<Text>("TimeText").text);
        // Compared to four decimal places because 1/3 has no exact float value.
        Assert.Equal(1 / 3f, Time.timeScale, 4);
        play.Do("call TimeSlider Slider.set_value 5", "wait 3", "call TimeSlider CMTimeScaler.UpdateTime");
        Assert.EndsWith("Усторенно в 1 раз", play.Get<Text>("TimeText").text);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void buttons_set_time_scale_and_say_so()
    {
        var play = new Play();
        // Each button sets an exact scale and posts a message. Last() picks the newest copy, since
        // earlier ones may still be floating.
        foreach (var (button, scale, text) in new[] { ("X025", .25f, "Замедленно в 4р"), ("X05", .5f, "Замедленно в 2р"),
            ("X1", 1f, "Стандартное время 1x"), ("X2", 2f, "Ускоренно в 2р"), ("X4", 4f, "Ускоренно в 4р"), ("X8", 8f, "Ускоренно в 8р") })
        {
            play.Do("click " + button);
            Assert.Equal(scale, Time.timeScale);
            Assert.Equal(text, Copies(play).Last().GetComponent<Text>().text);
        }
    }

    [Fact]
    public void five_overloads_float_copies()
    {
        var play = new Play();
        var player = play.Find("Player");
        var before = Copies(play);
        // The five overloads differ by text colour, outline colour, tilt flag and the object to
        // follow; null follows nothing.
        DebugMess.Mess("plain", null);
        DebugMess.Mess("red", Color.red, player);
        DebugMess.Mess("tilt", Color.green, true, null);
        DebugMess.Mess("outlined", Color.blue, Color.black, null);
        DebugMess.Mess("all", Color.yellow, Color.black, true, player);
        var copies = Copies(play).Except(before).ToList();
        Assert.Equal(new[] { "plain", "red", "tilt", "outlined", "all" }, copies.Select(c => c.GetComponent<Text>().text));
        Assert.Equal(new[] { Color.white, Color.red, Color.green, Color.blue, Color.yellow }, copies.Select(c => c.GetComponent<Text>().color));
        // Only the two calls that pass an outline colour enable the Outline, and the overload with
        // no colour gives white.
        Assert.Equal(new[] { false, false, false, true, true }, copies.Select(c => c.GetComponent<Outline>().enabled));
        // Messages sits at (960, 700); the player stands at the camera's centre, the screen's (960, 540).
        Assert.Equal(new[] { new Vector2(960, 700), new Vector2(960, 540), new Vector2(960, 540) },
            new[] { 0, 1, 4 }.Select(i => (Vector2)copies[i].transform.position));
        // DeltaAngle maps the euler angle into -180..180, so a stored 350 reads as -10 and passes
        // the 20 degree bound.
        var tilt = Mathf.DeltaAngle(0, copies[2].transform.eulerAngles.z);
        Assert.True(tilt != 0 && Mathf.Abs(tilt) <= 20);
        play.Do("wait 0.1");
        // After 0.1 s the 5-letter message has risen 25 units from 700, a rate of 250 per second.
        Assert.Equal(725, copies[0].transform.position.y, 1);
        play.Do("wait 2");
        // Unity's == reports destroyed objects as null, which is how removal by about 2.1 s is
        // observed.
        Assert.True(copies.All(c => c == null));
    }

    [Fact]
    public void longer_text_floats_slower_within_2_to_5()
    {
        var play = new Play();
        var before = Copies(play);
        foreach (var length in new[] { 9, 99, 199 }) DebugMess.Mess(new string('a', length), null);
        play.Do("wait 0.1");
        // In 0.1 s texts of 9, 99 and 199 letters rise 25, 15 and 10 units, so speed falls as
        // length grows. Rounding absorbs frame-to-frame variation.
        Assert.Equal(new[] { 725f, 715f, 710f }, Copies(play).Except(before).Select(c => Mathf.Round(c.transform.position.y)));
    }

    [Fact]
    public void camera_follows_resizes_flies_out_and_fades_sprites()
    {
        var play = new Play();
        var camera = play.Get<Camera>("Main Camera");
        // The camera follows the player to (20, 20) and takes size 8 through the controller. Time
        // is sped to 4 by X4, then P is held; the time scale assert shows P sets it back to 1.
        Place(play, 20, 20).Do("wait 1", "call \"Main Camera\" CameraController.set_size 8", "click X4", "key P down", "wait 0.1", "key P up");
        Assert.True(Vector2.Distance(camera.transform.position, new Vector2(20, 20)) < 0.1f);
        Assert.Equal(8, camera.orthographicSize);
        // The view collider spans twice the orthographic size times an aspect of 1.78: 8 × 2 ×
        // 1.78 = 28.48.
        Assert.Equal(8 * 2 * 1.78f, play.Get<BoxCollider2D>("view").size.x, 3);
        Assert.Equal(1f, Time.timeScale);
        // With the player at (20, 20) the Rock fades to 0.15 alpha. Four units higher it returns
        // to full alpha.
        Assert.Equal(0.15f, Alpha(play, "Rock"));
        Place(play, 20, 24).Do("wait 1");
        Assert.Equal(1f, Alpha(play, "Rock"));
        play.Do("key Space down", "wait 1", "key Space up");
        // Holding Space for a second carries the camera past -50 on x and 50 on y.
        Assert.True(camera.transform.position.x < -50 && camera.transform.position.y > 50);
        // The frame that reads Space only switches to the fly-out, the next 49 zoom.
        Assert.Equal(8 + 0.15f * 49, camera.orthographicSize, 2);
    }

    [Fact]
    public void roof_door_and_bunker_react_to_the_player()
    {
        var play = new Play();
        var camera = play.Get<Camera>("Main Camera");
        Place(play, 14, 13).Do("wait 1");
        // Inside the house both roofs drop to 0.2 alpha, the camera closes in to size 4 and the
        // fog is hidden. Outside they return to 1, 5 and visible.
        Assert.Equal(new[] { 0.2f, 0.2f, 4 }, new[] { Alpha(play, "Roof"), Alpha(play, "Roof2"), camera.orthographicSize });
        Assert.False(play.Find("Fog").activeSelf);
        Place(play, 14, 9).Do("wait 1");
        Assert.Equal(new[] { 1f, 1f, 5 }, new[] { Alpha(play, "Roof"), Alpha(play, "Roof2"), camera.orthographicSize });
        Assert.True(play.Find("Fog").activeSelf);

        // W opens the house door from (19, 11), and stepping two units down is enough to close it
        // again.
        Place(play, 19, 11).Do("key W down", "wait 1", "key W up");
        Assert.Equal("door open", DoorSprite(play));
        Place(play, 19, 9).Do("wait 0.1");
        Assert.Equal("door closed", DoorSprite(play));

        // After W at (23, 12) and one more second, the BunkerDoor object no longer exists.
        Place(play, 23, 12).Do("key W down", "wait 1", "key W up", "wait 1");
        Assert.Null(GameObject.Find("BunkerDoor"));

        // Entering at (14, 18.5) swaps the active world from grid to bunker and moves the player
        // to x 24 inside it.
        Place(play, 14, 18.5f).Do("key W down", "wait 0.5", "key W up", "wait 0.1");
        Assert.False(play.Find("grid").activeSelf);
        Assert.True(play.Find("bunker").activeSelf);
        Assert.Equal(24, At(play, "Player").x, 1);
        // Touching the exit from below, standing still: the player stays where it is put back.
        Place(play, 24, 27.3f).Do("wait 0.1");
        Assert.True(play.Find("grid").activeSelf);
        Assert.False(play.Find("bunker").activeSelf);
        // Leaving puts the player just above the entrance, at (14, 18.7), and the roof has the lit
        // material.
        Assert.Equal(new Vector2(14, 18.7f), At(play, "Player"));
        Assert.Equal("lit", play.Get<SpriteRenderer>("Roof").material.name);
    }

    [Fact]
    public void from_above_door_reach_enemy_blocked_door_late_sprites()
    {
        var play = new Play();
        Place(play, 14, 15.5f).Do("wait 1");
        // Standing above the house sets the roof to half alpha, not the 0.2 used inside.
        Assert.Equal(0.5f, Alpha(play, "Roof"));
        // The door area's corner is more than 2 units from the door: it stays shut.
        Place(play, 17.4f, 12.4f).Do("wait 0.1");
        Assert.Equal("door closed", DoorSprite(play));
        Place(play, 0, 0).Do("wait 0.1");
        // Any collider on the Enemy layer is enough: passing from (19, 12.2) to (19, 9) opens the
        // door just as the player does.
        var walker = new GameObject("Walker", typeof(BoxCollider2D)) { layer = LayerMask.NameToLayer("Enemy") };
        walker.transform.position = new Vector3(19, 12.2f);
        play.Do("wait 0.1");
        walker.transform.position = new Vector3(19, 9);
        play.Do("wait 0.1");
        Assert.Equal("door open", DoorSprite(play));
        Place(play, 26, 13.2f).Do("wait 1.5");
        // Standing at (26, 13.2) for 1.5 s must not fire the open trigger on BlockedDoor, and the
        // object must still exist.
        Assert.NotEqual("open", play.Get<Animator>("BlockedDoor").last_trigger);
        Assert.NotNull(GameObject.Find("BlockedDoor"));
        play.Do("click FolderButton(Clone)");
        // A crate placed through the creative menu after the scene starts has a null material on
        // its renderer.
        Assert.Null(play.Get<SpriteRenderer>("Crate(Clone)").material);
    }

    [Fact]
    public void structs_roll_loot_at_their_points()
    {
        var play = new Play();
        Assert.NotEmpty(Loot(play));
        foreach (var item in Loot(play))
        {
            var point = item.transform.parent;
            Assert.Equal("LootPoint", point.name);
            Assert.Contains(item.item.name, new[] { "canned food", "bandage", "scrap" });
            // Every item is parented to a LootPoint, is one of the three listed items, and lies
            // within 0.43 units of its point.
            Assert.True(Vector2.Distance(item.transform.position, point.position) <= 0.43f);
        }
        // A struct with no loot points spawns nothing and the next one still rolls.
        Loot(play).ForEach(Object.DestroyImmediate);
        // The Shed gets an empty loot_point array and a spawn_count of 30. A new Spawner component
        // rolls loot again, and every item found lands under the Garage.
        play.Get<Struct>("Shed").loot_point = new Transform[0];
        World.Set(play.Get<Struct>("Shed"), "spawn_count", 30);
        new GameObject("Spawner2").AddComponent<Spawner>();
        play.Do("wait 0.1");
        Assert.NotEmpty(Loot(play));
        Assert.All(Loot(play), i => Assert.Equal("Garage", i.transform.parent.parent.name));
    }

    [Fact]
    public void lower_chanse_likelier_and_repeats_while_spawn()
    {
        var play = new Play();
        Loot(play).ForEach(Object.DestroyImmediate);
        // A fixed seed makes the twenty rolls repeatable, so the strict order canned food >
        // bandage > scrap can be asserted. The message lists the counts on failure.
        Random.InitState(5);
        for (int i = 0; i < 20; i++) play.Do("call Shed Struct.SpawnLoot");
        var names = Loot(play).GroupBy(i => i.item.name).ToDictionary(g => g.Key, g => g.Count());
        Assert.True(names["canned food"] > names["bandage"] && names["bandage"] > names["scrap"], string.Join(", ", names));

        foreach (var name in new[] { "Shed", "Garage" }) World.Set(play.Get<Struct>(name), "spawn_count", 30);
        var spawner = new GameObject("Spawner2").AddComponent<Spawner>();
        spawner.spawn = true;
        // With spawn on and repeating_spawn set to (1, 1.5), the test waits 1.5 s, the upper
        // value, for the next roll.
        spawner.repeating_spawn = new Vector2(1, 1.5f);
        play.Do("wait 0.1");
        Loot(play).ForEach(Object.DestroyImmediate);
        play.Do("wait 1.5");
        Assert.NotEmpty(Loot(play));
        // spawn is read when the wait ends: one more roll, then no more.
        spawner.spawn = false;
        play.Do("wait 1.5");
        Loot(play).ForEach(Object.DestroyImmediate);
        play.Do("wait 1.5");
        // Once the last roll is cleared, a further 1.5 s leaves the loot root empty.
        Assert.Empty(Loot(play));
    }

    [Fact]
    public void menu_places_deletes_and_turns_pages()
    {
        var play = new Play();
        Assert.Equal(new[] { "Crate", "Barrel" }, play.Find("Page1").GetComponentsInChildren<FolderButton>().Select(f => f.text.text));
        play.Do("click FolderButton(Clone)");
        // The first folder button places a Crate at the origin and adds a DelButton labelled with
        // its name. Deleting it removes both objects.
        Assert.Equal(Vector2.zero, At(play, "Crate(Clone)"));
        Assert.Equal("Crate", play.Get<DelBtt>("DelButton(Clone)").text.text);
        play.Do("click DelButton(Clone)");
        Assert.Null(GameObject.Find("Crate(Clone)"));
        Assert.Null(GameObject.Find("DelButton(Clone)"));
        var pages = play.Get<CreativeMainMenu>("CreativeMenu").pages;
        // ShitchPage steps through the four pages from 0. After each call exactly one page is
        // active, wrapping from 3 back to 0.
        foreach (var page in new[] { 1, 2, 3, 0 })
        {
            play.Do("call CreativeMenu CreativeMainMenu.ShitchPage");
            Assert.Equal(new[] { page }, Enumerable.Range(0, 4).Where(i => pages[i].activeSelf));
        }
        // OpenClose toggles CreativePanel, so two calls restore it.
        play.Do("call CreativeMenu CreativeMainMenu.OpenClose");
        Assert.False(play.Find("CreativePanel").activeSelf);
        play.Do("call CreativeMenu CreativeMainMenu.OpenClose");
        Assert.True(play.Find("CreativePanel").activeSelf);
    }

    [Fact]
    public void own_prefab_per_button_and_missing_one_reported()
    {
        var play = new Play();
        var barrel = play.Find("Page1").GetComponentsInChildren<FolderButton>()[1];
        barrel.GetComponent<Button>().onClick.Invoke();
        Assert.NotNull(GameObject.Find("Barrel(Clone)"));
        Assert.Null(GameObject.Find("Crate(Clone)"));
        // A path with no prefab makes the click print an error and add no delete button. The
        // single DelBtt left is the barrel's.
        barrel.path = "Creative\\Props\\Nothing";
        barrel.GetComponent<Button>().onClick.Invoke();
        Assert.True(play.Printed("prefab not found: Creative\\Props\\Nothing"));
        Assert.Single(play.Find("DelPanel").GetComponentsInChildren<DelBtt>());
    }

    [Fact]
    public void console_placeholder_and_output()
    {
        // Without a field there is nothing to read.
        var play = new Play("show Console", "call Console developCMD.get_cmd_outputField", "call Console developCMD.set_cmd_inputField CmdInput");
        Assert.True(play.Printed("cmd_outputField = Error: NullReferenceException"));
        Assert.True(play.Printed("in developCMD.get_cmd_outputField"));
        // Once the input field is set, the placeholder shows a sample command, and the getter
        // returns whatever text the field holds.
        Assert.Equal("spawn apple", play.Get<Text>("Placeholder").text);
        play.Do("call CmdInput InputField.set_text \"time 8\"");
        play.Do("call Console developCMD.get_cmd_outputField");
        Assert.True(play.Printed("get_cmd_outputField = \"time 8\""));
    }
}
