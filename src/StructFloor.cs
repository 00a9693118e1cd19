/*
 * Fades a building's roof sprites and zooms the main camera when a Player-tagged collider enters
 * or leaves this 2D trigger. Entering runs HideFloor, which shrinks the camera to size_range and
 * lowers roof alpha. Leaving runs ShowFloor, which restores the starting camera size and full
 * opacity. Each trigger stops running coroutines first, so the two fades never fight. The first
 * roof's alpha drives both loops and is copied to the rest.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StructFloor : MonoBehaviour
{

    [SerializeField] SpriteRenderer[] roof;
    [SerializeField] SpriteRenderer darck_fog;
    [SerializeField] Camera mecamera;
    [SerializeField] Transform player;
    [SerializeField] float min_alpha = 0.2f;
    [SerializeField] float size_range = 4;
    [SerializeField] float normal_size = 5;
  
    private void Start()
    {
        // With no roofs assigned, this object's own sprite is used, so roof[0] exists for both
        // loops.
        if (roof.Length == 0) { 
            roof = new SpriteRenderer[1];
            roof[0] = GetComponent<SpriteRenderer>();
        }
        mecamera = Camera.main;
        // The serialized normal_size is replaced by the camera's starting size, which ShowFloor
        // returns to.
        normal_size = mecamera.orthographicSize;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.CompareTag("Player")) { return; } 
        player = collision.transform;
        StopAllCoroutines();
        StartCoroutine(HideFloor());
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (!collision.CompareTag("Player")) { return; } 
        player = collision.transform;
        StopAllCoroutines();
        StartCoroutine(ShowFloor());
    }
    IEnumerator HideFloor()
    {
        
        float target_alpha = min_alpha;
        // A player above this object's pivot fades the roof only to half; otherwise it fades to
        // min_alpha and the dark fog is hidden.
        if (player.position.y > transform.position.y)
        {
            target_alpha = 0.5f;
        }
        else if (darck_fog != null) { darck_fog.gameObject.SetActive(false); }
            while (mecamera.orthographicSize > size_range ||  roof[0].color.a > target_alpha)
        {
            if(mecamera.orthographicSize > size_range)
            {
                mecamera.orthographicSize -= Time.deltaTime * 3;
            }
            float alpha = roof[0].color.a;
            if (alpha > target_alpha)
            {
                for (int i = 0; i < roof.Length; i++)
                {
                    // Alpha falls about 2 per second, so going from 1 to 0.2 takes roughly 0.4 s.
                    roof[i].color = new Color(1, 1, 1, alpha - Time.deltaTime  * 2);
                }
            }

            yield return null;
        }
        // Values are snapped at the end because the per-frame steps overshoot their targets.
        mecamera.orthographicSize = size_range;
        for (int i = 0; i < roof.Length; i++)
        {
            roof[i].color = new Color(1,1,1, target_alpha);
        }
        print("hide complete");
    }

    IEnumerator ShowFloor()
    {
        // The fog returns at once, before the roof fades back in.
        if (darck_fog != null) { darck_fog.gameObject.SetActive(true); }
        while (mecamera.orthographicSize < normal_size || roof[0].color.a < 1)
        {
            if (mecamera.orthographicSize < normal_size)
            {
                mecamera.orthographicSize += Time.deltaTime * 3;
            }
            float alpha = roof[0].color.a;
            for (int i = 0; i < roof.Length; i++)
            {
                roof[i].color = new Color(1, 1, 1, alpha + Time.deltaTime * 2);
            }

            yield return null;
        }
        mecamera.orthographicSize = normal_size;
        for (int i = 0; i < roof.Length; i++)
        {
            roof[i].color = new Color(1, 1, 1, 1);
        }
        print("show complete");
    }
}
