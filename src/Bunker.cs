/*
 * Moves the player between the outdoor grid and the bunker interior on contact. An entrance
 * (escape false) saves where the player stood, hides the grid, shows the bunker and teleports the
 * player to spawn_point. An exit (escape true) reverses this and puts the player back at the saved
 * escape_pos.
 */
using UnityEngine;

public class Bunker : MonoBehaviour
{
    public GameObject grid;
    public GameObject bunker;
    public Transform spawn_point;
    public Vector2 escape_pos;

    public bool escape;
    void Start()
    {
        grid = GameObject.Find("map").transform.GetChild(0).gameObject;
        bunker = GameObject.Find("map").transform.GetChild(4).gameObject;
        spawn_point = GameObject.Find("map").transform.GetChild(4).GetChild(0);
    }
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if(collision.transform.tag == "Player")
        {
            if (!escape)
            {
                SetEscapePos(collision.transform.position);
                bunker.SetActive(true);
                grid.SetActive(false);
                collision.transform.position = spawn_point.position;
            }
            else
            {
                bunker.SetActive(false);
                grid.SetActive(true);
                collision.transform.position = escape_pos;
            }
        }
    }
    void SetEscapePos(Vector2 vec)
    {
        // The position is written to the Bunker component on the bunker's child 1, whose escape
        // branch reads escape_pos. It is placed 0.5 units below the contact point.
        bunker.transform.GetChild(1).GetComponent<Bunker>().escape_pos = vec - new Vector2(0, 0.5f);
    }
}
