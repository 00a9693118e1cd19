/*
 * Contract for enemies: coroutine idle and player checks, moving toward a transform, damage, death
 * and drops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface Ienemy 
{ 
    IEnumerator Idle();

    void MoveTo(Transform transform);

    void StopRun();
    IEnumerator ChekPlayer();

    void Damage(int damage);
    void TakeDamage(int damage);

    void Die();

    void SpawnDrop();
}
