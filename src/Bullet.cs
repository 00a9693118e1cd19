using UnityEngine;

/// <summary>
/// Projectile that damages the first enemy hitbox, player or car it touches. Solid colliders stop
/// it; other triggers are passed through. The sender, its children and its parent are ignored.
/// </summary>
public class Bullet : MonoBehaviour
{
    [SerializeField] private int damage;
    [SerializeField] private GameObject sender;
    [SerializeField] private float life = 3f;

    private bool hit;

    public void Set(int damage, GameObject sender)
    {
        this.damage = damage;
        this.sender = sender;
    }

    void Start()
    {
        // A bullet that hits nothing is removed after life seconds.
        Destroy(gameObject, life);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (hit)
        {
            return;
        }
        if (IsSender(collision.transform))
        {
            return;
        }

        HitColl hitColl = collision.GetComponent<HitColl>();
        PlayerHaracteristics playerHaracteristics = collision.GetComponent<PlayerHaracteristics>();
        CarHaracteristics carHaracteristics = collision.GetComponent<CarHaracteristics>();
        if (hitColl != null)
        {
            hitColl.TakeDamage(damage);
        }
        else if (playerHaracteristics != null)
        {
            playerHaracteristics.TakeDamage(damage);
        }
        else if (carHaracteristics != null)
        {
            carHaracteristics.TakeDamage(damage);
        }
        else if (collision.isTrigger)
        {
            return;
        }

        hit = true;
        Destroy(gameObject);
    }

    /// <summary>
    /// True for the sender, any of its children, and its parent (a zombie's body when its hitbox
    /// fired).
    /// </summary>
    private bool IsSender(Transform other)
    {
        if (sender == null)
        {
            return false;
        }
        if (other == sender.transform.parent)
        {
            return true;
        }
        for (Transform t = other; t != null; t = t.parent)
        {
            if (t == sender.transform)
            {
                return true;
            }
        }
        return false;
    }
}
