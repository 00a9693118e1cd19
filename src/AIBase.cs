/*
 * Drives a 2D enemy on a NavMesh through bool flags that Updater reads and writes every physics
 * step, and that the coroutines Cheking, Idle, Attack and OptimizeIlde change as they run and
 * finish. Trigger events set the target and wake the enemy, and Cheking casts a ray at that target
 * on each pass to set or clear player_noticed. From those flags Updater chases, wanders or starts
 * an attack. OptimizeIlde can put a far-off enemy to sleep until the next trigger enter. Damage
 * arrives through the child's HitColl, Die starts the death animation, and SpawnDrop, raised by
 * the child's AnimationController, leaves loot and a corpse and destroys the enemy.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.AI;

public class AIBase : MonoBehaviour
{
    [Header("Ai settings")]
    public AIsettings ai_settings;
    /// <summary>
    /// Tuning read by the coroutines: ranges are ray lengths in world units and intervals are
    /// seconds.
    /// </summary>
    [Serializable] public struct AIsettings
    {
        /// <summary>
        /// Ray length for Cheking once the target is noticed; cheking_ray_range is used before
        /// that.
        /// </summary>
        public float visibility_range;
        public float cheking_player_interval;
        public float cheking_ray_range;
        public LayerMask cheking_layers;
        /// <summary>
        /// Seconds Idle waits before it picks a new wander point.
        /// </summary>
        public float idle_interval;
        /// <summary>
        /// Half the side of the square around the enemy in which Idle picks a random point.
        /// </summary>
        public float max_distance_idle_point;
    }

    [Space]
    [Header("Components")]
    public NavMeshAgent agent;
    /// <summary>
    /// Current target, a Player- or Car-tagged transform set on trigger enter; it stays assigned
    /// after exit.
    /// </summary>
    public Transform player;
    public Animator anim;
    public GameObject effect_prefab;

    [Space]
    [Header("States")]
    public bool cheking;
    /// <summary>
    /// True while the agent is still farther than its stopping distance plus a margin from its
    /// goal; Updater recomputes it each step.
    /// </summary>
    public bool movement;
    public bool idle;
    public bool attack;
    /// <summary>
    /// around_player is true while a target's trigger overlaps; player_noticed is true while
    /// Cheking's ray reaches the target.
    /// </summary>
    public bool around_player;
    public bool player_noticed;
    /// <summary>
    /// optimize_idle makes Updater do nothing until a trigger enter clears it;
    /// optimize_idle_cheking marks an OptimizeIlde still waiting.
    /// </summary>
    public bool optimize_idle;
    public bool optimize_idle_cheking;
    /// <summary>
    /// Last facing, snapped by C_LastDir to one axis with length 0.05.
    /// </summary>
    public Vector2 lastDir;
    // The running Attack and Idle, which StopCoroutine needs to stop them.
    protected IEnumerator attack_routine;
    protected IEnumerator idle_routine;

    /// <summary>
    /// Walk and run speeds are replaced from enemyItem in Init; attack_speed is the whole length of
    /// Attack in seconds.
    /// </summary>
    public float run_speed = 2.8f;
    public float walk_speed = 1.4f;
    public float attack_speed = 1;
    /// <summary>
    /// Lowered by TakeDamage; reaching 0 or below calls Die.
    /// </summary>
    public int health = 70;
    public int armor = 1;
    [Space]
    [Header("Zed settings")]
    public EnemyItem enemyItem;
    /// <summary>
    /// Lowest and highest damage of one hit, also copied from enemyItem in Init.
    /// </summary>
    public Vector2 damage;
    [Space]
    [Header("Others")]
    public Sprite[] sp_punchs;

    /// <summary>
    /// Corpse sprites; Die picks one at random and dieID keeps its index for SpawnDrop.
    /// </summary>
    public Sprite[] dieSprites;
    public bool IsDie;
    public int dieID;
    /// <summary>
    /// Unity calls Start once and FixedUpdate each physics step, so the AI runs at the fixed
    /// timestep rather than per frame.
    /// </summary>
    void Start() => Init();
    void FixedUpdate() => Updater();

    /// <summary>
    /// Caches the agent and the components on child 0, copies speeds and damage from enemyItem, and
    /// subscribes SpawnDrop and TakeDamage to the child's events. The agent's rotation and up-axis
    /// updates are turned off so it moves the transform without turning it.
    /// </summary>
    public virtual void Init()
    {
        agent = GetComponent<NavMeshAgent>();
        agent.updateRotation = false;
        agent.updateUpAxis = false;
        anim = transform.GetChild(0).GetComponent<Animator>();
        walk_speed = enemyItem.walk_speed;
        run_speed = enemyItem.run_speed;
        damage = enemyItem.damage;

        AnimationController AC = transform.GetChild(0).GetComponent<AnimationController>();
        AC.die += SpawnDrop;

        transform.GetChild(0).GetComponent<HitColl>().TakedDamageHandle += TakeDamage;
    }

    /// <summary>
    /// Each step, unless asleep or dead: keep a Cheking pass running while a target is around or
    /// noticed, chase or wander from the result, start Attack in range, then work out movement and
    /// pick the animation.
    /// </summary>
    public virtual void Updater()
    {
        if (!optimize_idle && !IsDie)
        {
            if (around_player || player_noticed)
            {
                // A new check starts only when none runs, and each pass lasts about
                // cheking_player_interval, so the chase destination below is also refreshed at
                // that rate.
                if (!cheking)
                {
                    cheking = true;
                    StartCoroutine(Cheking());

                    if (player_noticed)
                    {
                        if (idle)
                        {
                            StopCoroutine(idle_routine);
                            idle = false;
                        }
                        agent.speed = run_speed;
                        MoveTo(player.transform.position);
                    }
                    else if (!movement)
                    {
                        // Not noticed and standing still: begin a wander wait and cancel any
                        // attack.
                        if (!idle && !attack && !player_noticed)
                        {
                            idle = true;
                            StartCoroutine(idle_routine = Idle());
                        }

                        if (attack)
                        {
                            StopCoroutine(attack_routine);
                            // A stopped Attack may have left the Animator off.
                            anim.enabled = true;
                            attack = false;
                        }
                    }
                }

                // Attack starts only while the noticed target is within enemyItem.damage_zone;
                // Attack clears attack itself when its cooldown ends, which lets this fire again.
                if (!attack && player_noticed && player && Vector2.Distance(transform.position, player.position) <= enemyItem.damage_zone)
                {
                    StartCoroutine(attack_routine = Attack());
                    attack = true;
                }

            }
            else if (!movement)
            {
                if (cheking)
                {
                    StopCoroutine(Cheking());
                }

                // No target around and standing still: wander and drop any attack.
                if (!idle && !attack && !player_noticed)
                {
                    idle = true;
                    StartCoroutine(idle_routine = Idle());
                }


                if (attack)
                {
                    StopCoroutine(attack_routine);
                    anim.enabled = true;
                    attack = false;
                }
            }

            // A margin over stoppingDistance counts as arrived: with stoppingDistance 0.5 and
            // nothing noticed, it moves until within 0.7 of the path end; when chasing, until
            // within 0.8 of the target.
            if (agent.path != null)
                if (!player_noticed)
                    movement = Vector2.Distance(transform.position, agent.pathEndPosition) >= agent.stoppingDistance + 0.2f;
                else
                    movement = Vector2.Distance(transform.position, player.transform.position) >= agent.stoppingDistance + 0.3f;
            else
                movement = false;

            // While idle, AnimIdle sets speed to 0, so the agent waits out Idle in place; Animated
            // runs only for real movement.
            if (movement)
            {
                if (!idle)
                {
                    Animated();
                }
                else
                    AnimIdle();
            }
            else if (!attack)
            {
                AnimIdle();
            }
        }

    }



    /// <summary>
    /// The Vector2 becomes a destination with z = 0.
    /// </summary>
    public virtual void MoveTo(Vector2 pos) => agent.SetDestination(pos);


    /// <summary>
    /// Sends an unaware enemy toward pos, such as a blast, after cancelling its check, attack and
    /// wander; an enemy already chasing ignores it. Random.Range(0, 2) returns 0 or 1, so it walks
    /// or runs with even odds.
    /// </summary>
    public virtual void AngryTo(Vector2 pos)
    {
        if (player_noticed)
            return;
        if (cheking)
        {
            StopCoroutine(Cheking());
            cheking = false;
        }

        if (attack)
        {
            // ZedShooterAi sets attack without running Attack.
            if (attack_routine != null)
                StopCoroutine(attack_routine);
            anim.enabled = true;
            attack = false;
        }

        if (idle)
        {
            StopCoroutine(idle_routine);
            idle = false;
        }

        agent.speed = UnityEngine.Random.Range(0, 2) == 0 ? walk_speed : run_speed;
        MoveTo(pos);
        // Moving from now on; else the next Updater starts Idle, whose wait holds the agent at speed 0.
        movement = true;
    }


    /// <summary>
    /// Called through the child's HitColl event; health at 0 or below calls Die, which returns at
    /// once if already dead.
    /// </summary>
    public virtual void TakeDamage(int damage)
    {
        // Armor is subtracted from each hit, so damage 10 with armor 1 removes 9; armor never heals.
        health -= Mathf.Max(damage - armor, 0);
        DebugMess.Mess($"{damage - armor}", Color.red, true, gameObject);

        if (health <= 0)
        {
            Die();
        }
    }

    /// <summary>
    /// Waits idle_interval, then sends the agent at walk speed to a random point in a square around
    /// it: size 3 gives x and y offsets from -3 to 3. It arms one OptimizeIlde at a time while a
    /// target is known. Being noticed during the wait ends it without moving.
    /// </summary>
    public virtual IEnumerator Idle()
    {
        yield return new WaitForSeconds(ai_settings.idle_interval);
        idle = false;

        if (player_noticed)
            yield break;

        if (!optimize_idle_cheking && !player_noticed && player)
        {
            optimize_idle_cheking = true;
            StartCoroutine(OptimizeIlde());
        }


        float size = ai_settings.max_distance_idle_point;
        Vector3 point = new Vector2(transform.position.x + UnityEngine.Random.Range(-size, size), transform.position.y + UnityEngine.Random.Range(-size, size));
        Vector2 dir = point - transform.position;
        // The destination is the first collider on cheking_layers in that direction, within twice
        // the box size, or the random point itself when the ray hits nothing.
        var hit = Physics2D.Raycast(transform.position, dir.normalized, size * 2, ai_settings.cheking_layers);
        if (hit.collider)
            point = hit.point;
        agent.speed = walk_speed;
        MoveTo(point);
    }

    /// <summary>
    /// Eight seconds on, casts a 15-unit ray toward the target; if nothing on cheking_layers is
    /// hit, the enemy sleeps: flags clear, the agent stops, all coroutines end and Updater skips
    /// everything until OnTriggerEnter2D clears optimize_idle.
    /// </summary>
    public virtual IEnumerator OptimizeIlde()
    {
        yield return new WaitForSeconds(8);
        Vector2 dir = player.transform.position - transform.position;
        var hit = Physics2D.Raycast(transform.position, dir.normalized, 15f, ai_settings.cheking_layers);
        if (!hit.collider)
        {
            optimize_idle = true;
            movement = false;
            idle = false;
            // The check is stopped with the rest, so Updater may start a new one on waking.
            cheking = false;
            agent.isStopped = true;
            StopAllCoroutines();
        }
        optimize_idle_cheking = false;
        yield return null;
    }


    /// <summary>
    /// Runs a single pass: the loop step clears cheking after the body, even after continue, so it
    /// never repeats and Updater starts the next pass. The ray is cast before the wait, so the
    /// decision uses the view from cheking_player_interval earlier. Noticed but blocked by another
    /// layer: head to the target's current position and stop noticing; a Player or Car hit notices;
    /// a miss or other hit clears it.
    /// </summary>
    public virtual IEnumerator Cheking()
    {
        for (; cheking; cheking = false)
        {
            float range = player_noticed ? ai_settings.visibility_range : ai_settings.cheking_ray_range;
            Vector2 dir = player.transform.position - transform.position;
            var hit = Physics2D.Raycast(transform.position, dir.normalized, range, ai_settings.cheking_layers);
            yield return new WaitForSeconds(ai_settings.cheking_player_interval);

            if (player_noticed && hit.collider && hit.collider.gameObject.layer != LayerMask.NameToLayer("Player") && hit.collider.gameObject.layer != LayerMask.NameToLayer("Car"))
            {
                MoveTo(player.transform.position);
                player_noticed = false;
            }
            else
            {
                if (hit.collider)
                {
                    if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Player") || hit.collider.gameObject.layer == LayerMask.NameToLayer("Car"))
                    {
                        player_noticed = true;
                        continue;
                    }
                }
                player_noticed = false;
            }
        }
    }


    /// <summary>
    /// Freezes, turns off the Animator so the directional punch sprite shows, deals one hit,
    /// restores the Animator after half of attack_speed and allows the next attack after the other
    /// half; attack_speed 1 gives 0.5 s of punch and 1 s between hits. GetDir indexes sp_punchs, so
    /// it needs four entries.
    /// </summary>
    public virtual IEnumerator Attack()
    {
        AnimIdle();
        anim.enabled = false;
        transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = sp_punchs[GetDir()];

        // Any target not tagged Player is treated as a car.
        if (player.tag == "Player")
        {
            // The float draw is truncated: damage (5, 10) gives 5 to 9, and 10 only at the exact
            // maximum.
            player.GetComponent<PlayerHaracteristics>().TakeDamage((int)UnityEngine.Random.Range(damage.x, damage.y));
        }
        else
        {
            player.GetComponent<CarHaracteristics>().TakeDamage((int)UnityEngine.Random.Range(damage.x, damage.y));
        }

        InstanceEffect(player.transform.position);
        yield return new WaitForSeconds(attack_speed / 2);
        anim.enabled = true;
        yield return new WaitForSeconds(attack_speed / 2);
        attack = false;
    }



    /// <summary>
    /// A Player, or a Car whose CarController is enabled, becomes the target and wakes a sleeping
    /// enemy; an Explode-layer collider draws it toward the blast through AngryTo.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            around_player = true;
            player = collision.transform;
            optimize_idle = false;
            agent.isStopped = false;
        }
        else if (collision.tag == "Car" && collision.GetComponent<CarController>().enable)
        {
            around_player = true;
            player = collision.transform;
            optimize_idle = false;
            agent.isStopped = false;
        }

        if (collision.gameObject.layer == LayerMask.NameToLayer("Explode"))
            AngryTo(collision.transform.position);
    }

    /// <summary>
    /// Leaving only clears around_player; the target stays assigned, so a noticed enemy keeps
    /// checking and chasing it.
    /// </summary>
    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            around_player = false;
            player = collision.transform;
        }
        if (collision.tag == "Car")
        {
            around_player = false;
            player = collision.transform;
        }
    }

    /// <summary>
    /// Runs once, as IsDie guards it and stops Updater. It stops every coroutine, halts the agent,
    /// resets the state flags and fires trigger die1 to dieN, drawing dieID at random when die
    /// sprites exist and keeping the current dieID otherwise.
    /// </summary>
    public virtual void Die()
    {
        if (IsDie)
            return;

        StopAllCoroutines();
        agent.isStopped = true;

        // Attack may have left the Animator off, and the death trigger needs it on.
        anim.enabled = true;

        attack = false;
        movement = false;
        idle = false;
        player_noticed = false;
        around_player = false;
        IsDie = true;
        agent.isStopped = true;
        agent.speed = 0;
        if (dieSprites.Length != 0)
            dieID = UnityEngine.Random.Range(0, dieSprites.Length);

        anim.SetTrigger("die" + (dieID + 1).ToString());
    }

    /// <summary>
    /// Runs on the child's AnimationController die event. A drop with an item spawns it at the
    /// enemy, with count, durability and ammo drawn from their ranges and truncated.
    /// </summary>
    public virtual void SpawnDrop()
    {
        var drop = enemyItem.GetDropItem();
        if (drop.item != null)
        {
            Item dropped = drop.item;
            int count = (int)UnityEngine.Random.Range(drop.count.x, drop.count.y);
            int durability = (int)UnityEngine.Random.Range(drop.durability.x, drop.durability.y);
            int ammo = (int)UnityEngine.Random.Range(drop.ammo.x, drop.ammo.y);

            InventoryManager.instSpawnItem(dropped, count, durability, ammo, transform.position);
        }

        GameObject corpse = new GameObject();
        // With no die sprites the corpse has no sprite. The corpse lasts 60 s, and the enemy is
        // removed at once.
        corpse.AddComponent<SpriteRenderer>().sprite = dieSprites.Length != 0 ? dieSprites[dieID] : null;
        corpse.GetComponent<SpriteRenderer>().sortingOrder = 1;
        corpse.transform.position = transform.GetChild(0).position;
        corpse.name = name;
        Destroy(corpse, 60);
        Destroy(gameObject);
    }

    /// <summary>
    /// Places the effect half a unit from the enemy toward vector, rotated by angle minus 90 so its
    /// local up points at the target: a target straight right gives angle 0, rotation -90 and
    /// offset (0.5, 0). It is parented to the enemy and removed after 2 s.
    /// </summary>
    void InstanceEffect(Vector2 vector)
    {
        Quaternion r = Quaternion.Euler(0f, 0f, VectorToAngle(vector) - 90);
        Vector2 _pos = AngleToVector(VectorToAngle(vector)).normalized / 2 + (Vector2)transform.position;
        GameObject effect = Instantiate(effect_prefab, _pos, r);
        effect.transform.SetParent(transform);
        Destroy(effect, 2);
    }

    /// <summary>
    /// Sends the normalized velocity, rounded to two decimals, as x and y; walk is true at or below
    /// walk_speed, so any faster speed shows running. Facing comes from desiredVelocity.
    /// </summary>
    public virtual void Animated()
    {
        anim.SetFloat("x", (float)Math.Round(agent.velocity.normalized.x, 2));
        anim.SetFloat("y", (float)Math.Round(agent.velocity.normalized.y, 2));
        anim.SetBool("walk", agent.speed <= walk_speed ? true : false);

        C_LastDir(agent.desiredVelocity.normalized);
    }

    /// <summary>
    /// Snaps vec to its larger axis with length 0.05, horizontal on ties: (0.6, -0.8) gives (0,
    /// -0.05) and (1, 1) gives (0.05, 0).
    /// </summary>
    public virtual void C_LastDir(Vector2 vec)
    {
        if (Mathf.Abs(vec.x) >= Mathf.Abs(vec.y))
        {
            if (vec.x >= 0)
                lastDir = new Vector2(0.05f, 0);
            else
                lastDir = new Vector2(-0.05f, 0);
        }
        else
        {
            if (vec.y >= 0)
                lastDir = new Vector2(0f, 0.05f);
            else
                lastDir = new Vector2(0f, -0.05f);
        }
    }

    /// <summary>
    /// Faces the target and maps that facing to a sp_punchs index: 0 down, 1 up, 2 right, 3 left.
    /// </summary>
    int GetDir()
    {
        C_LastDir(player.transform.position - transform.position);
        if (Mathf.Abs(lastDir.x) >= Mathf.Abs(lastDir.y))
        {
            if (lastDir.x >= 0)
                return 2;
            else
                return 3;
        }
        else
        {
            if (lastDir.y >= 0)
                return 1;
            else
                return 0;
        }
    }

    /// <summary>
    /// Speed 0 halts the agent while its path stays set; the Animator gets the stored facing.
    /// </summary>
    public virtual void AnimIdle()
    {
        agent.speed = 0;
        anim.SetFloat("x", lastDir.x);
        anim.SetFloat("y", lastDir.y);
    }

    /// <summary>
    /// Unit vector for an angle in degrees.
    /// </summary>
    Vector2 AngleToVector(float angle)
    {
        float y = Mathf.Sin(angle * Mathf.Deg2Rad);
        float x = Mathf.Cos(angle * Mathf.Deg2Rad);
        return new Vector2(x, y);
    }

    /// <summary>
    /// Angle in degrees from this transform to a world point, counterclockwise from +x: a point
    /// straight above gives 90.
    /// </summary>
    float VectorToAngle(Vector2 vector)
    {
        float x = vector.x - transform.position.x;
        float y = vector.y - transform.position.y;
        return Mathf.Atan2(y, x) * Mathf.Rad2Deg;
    }

}
