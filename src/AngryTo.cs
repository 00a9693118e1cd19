/*
 * Lives for one second, and during that time tells each AIBase whose collider enters its trigger
 * to get angry at the player's position at the moment of contact.
 */
using UnityEngine;

public class AngryTo : MonoBehaviour
{
    private GameObject target;

    private void Awake()
    {
        target = FindObjectOfType<COMPONENTS>().player;
        Destroy(gameObject, 1);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.GetComponent<AIBase>())
        {
            if (target != null)
            {
                collision.GetComponent<AIBase>().AngryTo(target.transform.position);
            }
        }
    }
}
