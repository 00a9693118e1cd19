/*
 * Runs a toxic zombie on top of AIBase. While alive it tries once a second to drop a mini cloud at
 * its position, with last_cloud allowing only one at a time. The base drop spawning is extended to
 * also leave a larger cloud at the first child.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class ZedToxicAi : AIBase
{
    [SerializeField] GameObject toxic_cloud;
    [SerializeField] GameObject mini_toxic_cloud;
    GameObject last_cloud;

    private void Start()
    {
        Init();
        StartCoroutine(SpawnToxicCloud());
    }

    public override void MoveTo(Vector2 pos)
    {
        agent.SetDestination(pos);
    }

    IEnumerator SpawnToxicCloud()
    {
        while (!IsDie)
        {
            yield return new WaitForSeconds(1f);

            // A destroyed cloud compares equal to null in Unity, so a new one appears only after
            // the previous one is gone.
            if (mini_toxic_cloud != null && last_cloud == null)
            {
                last_cloud = Instantiate(mini_toxic_cloud, transform.position, transform.rotation);
            }
        }
    }

    public override void SpawnDrop()
    {
        base.SpawnDrop();

        if (toxic_cloud != null)
        {
            Instantiate(toxic_cloud, transform.GetChild(0).position, transform.rotation);
        }
    }
}
