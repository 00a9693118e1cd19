/*
 * A loot location that Spawner refills. Each call makes 0 to spawn_count rolls; each roll draws a
 * percentage, picks uniformly among entries whose chanse is below it, and spawns the item with an
 * offset, parented to a random loot point.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

using Random = UnityEngine.Random;

public class Struct : MonoBehaviour
{
    public Transform[] loot_point;

    [SerializeField]
    private List<Loot> loot_list = new List<Loot>();
    [SerializeField]
    private Vector4 spawn_offset;
    [SerializeField]
    private int spawn_count;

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
            Debug.Log(gameObject.name + " loot point is null");
            // Only turns off this component's updates; it does not stop callers of SpawnLoot.
            enabled = false;
            return;
        }
    }

    public void SpawnLoot()
    {


        // Can spawn nothing; the count is a single draw from 0..spawn_count.
        int count = Random.Range(0, spawn_count + 1);
        for (int i = 0; i < count; i++)
        {
            float p = Random.Range(0, 100);
            var ordered_loot = loot_list.OrderBy(loot => loot.chanse);
            List<Loot> spawn_loot = new List<Loot>();
            foreach (var loot in ordered_loot)
            {
                // Lower chanse values are eligible more often here, the reverse of LootBox's rule.
                if (loot.chanse < p)
                {
                    spawn_loot.Add(loot);
                }
            }
            if (spawn_loot.Count == 0)
            {
                // The first empty roll, missing point or null point ends the whole batch.
                return;
            }
            Loot result = spawn_loot[Random.Range(0, spawn_loot.Count)];

            int pose = Random.Range(0, loot_point.Length);

            if (loot_point.Length == 0 || loot_point[pose] == null)
            {
                return;
            }
            InventoryManager.instSpawnItem(result.item, (int)Random.Range(result.amount.x, result.amount.y),
                (int)Random.Range(result.durability.x, result.durability.y), (int)Random.Range(result.ammo.x, result.ammo.y),
                (Vector2)loot_point[pose].position + new Vector2(
                    Random.Range(spawn_offset.x, spawn_offset.y), Random.Range(spawn_offset.z, spawn_offset.w))).transform.SetParent(loot_point[pose]);
        }


    }
}
