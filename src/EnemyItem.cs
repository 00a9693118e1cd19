using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Random = UnityEngine.Random;

/// <summary>
/// Enemy settings and its drop list. Drops roll like the loot lists: an entry qualifies when its
/// chanse is below the roll, so a lower chanse drops more often.
/// </summary>
[CreateAssetMenu(menuName = "Enemies/Enemy Item", fileName = "new Enemy Item")]
public class EnemyItem : ScriptableObject
{
    public int health, armor;
    public float walk_speed, run_speed;
    public Vector2 damage;
    public float damage_zone, see_zone;

    public List<Drop> drop_list = new List<Drop>();

    [System.Serializable]
    public struct Drop
    {
        public string name;
        public float chanse;
        public Item item;
        public Vector2 count;
        public Vector2 durability;
        public Vector2 ammo;
    }

    /// <summary>
    /// One drop picked at random from the qualifying entries. With none, the returned drop has a
    /// null item.
    /// </summary>
    public Drop GetDropItem()
    {
        float p = Random.Range(0, 100);
        var ordered_drop = drop_list.OrderBy(drop => drop.chanse);
        List<Drop> spawn_drop = new List<Drop>();
        foreach (var drop in ordered_drop)
        {
            if (drop.chanse < p)
            {
                spawn_drop.Add(drop);
            }
        }
        if (spawn_drop.Count == 0)
        {
            return new Drop();
        }
        return spawn_drop[Random.Range(0, spawn_drop.Count)];
    }
}
