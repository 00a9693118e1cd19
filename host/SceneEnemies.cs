using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The enemies' pen, x 30..60, y -10..10: walls on Default, a gate in the left wall at y 0, a corridor along y 0,
/// and eight cells, each holding one enemy behind a doorway 0.6 wide. Gate and doorways hold thin triggers on
/// Default, so the zombies' rays stop there as at a wall (Idle never finds "nothing" and heads for 0,0), while the
/// player walks through. The older enemies' bodies (0.8 to 1 wide) do not fit through.
/// Top cells: Zombie x 34, Screamer 41, Shooter 49, Toxic 56; bottom cells: Walker, Crawler, Screaming Crawler,
/// Toxic Crawler.
/// </summary>
public partial class World
{
    private GameObject pen;

    partial void BuildEnemies()
    {
        pen = Make("Pen", null);
        Wall("wall W", 30, -10, 30.5f, -0.4f);
        Wall("wall W", 30, 0.4f, 30.5f, 10);
        Wall("gate", 30, -0.4f, 30.5f, 0.4f, true);
        Wall("wall E", 59.5f, -10, 60, 10);
        Wall("wall N", 30, 9.5f, 60, 10);
        Wall("wall S", 30, -10, 60, -9.5f);
        var doors = new[] { 34f, 41, 49, 56 };
        foreach (var y in new[] { 1f, -1.5f })
        {
            float from = 30.5f;
            foreach (var x in doors)
            {
                Wall("corridor wall", from, y, x - 0.3f, y + 0.5f);
                Wall("doorway", x - 0.3f, y, x + 0.3f, y + 0.5f, true);
                from = x + 0.3f;
            }
            Wall("corridor wall", from, y, 59.5f, y + 0.5f);
        }
        foreach (var x in new[] { 37.25f, 44.75f, 52.25f })
        {
            Wall("cell wall", x, 1.5f, x + 0.5f, 9.5f);
            Wall("cell wall", x, -9.5f, x + 0.5f, -1.5f);
        }

        var effect = Make("Blood", prefabs, typeof(SpriteRenderer));
        effect.GetComponent<SpriteRenderer>().sprite = new Sprite("blood");
        var cloud = Make("ToxicCloud", prefabs, typeof(SpriteRenderer));
        cloud.GetComponent<SpriteRenderer>().sprite = new Sprite("toxic cloud");
        var mini_cloud = Make("MiniToxicCloud", prefabs, typeof(SpriteRenderer));
        mini_cloud.GetComponent<SpriteRenderer>().sprite = new Sprite("mini toxic cloud");

        // The shooter's gun and its round, whose prefab is the bullet.
        var round = MakeItem<ammoItem>("zed round", ItemType.none, 30);
        round.prefabAmmo = bullet;
        var gun = MakeItem<weaponItem>("zed gun", ItemType.pistol, 1, false, true);
        gun.mag_size = 3; gun.damage = 10; gun.fire_rate = 600; gun.force = 500; gun.ammo = round;

        Zed<AIBase>("Zombie", 34, 5.5f, Kind("Zombie", 70, 1, 1.4f, 2.8f, 1.5f), effect);
        var screamer = Zed<ZedScreamerAi>("Screamer", 41, 5.5f, Kind("Screamer", 50, 0, 1.2f, 2.4f, 2.5f), effect);
        screamer._AngryTo = angry_to;
        var shooter = Zed<ZedShooterAi>("Shooter", 49, 5.5f, Kind("Shooter", 60, 1, 1.2f, 2.4f, 6), effect);
        Set(shooter, "weapon", gun);
        var toxic = Zed<ZedToxicAi>("Toxic", 56, 5.5f, Kind("Toxic", 80, 2, 1, 2, 1.5f), effect);
        Set(toxic, "toxic_cloud", cloud);
        Set(toxic, "mini_toxic_cloud", mini_cloud);

        Older<EnemyBase>("Walker", 34, -5.5f, Kind("Walker", 50, 2, 1, 2.5f, 1.2f));
        Older<EnemyController>("Crawler", 41, -5.5f, Kind("Crawler", 50, 2, 1, 2.5f, 1.2f));
        var screaming = Older<EnemyController>("Screaming Crawler", 49, -5.5f, Kind("Screaming Crawler", 40, 1, 1, 2.5f, 1.2f));
        Set(screaming, "angryTo", angry_to);
        var toxic_crawler = Older<EnemyController>("Toxic Crawler", 56, -5.5f, Kind("Toxic Crawler", 40, 1, 1, 2.5f, 1.2f));
        Set(toxic_crawler, "toxic_cloud", cloud);
        Set(toxic_crawler, "mini_toxic_cloud", mini_cloud);
    }

