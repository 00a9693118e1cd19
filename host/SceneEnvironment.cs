using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Music, time speed, the map with its buildings, doors and bunker, loot spawning, the creative
/// menu and the developer console. World objects lie in x 10..30, y 10..30.
/// </summary>
public partial class World
{
    /// <summary>
    /// This is the last group builder, and it still calls MakeItem for the loot in BuildEnvMap.
    /// </summary>
    partial void BuildEnvironment()
    {
        var music = Make("Music", null, typeof(AudioSource), typeof(AudioManager));
        music.transform.position = new Vector3(10, 10);
        Set(music.GetComponent<AudioManager>(), "audioSource", music.GetComponent<AudioSource>());
        Set(music.GetComponent<AudioManager>(), "day_clip", new AudioClip("day"));
        Set(music.GetComponent<AudioManager>(), "night_clip", new AudioClip("night"));

        var mats = Make("Materials", null, typeof(SetMats));
        mats.transform.position = new Vector3(10, 10);
        mats.GetComponent<SetMats>().mat = new Material("lit");

        BuildEnvMap();
        BuildEnvTimeUi();
        BuildEnvCreativeMenu();

        var console = Ui("Console", canvas, 960, 100, typeof(developCMD));
        Ui("CmdInput", console, 960, 100, typeof(Image), typeof(InputField));
        var cmd = console.GetComponent<developCMD>();
        cmd.placeholderText = Ui("Placeholder", console, 960, 100, typeof(Text)).GetComponent<Text>();
        cmd.debugText = Ui("CmdOutput", console, 960, 140, typeof(Text)).GetComponent<Text>();
        cmd.cmd_command.AddRange(new[] { "help", "time 8", "spawn apple" });
    }

