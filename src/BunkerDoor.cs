/*
 * Plays the door's open animation when something collides with it, unless block is set, and logs a
 * message when something enters its trigger on a bunker door.
 */
using UnityEngine;

public class BunkerDoor : MonoBehaviour
{
    public bool with_bunker;
    public bool block;
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if(block)
        {
            return;
        }
        GetComponent<Animator>().SetTrigger("open");
    }
    public void Destroy()
    {
        Destroy(gameObject);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (with_bunker)
        {
            Debug.Log("выходим из бункера");
        }
    }
}
