/*
 * A growable loot source that the player harvests. Interact checks which side the player stands
 * on, spawns one loot roll, shows the empty sprite and restarts the growth timer. While growing,
 * ready stays false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Random = UnityEngine.Random;

public class CarEnvi : MonoBehaviour, IInteract
{
    [SerializeField]
    private SpriteRenderer sp;
    [SerializeField]
    private Transform loot_point;
    [SerializeField]
    private List<Struct.Loot> loot_list = new List<Struct.Loot>();
    [SerializeField]
    private Sprite[] sprites;
    [Space]
    [SerializeField]
    private int time_growth;
    [Space]
    public bool ready;
    [Space]
    [SerializeField]
    private bool up;
    [Space]
    [SerializeField]
    private bool right;
    [Space]
    [SerializeField]
    private bool left;
    [Space]
    [SerializeField]
    private bool down;

    public void DisInteract()
    {
        return;
    }

    public void Interact(object p)
    {
        Transform pt = p as Transform;

        #region 4_dir_interact check

        // Each side flag that is set must pass, so setting two flags requires the player to be in
        // that quadrant. Up and right need the player to be strictly past this object's position,
        // while down and left accept equal coordinates.
        if (up)
        {
            if (pt.transform.position.y <= this.transform.position.y)
            {
                return;
            }
        }
        if (down)
        {
            if (pt.transform.position.y > this.transform.position.y)
            {
                return;
            }
        }

        if (right)
        {
            if (pt.transform.position.x <= this.transform.position.x)
            {
                return;
            }
        }
        if (left)
        {
            if (pt.transform.position.x > this.transform.position.x)
            {
                return;
            }
        }

        #endregion

        if (ready)
        {
            // Stops any growth coroutine still running before a new one starts.
            StopAllCoroutines();
            SpawnLoot();
            sp.sprite = sprites[0];
            ready = false;
            StartCoroutine(Step(true));
        }
    }

    public bool isEnabled()
    {
        return ready;
    }

    void Start()
    {
        sp = GetComponent<SpriteRenderer>();
        loot_point = transform.GetChild(0);
        if (!ready)
        {
            StartCoroutine(Step(false));
        }
    }

    /// <summary>
    /// ready stays false for time_growth seconds, then the grown sprite shows, so sprites needs at
    /// least two entries.
    /// </summary>
    IEnumerator Step(bool reset)
    {
        ready = false;
        yield return new WaitForSeconds(time_growth);
        sp.sprite = sprites[1];
        ready = true;
    }

    public void SpawnLoot()
    {
        // The integer overload returns 0 to 99, so an entry with chanse 10 is eligible when p is
        // 11 to 99, and lower chanse values are eligible more often.
        float p = Random.Range(0, 100);

        var ordered_loot = loot_list.OrderBy(loot => loot.chanse);
        List<Struct.Loot> spawn_loot = new List<Struct.Loot>();
        foreach (var loot in ordered_loot)
        {
            if (loot.chanse < p)
            {
                spawn_loot.Add(loot);
            }
        }
        if (spawn_loot.Count == 0)
        {
            return;
        }
        // One eligible entry is picked uniformly, so there is at most one item per harvest.
        Struct.Loot result = spawn_loot[Random.Range(0, spawn_loot.Count)];
        if (loot_point == null)
        {
            return;
        }
        

        // The float ranges are truncated to int, so an amount range of 1 to 3 gives 1 or 2 and
        // almost never 3.
        InventoryManager.instSpawnItem(result.item, (int)Random.Range(result.amount.x, result.amount.y),
            (int)Random.Range(result.durability.x, result.durability.y), (int)Random.Range(result.ammo.x, result.ammo.y), 
            loot_point.position).transform.SetParent(loot_point);
    }

}
