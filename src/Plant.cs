/*
 * A crop that grows through its step sprites over time_growth seconds and becomes ready at the
 * end. Interacting with a ready plant plays the player's animation, drops the produce three
 * seconds later, and either destroys the plant or restarts growth.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Plant : MonoBehaviour, IInteract
{
    [Header("Other")]
    public Sprite[] step_sprites;
    public SpriteRenderer sp;

    [Header("Settings")]
    public int time_growth;
    public Item drop_item;

    [Space]
    public float time;
    public float time_steps;
    public float next_time_step;

    [Space]
    public bool ready;
    public bool dont_destroy;

    public int index;

    private void Start()
    {
        // Each sprite gets an equal share of the growth time: time_growth 30 with 3 sprites gives
        // 10 seconds per step, and an empty or single-sprite array uses the whole time.
        time_steps = (float)time_growth / (step_sprites.Length > 1 ? step_sprites.Length : 1);
        if (time_steps == 0)
        {
            time_steps = 1;
        }
        StartCoroutine(Step());
    }

    IEnumerator Step()
    {
        ready = false;
        int index = this.index;
        while (time < time_growth)
        {
            yield return new WaitForSeconds(time_steps);
            // time and next_time_step grow by the same increments, so in the 30/3 example sprites
            // 0, 1 and 2 appear at times 0, 10 and 20, and the loop ends at 30.
            if (time == next_time_step)
            {
                sp.sprite = step_sprites[index];
                next_time_step += time_steps;
                index++;
            }
            time += time_steps;
        }
        sp.sprite = step_sprites[step_sprites.Length - 1];
        time = time_growth;
        ready = true;
    }

    public void Drop()
    {
        // p is 0 to 99: values up to 20 (21%) drop 3 when the stack allows it, up to 50 drop 2,
        // and the rest drop 1.
        int p = Random.Range(0, 100);
        if (p <= 20 && drop_item.item_max_amount >= 3)
        {
            InventoryManager.instSpawnItem(drop_item, 3, 100, 0, transform.position);
            return;
        }
        if (p <= 50 && drop_item.item_max_amount >= 2)
        {
            InventoryManager.instSpawnItem(drop_item, 2, 100, 0, transform.position);
            return;
        }
        {
            InventoryManager.instSpawnItem(drop_item, 1, 100, 0, transform.position);
            return;
        }
    }
    public bool isEnabled()
    {
        return ready;
    }

    public void Interact(object p)
    {
        if (!ready)
        {
            return;
        }
        // Drop runs after the same 3 second delay used for Destroy below. The caller must pass the
        // player's Transform, whose first child holds the AnimationController.
        Invoke("Drop", 3);
        (p as Transform).GetChild(0).GetComponent<AnimationController>().Interact(3);
        if (!dont_destroy)
        {
            Destroy(gameObject, 3);
        }
        else
        {
            StopAllCoroutines();
            index = 0;
            ready = false;
            time = 0;
            next_time_step = 0;
            time_steps = (float)time_growth / (step_sprites.Length > 1 ? step_sprites.Length : 1);
            if (time_steps == 0)
            {
                time_steps = 1;
            }
            StartCoroutine(Step());
        }
        sp.sprite = step_sprites[0];
    }

    public void DisInteract()
    {
        return;
    }
}
