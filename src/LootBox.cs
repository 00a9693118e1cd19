/*
 * A container that spawns loot when the player interacts with it. Each of a random number of rolls
 * picks an eligible entry and places it around a random loot point, with an offset and a parent.
 * If an open sprite is set, the box then shows it and removes this component, so the box can be
 * looted only once.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Linq;

public class LootBox : MonoBehaviour, IInteract
{
    [SerializeField]
    private Transform[] loot_point;

    [SerializeField]
    private List<Loot> loot_list = new List<Loot>();

    /// <summary>
    /// x..y is the horizontal offset range and z..w the vertical one.
    /// </summary>
    [SerializeField]
    private Vector4 spawn_offset;
    [SerializeField]
    private int spawn_count;
    [SerializeField]
    private Sprite open_sprite;
    [HideInInspector, System.Serializable]
    public struct Loot
    {
        public string name;
        public float chanse;
        public Item item;
        public Vector2 amount;
        public Vector2 durability;
        public Vector2 ammo;
    }

    void Start()
    {
        if (loot_point.Length == 0)
        {
            loot_point = new Transform[1];
        }
        // Element 0 is always replaced by the third child, whatever the inspector set.
        loot_point[0] = transform.GetChild(2).transform;
    }

    public void SpawnLoot()
    {
       

        // The item count is a single draw from 1..spawn_count.
        int count = Random.Range(1, spawn_count + 1);
        for (int i = 0; i < count; i++)
        {
            // Here eligibility is chanse >= p, so higher values are more common: chanse 30
            // qualifies when p is 0 to 30, 31 of 100 draws.
            float p = Random.Range(0, 100);
            print(p);
            var ordered_loot = loot_list.OrderBy(loot => loot.chanse);
            List<Loot> spawn_loot = new List<Loot>();
            foreach (var loot in ordered_loot)
            {
                if (loot.chanse >= p)
                {
                    spawn_loot.Add(loot);
                }
            }
            Loot result;
            if (spawn_loot.Count > 1)
            {
                result = spawn_loot[Random.Range(0, spawn_loot.Count)];
            }
            else if (spawn_loot.Count == 1)
            {
                result = spawn_loot.First();
            }
            else
            {
                // An empty roll ends the rolls; the sprite swap and removal below still run.
                break;
            }
            int pose = Random.Range(0, loot_point.Length);

            InventoryManager.instSpawnItem(result.item, (int)Random.Range(result.amount.x, result.amount.y),
                (int)Random.Range(result.durability.x, result.durability.y), (int)Random.Range(result.ammo.x, result.ammo.y), 
                (Vector2)loot_point[pose].position + new Vector2(
                    Random.Range(spawn_offset.x, spawn_offset.y), Random.Range(spawn_offset.z, spawn_offset.w))).transform.SetParent(loot_point[pose]);
        }

        if (open_sprite != null)
        {
             transform.GetComponent<SpriteRenderer>().sprite = open_sprite;
             // Without an open_sprite the component stays, and every later Interact spawns loot
             // again.
             Destroy(this);
        }
    }
    public bool isEnabled()
    {
        return true;
    }

    public void Interact(object p)
    {
        SpawnLoot();
        return;
    }
    public void DisInteract()
    {
    }
}