    /// <summary>"map" as Bunker reads it: the grid first, the bunker fifth (spawn point, exit).</summary>
    private void BuildEnvMap()
    {
        // The children keep this order: grid, buildings, loot, props, bunker.
        var map = Make("map", null);
        map.transform.position = new Vector3(10, 10);
        var grid = Make("grid", map, typeof(SpriteRenderer));
        grid.transform.position = new Vector3(20, 20);
        var buildings = Make("buildings", map);
        var loot = Make("loot", map);
        var props = Make("props", map);
        // bunker must stay map's fifth child; adding a child before it shifts that index.
        var bunker = Make("bunker", map, typeof(SpriteRenderer));
        bunker.transform.position = new Vector3(24, 26);
        // spawn is made before the exit, as the bunker's first child.
        Make("spawn", bunker).transform.position = new Vector3(24, 24);
        var exit = EnvSolid("BunkerExit", bunker, 24, 28, typeof(Bunker));
        exit.GetComponent<Bunker>().escape = true;
        bunker.SetActive(false);

        var house = Make("House", buildings, typeof(StructFloor));
        house.transform.position = new Vector3(14, 14);
        Box(house, 4, 4);
        var roofs = new List<SpriteRenderer>();
        // There are two roofs, at y 14 and 15, over the house's 4 by 4 box at 14, 14.
        foreach (var (name, y) in new[] { ("Roof", 14f), ("Roof2", 15f) })
        {
            var roof = Make(name, house, typeof(SpriteRenderer));
            roof.transform.position = new Vector3(14, y);
            roofs.Add(roof.GetComponent<SpriteRenderer>());
        }
        Set(house.GetComponent<StructFloor>(), "roof", roofs.ToArray());
        Set(house.GetComponent<StructFloor>(), "darck_fog", Make("Fog", house, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());

        var door = EnvSolid("HouseDoor", buildings, 19, 14, typeof(SpriteRenderer), typeof(NavMeshObstacle), typeof(Door));
        Box(door, 3, 3);
        var door_sprites = new[] { new Sprite("door open"), new Sprite("door closed") };
        // Index 0 is the open sprite and 1 the closed one, so the door starts closed.
        door.GetComponent<SpriteRenderer>().sprite = door_sprites[1];
        door.GetComponent<SpriteRenderer>().sortingOrder = 2;
        Set(door.GetComponent<Door>(), "door_collision", door.GetComponent<BoxCollider2D>());
        Set(door.GetComponent<Door>(), "door_sprites", door_sprites);

        foreach (var (name, x, block) in new[] { ("BunkerDoor", 23f, false), ("BlockedDoor", 26f, true) })
        {
            var bunker_door = EnvSolid(name, buildings, x, 14, typeof(SpriteRenderer), typeof(Animator), typeof(BunkerDoor));
            // An event at 1 s of the "open" clip calls Destroy. The door at x 26 has block set and
            // the one at x 23 does not.
            bunker_door.GetComponent<Animator>().events.Add(("open", 1f, "Destroy"));
            bunker_door.GetComponent<BunkerDoor>().block = block;
        }
        EnvSolid("BunkerEntrance", buildings, 14, 20, typeof(SpriteRenderer), typeof(Bunker));

        Make("Spawner", loot, typeof(Spawner)).GetComponent<Spawner>().spawn = true;
        // These loot items are made here, before EnvLoot looks them up by name.
        MakeItem<foodItem>("canned food", ItemType.none, 5).food_point = 20;
        MakeItem<Item>("bandage", ItemType.none, 5);
        MakeItem<Item>("scrap", ItemType.none, 10);
        foreach (var (name, x) in new[] { ("Shed", 12f), ("Garage", 18f) })
        {
            var shed = Make(name, loot, typeof(Struct));
            shed.transform.position = new Vector3(x, 27);
            var points = new List<Transform>();
            for (int i = 0; i < 2; i++)
            {
                var point = Make("LootPoint", shed);
                // Each building gets two points 2 apart, around its x: Shed at 11 and 13, Garage
                // at 17 and 19, all at y 27.
                point.transform.position = new Vector3(x - 1 + 2 * i, 27);
                points.Add(point.transform);
            }
            var s = shed.GetComponent<Struct>();
            s.loot_point = points.ToArray();
            Set(s, "spawn_count", 8);
            Set(s, "spawn_offset", new Vector4(-0.3f, 0.3f, -0.3f, 0.3f));
            Set(s, "loot_list", new List<Struct.Loot>
            {
                EnvLoot("canned food", 0, 1, 4), EnvLoot("bandage", 50, 1, 3), EnvLoot("scrap", 90, 1, 6)
            });
        }

        EnvSolid("Rock", props, 28, 20, typeof(SpriteRenderer));
    }

    /// <summary>
    /// This places the object at x, y with a 1 by 1 box, passing false where Trigger keeps Box's
    /// default.
    /// </summary>
    private GameObject EnvSolid(string name, GameObject parent, float x, float y, params System.Type[] types)
    {
        var g = Make(name, parent, types);
        g.transform.position = new Vector3(x, y);
        Box(g, 1, 1, false);
        return g;
    }

    /// <summary>
    /// item must already be a key in items. Every entry gets the durability range 50..100 and a
    /// zero ammo range.
    /// </summary>
    private Struct.Loot EnvLoot(string item, float chanse, float min, float max) => new Struct.Loot
    {
        name = item, chanse = chanse, item = items[item], amount = new Vector2(min, max),
        durability = new Vector2(50, 100), ammo = Vector2.zero
    };

    private void BuildEnvTimeUi()
    {
        var slider = Ui("TimeSlider", canvas, 1600, 1000, typeof(Slider), typeof(CMTimeScaler));
        // The slider moves in whole steps from 0 to 10 and starts at 5.
        slider.GetComponent<Slider>().maxValue = 10;
        slider.GetComponent<Slider>().wholeNumbers = true;
        slider.GetComponent<Slider>().value = 5;
        var text = Ui("TimeText", slider, 1600, 960, typeof(Text));
        Set(slider.GetComponent<CMTimeScaler>(), "m_Slider", slider.GetComponent<Slider>());
        Set(slider.GetComponent<CMTimeScaler>(), "m_Text", text.GetComponent<Text>());
        Set(slider.GetComponent<CMTimeScaler>(), "scale", 1f);

        var scaler = Ui("TimeScaler", canvas, 1600, 900, typeof(TimeScaler)).GetComponent<TimeScaler>();
        var buttons = new (string, UnityEngine.Events.UnityAction)[]
        {
            ("X025", scaler.TimeScale_X025), ("X05", scaler.TimeScale_X05), ("X1", scaler.TimeScale_X1),
            ("X2", scaler.TimeScale_X2), ("X4", scaler.TimeScale_X4), ("X8", scaler.TimeScale_X8)
        };
        // The six speed buttons sit 60 apart, from x 1450 to 1750.
        for (int i = 0; i < buttons.Length; i++)
            Ui(buttons[i].Item1, scaler.gameObject, 1450 + i * 60, 900, typeof(Image), typeof(Button))
                .GetComponent<Button>().onClick.AddListener(buttons[i].Item2);
    }

    private void BuildEnvCreativeMenu()
    {
        // The folder and delete buttons are templates kept under prefabs.
        var folder = Ui("FolderButton", prefabs, 0, 0, typeof(Image), typeof(Button), typeof(FolderButton));
        Ui("Label", folder, 0, 0, typeof(Text));
        var del = Ui("DelButton", prefabs, 0, 0, typeof(Image), typeof(Button), typeof(DelBtt));
        Ui("Label", del, 0, 0, typeof(Text));
        var list = new List<string> { "Creative\\Props\\Crate", "Creative\\Props\\Barrel" };
        foreach (var path in list)
        {
            // The name is the part after the last backslash; for example, Creative\Props\Crate
            // gives Crate.
            var placed = Make(path.Substring(path.LastIndexOf('\\') + 1), prefabs, typeof(SpriteRenderer));
            Resources.Register(path, placed);
        }

        var creative = Ui("CreativeMenu", canvas, 200, 800, typeof(CreativeMainMenu));
        var menu = Ui("CreativePanel", creative, 200, 800, typeof(Image));
        var pages = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            pages[i] = Ui("Page" + (i + 1), menu, 200, 800, typeof(Image));
            // Only the first of the four pages starts shown.
            pages[i].SetActive(i == 0);
        }
        var cm = creative.GetComponent<CreativeMainMenu>();
        cm.folder_button = folder;
        cm.del_button = del;
        cm.parent = pages[0].transform;
        cm.del_parent = Ui("DelPanel", menu, 400, 800, typeof(Image)).transform;
        cm.pages = pages;
        cm.menu = menu;
        // These are the same paths that were registered above.
        cm.list2.AddRange(list);
    }
}