    /// <summary>A box from x0,y0 to x1,y1 on Default: solid, or a trigger for the gate and doorways.</summary>
    private void Wall(string name, float x0, float y0, float x1, float y1, bool trigger = false)
    {
        var wall = Make(name, pen);
        wall.transform.position = new Vector3((x0 + x1) / 2, (y0 + y1) / 2);
        Box(wall, x1 - x0, y1 - y0, trigger);
    }

    /// <summary>Stats of one kind; its drop is 1-2 apples.</summary>
    private EnemyItem Kind(string name, int health, int armor, float walk, float run, float damage_zone)
    {
        var kind = ScriptableObject.CreateInstance<EnemyItem>();
        kind.name = name;
        kind.health = health; kind.armor = armor;
        kind.walk_speed = walk; kind.run_speed = run;
        kind.damage = new Vector2(5, 10);
        kind.damage_zone = damage_zone; kind.see_zone = 6;
        kind.drop_list.Add(new EnemyItem.Drop { name = "apple", chanse = 0, item = items["apple"], count = new Vector2(1, 3), durability = new Vector2(100, 100) });
        return kind;
    }

    /// <summary>
    /// An enemy on the Enemy layer: a NavMeshAgent, a detection trigger, and a first child with Animator (die1 and
    /// die2 call DieAction 1 s after the trigger), AnimationController, HitColl, its hitbox and SpriteRenderer.
    /// </summary>
    private GameObject Enemy(string name, float x, float y, params Type[] types)
    {
        var enemy = Make(name, pen, types);
        enemy.layer = 9;
        enemy.transform.position = new Vector3(x, y);
        enemy.AddComponent<NavMeshAgent>().stoppingDistance = 1;
        var sense = enemy.AddComponent<CircleCollider2D>();
        sense.isTrigger = true;
        sense.radius = 3;
        var body = Make(name + " body", enemy, typeof(Animator), typeof(AnimationController), typeof(HitColl), typeof(SpriteRenderer));
        body.layer = 9;
        Box(body, 0.6f, 0.9f);
        body.GetComponent<SpriteRenderer>().sprite = new Sprite(name);
        var anim = body.GetComponent<Animator>();
        body.GetComponent<AnimationController>().anim = anim;
        anim.events.Add(("die1", 1f, "DieAction"));
        anim.events.Add(("die2", 1f, "DieAction"));
        return enemy;
    }

    private static Sprite[] Sprites(string name, params string[] ends) => Array.ConvertAll(ends, e => new Sprite(name + " " + e));

    private T Zed<T>(string name, float x, float y, EnemyItem kind, GameObject effect) where T : AIBase
    {
        var zed = Enemy(name, x, y, typeof(T)).GetComponent<T>();
        zed.enemyItem = kind;
        zed.health = kind.health;
        zed.armor = kind.armor;
        zed.effect_prefab = effect;
        zed.sp_punchs = Sprites(name + " punch", "down", "up", "right", "left");
        zed.dieSprites = Sprites(name + " dead", "1", "2");
        zed.ai_settings = new AIBase.AIsettings
        {
            visibility_range = 8, cheking_player_interval = 0.5f, cheking_ray_range = 5,
            cheking_layers = LayerMask.GetMask("Default", "Player", "Car"), idle_interval = 3, max_distance_idle_point = 10
        };
        return zed;
    }

    /// <summary>EnemyBase or EnemyController: also a Rigidbody2D and the body box that their SetRotate resizes.</summary>
    private T Older<T>(string name, float x, float y, EnemyItem kind) where T : MonoBehaviour
    {
        var enemy = Enemy(name, x, y, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(T));
        enemy.GetComponent<Rigidbody2D>().gravityScale = 0;
        enemy.GetComponent<BoxCollider2D>().size = new Vector2(1, 1);
        var script = enemy.GetComponent<T>();
        Set(script, "enemyItem", kind);
        Set(script, "dieSprites", Sprites(name + " dead", "1", "2"));
        Set(script, "layerMask", (LayerMask)LayerMask.GetMask("Default", "Player", "Car"));
        Set(script, "rb", enemy.GetComponent<Rigidbody2D>());
        Set(script, "animator", enemy.transform.GetChild(0).GetComponent<AnimationController>());
        Set(script, "collision", enemy.GetComponent<BoxCollider2D>());
        // Left, right, up, down: the body box for each facing.
        var box_type = typeof(T).GetNestedType("directionBox", BindingFlags.NonPublic);
        var boxes = Array.CreateInstance(box_type, 4);
        var sizes = new[] { new Vector2(1, 0.8f), new Vector2(1, 0.8f), new Vector2(0.8f, 1), new Vector2(0.8f, 1) };
        for (int i = 0; i < 4; i++)
        {
            var box = Activator.CreateInstance(box_type);
            box_type.GetField("name").SetValue(box, new[] { "left", "right", "up", "down" }[i]);
            box_type.GetField("size").SetValue(box, sizes[i]);
            boxes.SetValue(box, i);
        }
        Set(script, "directionBoxes", boxes);
        return script;
    }
}
