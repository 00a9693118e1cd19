/*
 * Runs a standalone Ienemy with the same wander, chase, bite and die cycle as EnemyBase, differing
 * in several ways. Most components come from serialized fields, and targets are picked only when a
 * collider enters the trigger. Optional toxic clouds are spawned while moving and at death. An
 * optional angryTo prefab makes a sighted target cause a scream instead of a chase. Start hooks
 * the hitbox to TakeDamage and the animator's die event to SpawnDrop, then calls StopRun and
 * starts Idle. letsMoveTo moves the agent while ChekPlayer, every 3 s, chooses between biting,
 * following and giving up, and both share player, run_to_player, around_player, moveTo and speed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

public class EnemyController : MonoBehaviour, Ienemy
{
    [SerializeField]
    private EnemyItem enemyItem;

    /// <summary>
    /// Because it is serialized, a target can be set in the inspector, but StopRun in Start clears
    /// it unless around_player is also set there.
    /// </summary>
    [SerializeField] private Transform player;
    [SerializeField]
    private PlayerHaracteristics playerHaracteristics;
    [SerializeField]
    private CarController carController;
    [SerializeField]
    private CarHaracteristics carHaracteristics;

    /// <summary>
    /// Start does not fetch rb, animator or collision, so they must be assigned in the inspector.
    /// </summary>
    [SerializeField]
    private Rigidbody2D rb;
    [SerializeField]
    private AnimationController animator;
    [SerializeField]
    private BoxCollider2D collision;
    [SerializeField]
    private Sprite[] dieSprites;
    /// <summary>
    /// Spawned once, at the first child's position, when the corpse is made.
    /// </summary>
    [SerializeField]
    private GameObject toxic_cloud;
    /// <summary>
    /// Spawned while moving, one at a time, each new one only after last_mtc is gone.
    /// </summary>
    [SerializeField]
    private GameObject mini_toxic_cloud;
    /// <summary>
    /// When set, a sighted target spawns this prefab and triggers "screamed", and the enemy goes
    /// back to Idle instead of chasing.
    /// </summary>
    [SerializeField]
    private GameObject angryTo;

    [SerializeField]
    private directionBox[] directionBoxes = new directionBox[4];

    [System.Serializable]
    private struct directionBox
    {
        public string name;
        public Vector2 offset;
        public Vector2 size;
    }

    private NavMeshAgent agent;
    /// <summary>
    /// Read once at the start of each letsMoveTo; changes made later apply only after a restart.
    /// </summary>
    public float speed;


    /// <summary>
    /// Overwritten in Start by enemyItem.health.
    /// </summary>
    [SerializeField] private int current_health;
    private int enemy_armor;


    [SerializeField]
    private bool run_to_player;
    [SerializeField]
    private bool around_player;
    private Vector2 moveTo;

    [SerializeField] 
    private LayerMask layerMask;

    private bool IsDie = false;

    private int dieID;

    /// <summary>
    /// A destroyed clone compares equal to null in Unity, which lets the next mini cloud spawn.
    /// </summary>
    private GameObject last_mtc;

    // The running letsMoveTo and ChekPlayer, which StopCoroutine needs to stop them.
    private IEnumerator move_routine;
    private IEnumerator chek_routine;

    
    [SerializeField]
    private int enemy_health
    {
        get { return current_health; }
        set
        {
            current_health = value;
            if(current_health<=0)
            {
                Die();
            }
        }
    }

    void Start()
    {
        // The agent is the only component fetched here.
        agent = GetComponent<NavMeshAgent>();

        agent.updateRotation = false;
        agent.updateUpAxis = false;
        enemy_health =  (enemyItem.health);
        enemy_armor = (enemyItem.armor);


        animator.die += SpawnDrop;
        // Hits reach the hitbox on the first child, as for EnemyBase.
        transform.GetChild(0).GetComponent<HitColl>().TakedDamageHandle += TakeDamage;

        StopRun();

        StartCoroutine(Idle());
    }

    public void TakeDamage(int damage)
    {
        // Damage 10 against armour 3 removes 7 health; armour never heals.
        enemy_health -= Mathf.Max(damage - enemy_armor, 0);
        // Logs the raw difference, which can be negative, unlike the clamped change above.
        DebugMess.Mess((damage - enemy_armor).ToString(), Color.red, gameObject);
    }


    /// <summary>
    /// Every 3 s, casts a sight ray toward the target. Unlike EnemyBase, a bite also restarts
    /// letsMoveTo, so the enemy keeps following while it attacks, and the bite range excludes
    /// exactly damage_zone.
    /// </summary>
    public IEnumerator ChekPlayer()
    {
        while (around_player || run_to_player)
        {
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
                if (hit.transform.tag == "Player" || (carController!=null && hit.transform.tag == "Car"))
                {
                    speed = enemyItem.run_speed;
                    run_to_player = true;
                    if (hit.distance > enemyItem.see_zone)
                    {
                        StopRun();
                        StartIdle();
                    }
                    else if (hit.distance < enemyItem.damage_zone)
                    {
                        // Float range truncated: damage (2, 6) rolling 4.9 deals 4.
                        Damage((int)Random.Range(enemyItem.damage.x, enemyItem.damage.y));
                        moveTo = player.transform.position;
                        animator.anim.SetBool("walk", false);
                        StopCoroutine(move_routine);
                        StartCoroutine(move_routine = letsMoveTo());
                    }
                    else
                    {
                        moveTo = player.transform.position;
                        animator.anim.SetBool("walk", false);
                        StopCoroutine(move_routine);
                        StartCoroutine(move_routine = letsMoveTo());
                    }
                }
                else
                {
                    // Another collider blocks the ray, so the chase pauses and becomes idle once
                    // the target has left the trigger.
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
            yield return new WaitForSeconds(3);
        }
    }

    /// <summary>
    /// Only one target type is hurt, and armor is subtracted with the result clamped at zero:
    /// damage 12 against armor 4 removes 8.
    /// </summary>
    public void Damage(int damage)
    {
        if (playerHaracteristics != null && carHaracteristics == null)
        {
            playerHaracteristics.player_health -= Mathf.Max(damage - playerHaracteristics.player_armor, 0);
        }
        else if (carHaracteristics != null && carHaracteristics.health > 0)
        {
            carHaracteristics.health -= Mathf.Max(damage - carHaracteristics.armor, 0);
        }
    }

    /// <summary>
    /// Stops every coroutine and the agent, then picks a random death variant. With no dieSprites,
    /// dieID stays 0 and the trigger is "die1".
    /// </summary>
    public void Die()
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
        agent.isStopped = true;
        agent.speed = 0;
        if (dieSprites.Length > 0)
        {
            dieID = Random.Range(0, dieSprites.Length);
        }

        animator.anim.SetTrigger("die" + (dieID + 1).ToString());
    }

    /// <summary>
    /// Called by the animator's die event. Spawns the rolled drop, a 60 s corpse sprite and the
    /// optional toxic cloud, then destroys the enemy.
    /// </summary>
    public void SpawnDrop()
    {
        var item = enemyItem.GetDropItem();
        if (item.item != null)
        {
            Item drop = item.item;
            int count = (int)Random.Range(item.count.x, item.count.y);
            int dur = (int)Random.Range(item.durability.x, item.durability.y);
            int ammo = (int)Random.Range(item.ammo.x, item.ammo.y);


            InventoryManager.instSpawnItem(drop, count, dur, ammo, transform.position);
        }

        GameObject body = new GameObject();
        body.AddComponent<SpriteRenderer>().sprite = dieSprites.Length > 0 ? dieSprites[dieID] : null;
        body.GetComponent<SpriteRenderer>().sortingOrder = 1;
        body.transform.position = transform.GetChild(0).position;
        body.name = name;

        if (toxic_cloud != null)
        {
            Instantiate(toxic_cloud, transform.GetChild(0).position, transform.rotation);
        }

        Destroy(body, 60);

        Destroy(gameObject);
    }

    /// <summary>
    /// Every 2 to 15 s, unless chasing, starts a move to a random point up to 5 units away on each
    /// axis. From (0, 0), a roll of (4, -1) gives (4, -1).
    /// </summary>
    public IEnumerator Idle()
    {
        agent.ResetPath();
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
    /// Every 0.5 s, sets the destination (the live player position when chasing), faces it and
    /// spawns a mini cloud when none is alive. It ends once a path exists and at most 0.1 remains
    /// beyond stoppingDistance, then clears the path and idles facing the last direction.
    /// </summary>
    public IEnumerator letsMoveTo()
    {
        agent.speed = speed;
        while (!agent.hasPath || agent.remainingDistance - agent.stoppingDistance > 0.1f)
        {
            yield return new WaitForSeconds(0.5f);
            if (run_to_player)
            {
                moveTo = player.position;
            }
            agent.destination = moveTo;
            animator.SetAnimMove(SetRotate(moveTo));
            // The inner if is nested under this one, so without a mini_toxic_cloud prefab nothing
            // is spawned.
            if(mini_toxic_cloud!=null)
            if (last_mtc == null)
            {
                last_mtc =  Instantiate(mini_toxic_cloud, transform.GetChild(0).position, transform.rotation);
            }
        }
        agent.ResetPath();
        animator.SetAnimMove(SetRotate(moveTo));

        animator.SetAnimMove(Vector2.zero);
        SetRotate(animator.lastDir + (Vector2)transform.position);

        yield return null;
    }

    /// <summary>
    /// Chooses the hitbox by the larger axis of the normalised direction: 0 left, 1 right, 2 up, 3
    /// down, with ties going horizontal. (0.3, -0.95) gives down (3).
    /// </summary>
    private Vector2 SetRotate(Vector2 vec)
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
    /// Returns to walking speed and stops movement. ChekPlayer and the target references survive
    /// only while around_player is true.
    /// </summary>
    public void StopRun()
    {
        run_to_player = false;
        player = around_player? player : null;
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
    /// Fires once when a collider enters the trigger. A visible player takes over unless the
    /// current target is nearer. If the newcomer is not visible, the previous target is restored.
    /// </summary>
    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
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
            // StopRun runs before the angryTo check, so a scream also leaves the enemy at walking
            // speed with no chase.
            StopRun();
            if (angryTo != null)
            {
                // Ends any chase and the old Idle, so only the new Idle runs after the scream.
                StopAllCoroutines();
                Instantiate(angryTo, transform.GetChild(0).position, transform.rotation);
                animator.anim.SetTrigger("screamed");
                StartCoroutine(Idle());
                return;
            }
            // Set again because StopRun may have cleared it.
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
        // Ignored while chasing. A car whose controller is not enabled is dropped after the sight
        // check.
        if (collision.tag == "Car")
        {
            if (run_to_player)
            {
                return;
            }
            // FaskChek aims at player, so the car is assigned first.
            player = collision.transform;

           

            if (!FaskChek())
            {
                return;
            }
            StopRun();
            if (angryTo != null)
            {
                StopAllCoroutines();
                Instantiate(angryTo, transform.GetChild(0).position, transform.rotation);
                animator.anim.SetTrigger("screamed");
                StartCoroutine(Idle());
                return;
            }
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
    /// <summary>
    /// Only clears around_player; the next ChekPlayer pass decides whether the chase goes on.
    /// </summary>
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Player" || collision.tag == "Car")
        {
            around_player = false;
        }
    }


    /// <summary>
    /// Chases target only when there is no chase and no target. Unlike EnemyBase, Idle keeps
    /// running and simply skips its wandering while run_to_player is true.
    /// </summary>
    public void AngryTo(GameObject target)
    {
        if(run_to_player || player!=null)
        {
            return;
        }
        if (run_to_player && Vector2.Distance(transform.position, player.position) < Vector2.Distance(transform.position, target.transform.position))
        {
            return;
        }
        player = target.transform;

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

    public void MoveTo(Transform transform)
    {
    }

    /// <summary>
    /// Casts one ray toward player, up to see_zone, and returns true if the first collider hit is
    /// tagged Player or Car. player must not be null.
    /// </summary>
    private bool FaskChek()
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
        return false;
    }

    /// <summary>
    /// Stops every coroutine, including a ChekPlayer that calls it, then restarts wandering.
    /// </summary>
    private void StartIdle()
    {
        StopAllCoroutines();
        animator.SetAnimMove(Vector2.zero);
        StartCoroutine(Idle());
    }
}
