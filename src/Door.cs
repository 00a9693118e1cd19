/*
 * Opens a door when the player or an enemy comes within 2 units inside its trigger, turning off
 * its collider and nav obstacle. The door closes again only when the player leaves.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
    private SpriteRenderer sp;
    [SerializeField]
    private BoxCollider2D door_collision;
    [SerializeField]
    private Sprite[] door_sprites;
    [SerializeField]
    private bool opened;
    [SerializeField]
    private bool bunker;
    void Start()
    {
        sp = GetComponent<SpriteRenderer>();
        // Replaces the initializer value of 1 with the sortingOrder set in the scene; bunker doors
        // drop to order 0 while they are open.
        sortOrder = sp.sortingOrder;
    }
    private int sortOrder = 1;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if ((collision.tag == "Player" || collision.gameObject.layer == LayerMask.NameToLayer("Enemy")) && Vector2.Distance(transform.position, collision.transform.position) < 2f)
        {
            if (!opened)
            {
                opened = true;
                // door_sprites needs two entries: 0 is the open sprite and 1 is the closed one.
                sp.sprite = door_sprites[0];
                door_collision.enabled = false;
                GetComponent<UnityEngine.AI.NavMeshObstacle>().enabled = false;
                sp.sortingOrder = (bunker ? 0 : sortOrder);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        // Enemies leaving the trigger do not close the door, so a door opened by an enemy stays
        // open until the player passes through and out.
        if (collision.tag == "Player")
        {
            if (opened)
            {
                opened = false;
                sp.sprite = door_sprites[1];
                door_collision.enabled = true;
                GetComponent<UnityEngine.AI.NavMeshObstacle>().enabled = true;
                sp.sortingOrder = sortOrder;
            }
        }
    }
}
