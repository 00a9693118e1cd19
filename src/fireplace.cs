/*
 * A campfire that destroys itself 6 minutes after starting. Once OnFire lights it, Groph accepts
 * one foodItem at a time, and after groph_time seconds the cooked item is spawned near the fire.
 * It reports the player's arrival and departure to ActionLog, and if destroyed mid-cook it returns
 * the raw item.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class fireplace : MonoBehaviour
{
    [SerializeField]
    private float groph_time;
    [SerializeField]
    private foodItem item;
    [SerializeField]
    private bool readyToCook;
    [SerializeField]
    private bool onfire;
    [SerializeField]
    private Animator anim;
    [SerializeField]
    private GameObject[] particles;

    void Start()
    {
        anim.enabled = false;
        Destroy(gameObject, 60 * 6);
    }

    public void OnFire()
    {
        onfire = true;
        readyToCook = true;
        anim.enabled = true;
        foreach (var i in particles)
        {
            i.SetActive(true);
        }
    }

    public bool Groph(foodItem item)
    {
        // readyToCook is false both before lighting and while cooking, so a second item is refused
        // until the first finishes.
        if (!readyToCook || !onfire)
        {
            return false;
        }
        readyToCook = false;
        this.item = item;
        StartCoroutine(Cooking());
        return true;
    }

    IEnumerator Cooking()
    {
        if (item == null || !onfire) { readyToCook = true; yield break; }
        yield return new WaitForSeconds(groph_time);
        InventoryManager.instSpawnItem(item.cooked, 1, 0, 0, transform.position + new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f), 0));
        readyToCook = true;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.tag == "Player")
        {
            ActionLog.Action("player around fireplace", this);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            ActionLog.Action("player not around fireplace", null);
        }
    }

    private void OnDestroy()
    {
        // item is not cleared after cooking, so readyToCook is what separates an unfinished cook,
        // which refunds the raw item, from a finished one.
        if(item != null && !readyToCook)
        {
            InventoryManager.instSpawnItem(item, 1, 0, 0, transform.position + new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f), 0));
        }
    }
}
