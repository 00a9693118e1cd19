/*
 * After timer seconds, plays the particle effect and scatters count flame objects around its
 * position, then destroys itself half a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Molotov : MonoBehaviour
{
    [SerializeField]
    private float timer;
    [SerializeField]
    private ParticleSystem particle;
    [SerializeField]
    private GameObject flame;
    [SerializeField]
    private int count;
    [SerializeField]
    private float radius;

    public void Start()
    {
        StartCoroutine(Boom());
    }

    private IEnumerator Boom()
    {
        yield return new WaitForSeconds(timer);
        particle.Play();
        // ang uses integer division, so count 8 gives 45 degrees. Each flame starts one unit out
        // at its slice angle plus an integer jitter of -10 to 9 degrees and faces outward. It is
        // then pushed a further 0.1 to 1 times radius in that direction.
        var ang = 360 / count;
        for (int i = 0; i < count; i++)
        {
            Vector2 center = (Vector2)transform.position + AngleToVector((i * ang) + UnityEngine.Random.Range(-10, 10));
            Transform tr = Instantiate(flame, center, Quaternion.Euler(0, 0, VectorToAngle(center))).GetComponent<Transform>();
            tr.position += tr.right * radius * Random.Range(.1f, 1);
        }
        Destroy(this.gameObject, .5f);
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
}
