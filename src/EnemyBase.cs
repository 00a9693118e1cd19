/*
 * Runs a 2D enemy on a NavMeshAgent through four states: wandering at idle, chasing a player or
 * car it has seen, biting the target when close, and dying with a drop and a corpse. Start looks
 * up the components, sets health and armor from enemyItem, calls StopRun to set walking speed and
 * starts Idle. OnTriggerStay2D and AngryTo choose a target, check line of sight through FaskChek,
 * then start letsMoveTo for movement and ChekPlayer for repeated sight checks. Both coroutines
 * read and write the shared fields player, run_to_player, around_player, moveTo and speed. When
 * health reaches zero, Die plays an animation, and the animator's die event calls SpawnDrop, which
 * destroys the object.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AI;

public class EnemyBase : MonoBehaviour
{
    [SerializeField]
    public EnemyItem enemyItem;

    [HideInInspector]
    public Transform player;
    [HideInInspector]
    public PlayerHaracteristics playerHaracteristics;
    [HideInInspector]
    public CarController carController;
    [HideInInspector]
    public CarHaracteristics carHaracteristics;
    [HideInInspector]
    public Rigidbody2D rb;
    /// <summary>
    /// Any value set in the inspector is replaced in Start by the component on the first child.
    /// </summary>
    public AnimationController animator;
    [HideInInspector]
    public BoxCollider2D collision;
    [HideInInspector]
    public HitColl hitColl;

    [SerializeField]
    private Sprite[] dieSprites;

    [SerializeField]
    public LayerMask layerMask;

    [HideInInspector]
    public NavMeshAgent agent;
    [HideInInspector]
    public float speed;
    [HideInInspector]
    public int current_health;
    [HideInInspector]
    public int enemy_armor;
    /// <summary>
    /// Set to true while chasing. While it is true, Idle skips its wandering and letsMoveTo follows
    /// the player's live position.
    /// </summary>
    [HideInInspector]
    public bool run_to_player;
    /// <summary>
    /// Set to true by a target pick and to false when any Player or Car collider leaves the
    /// trigger. It makes StopRun keep the target and keeps ChekPlayer looping.
    /// </summary>
    [HideInInspector]
    public bool around_player;
    [HideInInspector]
    public Vector2 moveTo;

    /// <summary>
    /// Stops Die from running a second time when health is lowered again after death.
    /// </summary>
    private bool IsDie = false;

    /// <summary>
    /// Stays 0 when dieSprites is empty.
    /// </summary>
    private int dieID;

    // The running letsMoveTo and ChekPlayer, which StopCoroutine needs to stop them.
    private IEnumerator move_routine;
    private IEnumerator chek_routine;


    /// <summary>
    /// Every assignment goes through the setter, so the one in Start also calls Die if
    /// enemyItem.health is 0 or less.
    /// </summary>
    [HideInInspector]
    public int enemy_health
    {
        get { return current_health; }
        set
        {
            current_health = value;
            if (current_health <= 0)
            {
                Die();
            }
        }
    }

    void Start()
    {
        // The animator and hitColl live on the first child. They must be found before the event
        // hookups and StopRun below use them.
        animator = transform.GetChild(0).GetComponent<AnimationController>();
        rb = GetComponent<Rigidbody2D>();
        collision = GetComponent<BoxCollider2D>();
        agent = GetComponent<NavMeshAgent>();
        hitColl = transform.GetChild(0).GetComponent<HitColl>();

        // Stops the agent from rotating the object or tilting it toward the navmesh's up axis, so
        // the sprite stays flat on the XY plane.
        agent.updateRotation = false;
        agent.updateUpAxis = false;
        hitColl.TakedDamageHandle += TakeDamage;

        enemy_health = (enemyItem.health);
        enemy_armor = (enemyItem.armor);


        // Because SpawnDrop waits for the animator's die event, the object survives until the
        // death animation raises that event.
        animator.die += SpawnDrop;

        // around_player is still false here, so this sets walking speed and clears every target
        // reference.
        StopRun();

        StartCoroutine(Idle());
    }

    public virtual void TakeDamage(int damage)
    {
        // Armour is subtracted per hit: damage 10 against armour 3 removes 7 health; it never heals.
        enemy_health -= Mathf.Max(damage - enemy_armor, 0);
        // The logged number is the raw difference and can be negative, while the health change
        // above is clamped at zero.
        DebugMess.Mess((damage - enemy_armor).ToString(), Color.red, true, gameObject);
    }

    /// <summary>
    /// Every 2.5 s, casts a ray toward the target, up to see_zone. If the target is hit within
    /// damage_zone, the enemy bites and stops refreshing its movement. If the target is hit farther
    /// away, the destination is refreshed and letsMoveTo restarts. Anything else blocking the ray,
    /// or no hit at all, calls StopRun and, once the target has left the trigger, StartIdle, whose
    /// StopAllCoroutines also ends this loop.
    /// </summary>
    public virtual IEnumerator ChekPlayer()
    {
        while (around_player || run_to_player)
        {
            // A missing target ends the loop after one frame.
            if (player == null)
            {
                yield return null;
                break;
            }
            Vector2 dir = player.transform.position - transform.position;
            RaycastHit2D hit = Physics2D.Raycast(transform.position, dir.normalized, enemyItem.see_zone, layerMask);
            Debug.DrawRay(transform.position, dir.normalized, Color.red);
            if (hit.collider != null)
            {
                // A car counts only when carController was set, that is, when the chase was
                // started on a car.
                if (hit.transform.tag == "Player" || (carController != null && hit.transform.tag == "Car"))
                {
                    speed = enemyItem.run_speed;
                    run_to_player = true;
                    if (hit.distance > enemyItem.see_zone)
                    {
                        StopRun();
                        StartIdle();
                    }
                    else if (hit.distance <= enemyItem.damage_zone)
                    {
                        // Random.Range on floats is truncated, so damage (3, 7) rolling 5.8 deals
                        // 5.
                        Damage((int)Random.Range(enemyItem.damage.x, enemyItem.damage.y));
                        moveTo = player.transform.position;
                        animator.anim.SetBool("walk", false);
                        // Stops the coroutine that refreshes the destination while the enemy is
                        // biting.
                        StopCoroutine(move_routine);
                        print("walk fase 90");
                    }
                    else
                    {
                        moveTo = player.transform.position;
                        animator.anim.SetBool("walk", false);
                        StopCoroutine(move_routine);
                        // The restarted coroutine applies the run speed set above and follows the
                        // player again.
                        StartCoroutine(move_routine = letsMoveTo());
                        print("walk false 98");
                    }
                }
                else
                {
                    StopRun();
                    if (!around_player)
                    {
                        StartIdle();
                    }
                }
            }
            else
            {
                StopRun();
                if (!around_player)
                {
                    StartIdle();
                }
            }
            // Sight is rechecked and the bite repeats at this interval, not every frame.
            yield return new WaitForSeconds(2.5f);
        }
    }

    /// <summary>
    /// Hurts the player only when no car is targeted, and hurts a car only while its health is
    /// above zero. Armor is subtracted and the result is clamped: damage 8 against armor 10 removes
    /// nothing.
    /// </summary>
    public virtual void Damage(int damage)
    {
        if(playerHaracteristics != null && carHaracteristics == null)
        {
            playerHaracteristics.player_health -= Mathf.Max(damage - playerHaracteristics.player_armor, 0);
        }
        else if(carHaracteristics != null && carHaracteristics.health >0)
        {
            carHaracteristics.health -= Mathf.Max(damage - carHaracteristics.armor, 0);
        }
    }

    public virtual void Die()
    {
        if (IsDie)
        {
            return;
        }
        else
        {
            IsDie = true;
        }

        // Ends the sight checks and movement, so the dying enemy bites no more.
        StopAllCoroutines();
        // Halts the agent so the body does not keep sliding during the death animation.
        agent.isStopped = true;
        agent.speed = 0;
        if (dieSprites.Length > 0)
        {
            dieID = Random.Range(0, dieSprites.Length);
        }

        // The animator needs triggers "die1" to "dieN", one for each sprite in dieSprites.
        animator.anim.SetTrigger("die"+(dieID+1).ToString());
    }

    /// <summary>
    /// Spawns the rolled drop, if any, with truncated random count, durability and ammo. It then
    /// leaves a separate corpse sprite at the first child's position, removed after 60 s, because
    /// the enemy object itself is destroyed right away.
    /// </summary>
    public virtual void SpawnDrop()
    {
        var item = enemyItem.GetDropItem();
        if (item.item != null)
        {
            Item drop = item.item;
            int count = (int)Random.Range(item.count.x, item.count.y);
            int dur = (int)Random.Range(item.durability.x, item.durability.y);
            int ammo = (int)Random.Range(item.ammo.x, item.ammo.y);


            InventoryManager.instSpawnItem(drop,count,dur,ammo, transform.position);
        }

        GameObject body = new GameObject();
        body.AddComponent<SpriteRenderer>().sprite = dieSprites.Length > 0 ? dieSprites[dieID] : null;
        body.GetComponent<SpriteRenderer>().sortingOrder = 1;
        body.transform.position = transform.GetChild(0).position;
        body.name = name;

        Destroy(body, 60);

        Destroy(gameObject);
    }

    /// <summary>
    /// Every 2 to 15 s, unless chasing, picks a point up to 5 units away on each axis and replaces
    /// the running letsMoveTo with a move there. From (10, 2), a roll of (-3, 4) gives (7, 6).
    /// </summary>
    public virtual IEnumerator Idle()
    {
        animator.SetAnimMove(Vector2.zero);
        agent.ResetPath();
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(2f, 15f));
            if (run_to_player)
            {
                continue;
            }
            moveTo = new Vector2(Random.Range(-5f, 5f), Random.Range(-5f, 5f));
            moveTo += (Vector2)transform.position;
            if (move_routine != null)
                StopCoroutine(move_routine);
            StartCoroutine(move_routine = letsMoveTo());
        }
    }

    /// <summary>
    /// Applies the speed once, then every 0.5 s sets the agent's destination, which is the player's
    /// live position when chasing, and faces that way. The !hasPath test keeps the loop running
    /// until a path exists, which also covers the first pass before any destination is set.
    /// </summary>
    public virtual IEnumerator letsMoveTo()
    {
        agent.speed = speed;
        // The loop stops near the goal: remainingDistance 1.05 with stoppingDistance 1 leaves
        // 0.05, which is not above 0.1.
        while (!agent.hasPath || agent.remainingDistance - agent.stoppingDistance > 0.1f)
        {
            yield return new WaitForSeconds(0.5f);
            if (run_to_player)
            {
                moveTo = player.position;
            }
            agent.destination = moveTo;
            animator.SetAnimMove(SetRotate(moveTo));
        }
        agent.ResetPath();
        animator.SetAnimMove(SetRotate(moveTo));

        animator.SetAnimMove(Vector2.zero);
        // Sizes the hitbox from the animator's last direction, so the idle enemy's box matches the
        // way it faces.
        SetRotate(animator.lastDir + (Vector2)transform.position);

        yield return null;
    }

    /// <summary>
    /// The order follows SetRotate: 0 is left, 1 right, 2 up and 3 down.
    /// </summary>
    [SerializeField]
    private directionBox[] directionBoxes = new directionBox[4];

    [System.Serializable]
    private struct directionBox
    {
        public string name;
        public Vector2 offset;
        public Vector2 size;
    }

    /// <summary>
    /// The larger axis of the normalised direction picks the box, and a tie goes horizontal.
    /// Direction (0.6, 0.8) gives up (2), (-0.7, 0.7) gives left (0), and a zero vector falls to
    /// left (0). Returns the direction for the animator.
    /// </summary>
    public virtual Vector2 SetRotate(Vector2 vec)
    {
        Vector2 position = transform.position;
        var dir = vec - position; dir.Normalize();
        if (Mathf.Abs(dir.x) >= Mathf.Abs(dir.y))
        {
            if (dir.x <= 0)
            {
                collision.size = directionBoxes[0].size;
                collision.offset = directionBoxes[0].offset;
            }
            else
            {
                collision.size = directionBoxes[1].size;
                collision.offset = directionBoxes[1].offset;
            }
        }
        else
        {
            if (dir.y >= 0)
            {
                collision.size = directionBoxes[2].size;
                collision.offset = directionBoxes[2].offset;
            }
            else
            {
                collision.size = directionBoxes[3].size;
                collision.offset = directionBoxes[3].offset;
            }
        }
        return dir;
    }

    /// <summary>
    /// Drops back to walking speed and ends movement. ChekPlayer is left running while the target
    /// is still inside the trigger, so it can resume the chase on its next pass.
    /// </summary>
    public virtual void StopRun()
    {
        run_to_player = false;
        player = around_player ? player : null;
        playerHaracteristics = around_player ? playerHaracteristics : null;
        carController = around_player ? carController : null;
        carHaracteristics = around_player ? carHaracteristics : null;
        speed = enemyItem.walk_speed;
        agent.speed = speed;
        animator.anim.SetBool("walk", true);
        if (move_routine != null)
            StopCoroutine(move_routine);
        if (!around_player && chek_routine != null)
        {
            StopCoroutine(chek_routine);
        }
    }

    /// <summary>
    /// Runs every physics step while a collider is inside the trigger, but acts only unless the
    /// enemy is both chasing and still surrounded. A visible player takes over the chase unless the
    /// current target is nearer. With a current target at 3 units and a newcomer at 5, the newcomer
    /// is ignored.
    /// </summary>
    public virtual void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            if (!around_player || !run_to_player)
            {
                if (run_to_player && Vector2.Distance(transform.position, player.position) < Vector2.Distance(transform.position, collision.transform.position))
                {
                    return;
                }
                var chased = player;
                player = collision.transform;
                if (!FaskChek() || player == null)
                {
                    // An unseen newcomer does not take over the chase.
                    if (run_to_player)
                        player = chased;
                    return;
                }
                // StopRun may clear the target fields, so they are filled in again after it.
                StopRun();
                player = collision.transform;
                playerHaracteristics = player.GetComponent<PlayerHaracteristics>();
                run_to_player = true;
                around_player = true;
                carController = null;
                carHaracteristics = null;
                moveTo = player.position;
                speed = enemyItem.run_speed;
                animator.anim.SetBool("walk", false);
                // A sight loop kept for a target still inside must not run beside the new one.
                if (chek_routine != null)
                    StopCoroutine(chek_routine);
                StartCoroutine(move_routine = letsMoveTo());
                StartCoroutine(chek_routine = ChekPlayer());
            }
        }
        // While chasing, a car never takes over. A car whose controller is not enabled is dropped.
        if (collision.tag == "Car")
        {
            if (!around_player || !run_to_player)
            {
                if (run_to_player)
                {
                    return;
                }
                // FaskChek aims at player, so the car must be assigned before the check.
                player = collision.transform;
                if (!FaskChek())
                {
                    return;
                }
                StopRun();
                player = collision.transform;
                carController = player.GetComponent<CarController>();
                if (!carController.enable)
                {
                    player = null;
                    return;
                }
                carHaracteristics = player.GetComponent<CarHaracteristics>();
                run_to_player = true;
                around_player = true;
                playerHaracteristics = null;
                moveTo = player.position;
                speed = enemyItem.run_speed;
                animator.anim.SetBool("walk", false);
                // A sight loop kept for a target still inside must not run beside the new one.
                if (chek_routine != null)
                    StopCoroutine(chek_routine);
                StartCoroutine(move_routine = letsMoveTo());
                StartCoroutine(chek_routine = ChekPlayer());
            }
        }
    }

    /// <summary>
    /// Clears around_player but does not end the chase. The next ChekPlayer pass decides whether to
    /// keep chasing or go back to idle.
    /// </summary>
    public virtual void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Player" || collision.tag == "Car")
        {
            around_player = false;
        }
    }

    /// <summary>
    /// Starts a chase on target only when there is no chase and no target at all. StopAllCoroutines
    /// ends Idle as well, and StartIdle brings it back once the chase fails.
    /// </summary>
    public virtual void AngryTo(GameObject target)
    {
        print(run_to_player.ToString()+" "+player+" "+(player == target));
        if (run_to_player || player != null || player == target)
        {
            return;
        }
        if (run_to_player && Vector2.Distance(transform.position, player.position) < Vector2.Distance(transform.position, target.transform.position))
        {
            return;
        }
        player = target.transform;
        print("READY");
        StopAllCoroutines();
        StopRun();
        player = target.transform;
        playerHaracteristics = player.GetComponent<PlayerHaracteristics>();
        run_to_player = true;
        around_player = true;
        carController = null;
        carHaracteristics = null;
        moveTo = player.position;
        speed = enemyItem.run_speed;
        animator.anim.SetBool("walk", false);
        StartCoroutine(move_routine = letsMoveTo());
        StartCoroutine(chek_routine = ChekPlayer());
    }

    /// <summary>
    /// Casts one ray toward player, up to see_zone, and returns true if the first collider hit is
    /// tagged Player or Car, whichever object that is. player must not be null.
    /// </summary>
    public virtual bool FaskChek()
    {
        Vector2 dir = player.transform.position - transform.position;
        RaycastHit2D hit = Physics2D.Raycast(transform.position, dir.normalized, enemyItem.see_zone, layerMask);

        Debug.DrawLine(transform.position, dir.normalized, Color.green);
        Debug.DrawRay(transform.position, dir.normalized, Color.red);

        if (hit.collider != null)
        {
            if (hit.transform.tag == "Player" || hit.transform.tag == "Car")
            {
                return true;
            }
        }
        print("walk false 322");
        return false;
    }

    /// <summary>
    /// Ends every coroutine, including a ChekPlayer that is calling this method, before wandering
    /// starts again.
    /// </summary>
    public virtual void StartIdle()
    {
        StopAllCoroutines();
        animator.SetAnimMove(Vector2.zero);
        StartCoroutine(Idle());
    }
}
