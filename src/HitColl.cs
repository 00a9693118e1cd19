using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Hitbox on an enemy's first child. Bullets call TakeDamage, and the enemy listens through
/// TakedDamageHandle.
/// </summary>
public class HitColl : MonoBehaviour
{
    public UnityAction<int> TakedDamageHandle;

    public void TakeDamage(int damage)
    {
        if (TakedDamageHandle != null)
        {
            TakedDamageHandle(damage);
        }
    }
}
