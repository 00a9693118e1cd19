/*
 * Handles melee combat. Trigger events keep around_enemy filled with nearby AIBase objects,
 * SwitchEnemy picks current_enemy from that list, and Attack damages that enemy when it is within
 * attack_distance and the cooldown has passed, then spawns a hit effect. SetMeleeWeapon takes
 * damage and cooldown from a weapon item or restores the bare-hand values. Stop hides the melee
 * buttons and the target outline.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class MeleeController : MonoBehaviour
{
    public Transform player;

    [SerializeField]
    private float fireRate = .8f;
    [SerializeField]
    private int damage = 16;

    [SerializeField]
    private float attack_distance = .4f;
    [SerializeField]
    private List<Transform> around_enemy = new List<Transform>();

    public Transform current_enemy;

    public Slot current_melee_slot;
    public weaponItem current_melee_item;

    public GameObject switch_enemy_btt;
    public GameObject attact_btt;
    [Space]
    public OutlineTarget outlineTarget;

    /// <summary>
    /// A null item or slot restores the defaults of 16 damage and 0.8 s. fire_rate is read as per
    /// minute, so 120 becomes 120 / 60 = 2 per second, which gives a 0.5 s cooldown.
    /// </summary>
    public void SetMeleeWeapon(weaponItem weaponItem,Slot slot)
    {
        if (weaponItem == null || slot == null)
        {
            damage = 16;
            fireRate = .8f;
            current_melee_item = null;
            current_melee_slot = null;
            return;
        }
        current_melee_item = weaponItem;
        current_melee_slot = slot;
        fireRate = weaponItem.fire_rate / 60;
        fireRate = 1 / fireRate;
        damage = current_melee_item.damage;
    }

    public void Stop()
    {
        switch_enemy_btt.SetActive(false);
        attact_btt.SetActive(false);
        outlineTarget.gameObject.SetActive(false);
    }

    /// <summary>
    /// The outline is shown on the chosen enemy even when it is out of range. nextTime moves
    /// forward only after a hit, so a miss does not start the cooldown.
    /// </summary>
    public void Attack()
    {
        if (Time.time < nextTime)
        {
            print("time < nextTime");
            return;
        }
        if (current_enemy == null)
        {
            print("enemy = null");
            return;
        }
        outlineTarget.SetTarget(current_enemy);
        outlineTarget.gameObject.SetActive(true);
        if (Vector2.Distance(transform.position,current_enemy.position) > attack_distance)
        {
            return;
        }
        current_enemy.GetComponent<AIBase>().TakeDamage(damage);
        InstanceEffect(current_enemy.position);
        nextTime = Time.time + fireRate;
    }

    public void DOWN_Block()
    {
    }
    public void UP_Block()
    {
    }

    [SerializeField]
    private int index;
    [SerializeField]
    private float nextTime;

    /// <summary>
    /// index advances and wraps to 0 at the end of the list. With a current enemy, the entry at
    /// index is taken; without one, Find supplies the nearest enemy.
    /// </summary>
    public void SwitchEnemy()
    {
        if (around_enemy.Count == 0) return;
        index++;
        if (index >= around_enemy.Count) index = 0;
        if (current_enemy != null)
        {
            current_enemy = around_enemy[index];
            outlineTarget.SetTarget(current_enemy);
            outlineTarget.gameObject.SetActive(true);
        }
        else
        {
            current_enemy = Find().transform;
            outlineTarget.SetTarget(current_enemy);
            outlineTarget.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Keeps the enemy with the smallest squared distance, which ranks the same as true distance
    /// without a square root. It writes current_enemy directly as it goes.
    /// </summary>
    private GameObject Find()
    {
        var distance = Mathf.Infinity;
        foreach (Transform enemy in around_enemy)
        {
            var offset = enemy.position - transform.position;
            var curDist = offset.sqrMagnitude;
            if (curDist < distance)// ищем показатели, которые меньше первого показателя – текущей дистанции.
            {
                current_enemy = enemy;
                distance = curDist;
            }
        }

        return current_enemy.gameObject;
    }

    [SerializeField] GameObject effect_prefab;
    /// <summary>
    /// The effect is placed on the line toward the target, 1 / 1.5 ≈ 0.67 units from this object,
    /// turned -90 degrees from that angle. It is parented here and destroyed after 2 seconds.
    /// </summary>
    private void InstanceEffect(Vector2 vector)
    {
        Quaternion rot = Quaternion.Euler(0, 0, (-90) + VectorToAngle(vector));
        Vector2 effect_position = AngleToVector(VectorToAngle(vector)).normalized / 1.5f + (Vector2)transform.position;
        var eff = Instantiate(effect_prefab, effect_position, rot);
        eff.transform.SetParent(transform);
        Destroy(eff, 2);

    }
    private Vector2 AngleToVector(float angle)
    {
        float y = Mathf.Sin(angle * Mathf.Deg2Rad);
        return new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), y);
    }
    private float VectorToAngle(Vector2 vector)
    {
        return Mathf.Atan2(vector.y - transform.position.y, vector.x - transform.position.x) * Mathf.Rad2Deg;
    }

    void SetOutline()
    {
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.GetComponent<AIBase>() != null)
        {
            // The Exists check keeps each transform in the list at most once.
            if (around_enemy.Exists(o => o == collision.transform) == false)
                around_enemy.Add(collision.transform);
        }
    }
    /// <summary>
    /// Leaving removes the enemy from the list; current_enemy itself is not changed here.
    /// </summary>
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.GetComponent<AIBase>() != null)
        {
            around_enemy.Remove(collision.transform);
        }
    }


}
