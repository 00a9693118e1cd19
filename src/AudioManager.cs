/*
 * Plays day or night music on each GameTime.tick. Start subscribes and OnDestroy unsubscribes, so
 * a destroyed manager is no longer called.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private AudioClip day_clip;
    [SerializeField]
    private AudioClip night_clip;

    [SerializeField]
    private AudioClip night_winter_clip;

    private void Start()
    {
        GameTime.tick += Tick;
    }
    private void OnDestroy()
    {
        GameTime.tick -= Tick;
    }
    private void Tick()
    {
        // Night covers daycircle from 0.85 up and from 0.16 down, so 0.9 or 0.1 plays night_clip
        // and 0.5 plays day_clip. Comparing the clip first stops each tick from restarting the
        // track.
        if (GameTime.daycircle >= .85f || GameTime.daycircle <= .16f)
        {
            if (audioSource.clip != night_clip)
            {
                audioSource.clip = night_clip;
                audioSource.Play();
            }
        }
        else if (audioSource.clip != day_clip)
        {
            audioSource.clip = day_clip;
            audioSource.Play();
        }
    }
}
