/*
 * Fills every Struct with loot at start, then refills them all again at random intervals of 720 to
 * 3600 seconds while spawn is true. Clearing spawn during a wait still allows one more refill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;
public class Spawner : MonoBehaviour
{
    public bool spawn;
    public Vector2 repeating_spawn = new Vector2(720, 3600);
    void Start()
    {
        foreach (var s in FindObjectsOfType<Struct>())
        {
            s.SpawnLoot();
        }
        StartCoroutine(Spawn());
    }

    IEnumerator Spawn()
    {
        while (spawn)
        {
            yield return new WaitForSeconds(Random.Range(repeating_spawn.x, repeating_spawn.y));
            foreach (var s in FindObjectsOfType<Struct>())
            {
                s.SpawnLoot();
            }
        }
    }
}
