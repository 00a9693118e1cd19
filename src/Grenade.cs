using System.Collections;
using UnityEngine;

/// <summary>
/// Thrown charge. It stops once it reaches or passes the thrown-at point, and after timer seconds
/// leaves its explosion there and is removed.
/// </summary>
public class Grenade : MonoBehaviour
{
    [SerializeField] private float timer = 3f;
    [SerializeField] private GameObject explosion;
    [SerializeField] private float stop_distance = .1f;
    [SerializeField] private float explosion_life = 1f;

    private Rigidbody2D rb;
    private Vector2 target;
    private Vector2 start_position;
    private bool has_target;
    private bool stopped;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        StartCoroutine(Boom());
    }

    public void Init(Vector2 target)
    {
        this.target = target;
        start_position = transform.position;
        has_target = true;
        stopped = false;
    }

    void FixedUpdate()
    {
        if (!has_target)
        {
            return;
        }
        Vector2 position = transform.position;
        // Past the target means the target now lies behind, measured along the throw line.
        bool passed = Vector2.Dot(target - position, target - start_position) <= 0;
        if (stopped || passed || Vector2.Distance(position, target) <= stop_distance)
        {
            stopped = true;
            rb.velocity = Vector2.zero;
            rb.angularVelocity = 0;
        }
    }

    private IEnumerator Boom()
    {
        yield return new WaitForSeconds(timer);
        if (explosion != null)
        {
            // The explosion object is on the Explode layer, so nearby enemies turn toward it.
            Destroy(Instantiate(explosion, transform.position, Quaternion.identity), explosion_life);
        }
        Destroy(gameObject);
    }
}
