/*
 * Runs an enemy on AIBase's flags and coroutines that screams instead of punching when it reaches
 * its target: it stops, fires the screamed trigger and spawns the _AngryTo prefab at its own
 * position. Its Updater follows the base one, except that noticing the target does not set run
 * speed or move toward it, and cancelling an attack leaves the Animator alone. AngryTo does
 * nothing, so blasts do not redirect it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class ZedScreamerAi : AIBase
{
    [Space(5)]
    [Header("ZedScramerAI")]
    public GameObject _AngryTo;

    /// <summary>
    /// Halts, plays the scream and spawns the _AngryTo prefab at its own position. It cannot scream
    /// again for 10 s unless it loses the target meanwhile.
    /// </summary>
    public override IEnumerator Attack()
    {
        agent.speed = 0;
        anim.SetTrigger("screamed");
        Instantiate(_AngryTo, transform.position, Quaternion.identity);
        yield return new WaitForSeconds(10);
        attack = false;
        // Walk speed comes back only if the whole wait runs; a cancelled scream leaves speed to
        // Updater and Idle.
        agent.speed = walk_speed;
    }

    /// <summary>
    /// Same flow as AIBase.Updater without the chase step, so the screamer moves only by wandering
    /// or when Cheking loses sight and sends it to the target's last position.
    /// </summary>
    public override void Updater()
    {
        if (!optimize_idle && !IsDie)
        {
            if (around_player || player_noticed)
            {
                if (!cheking)
                {
                    cheking = true;
                    StartCoroutine(Cheking());

                    // Noticing here only cancels the wander.
                    if (player_noticed)
                    {
                        if (idle)
                        {
                            StopCoroutine(idle_routine);
                            idle = false;
                        }
                    }
                    else if (!movement)
                    {
                        if (!idle && !attack && !player_noticed)
                        {
                            idle = true;
                            StartCoroutine(idle_routine = Idle());
                        }

                        if (attack)
                        {
                            // No Animator reset is needed, as this Attack never turns it off.
                            StopCoroutine(attack_routine);
                            attack = false;
                        }
                    }
                }

                if (!attack && player_noticed && player && Vector2.Distance(transform.position, player.position) <= enemyItem.damage_zone)
                {
                    StartCoroutine(attack_routine = Attack());
                    attack = true;
                }

            }
            else if (!movement)
            {
                if (cheking)
                {
                    StopCoroutine(Cheking());
                }

                if (!idle && !attack && !player_noticed)
                {
                    idle = true;
                    StartCoroutine(idle_routine = Idle());
                }


                if (attack)
                {
                    StopCoroutine(attack_routine);
                    attack = false;
                }
            }

            if (agent.path != null)
                if (!player_noticed)
                    movement = Vector2.Distance(transform.position, agent.pathEndPosition) >= agent.stoppingDistance + 0.2f;
                else
                    movement = Vector2.Distance(transform.position, player.transform.position) >= agent.stoppingDistance + 0.3f;
            else
                movement = false;

            if (movement)
            {
                if (!idle)
                {
                    Animated();
                }
                else
                    AnimIdle();
            }
            else if (!attack)
            {
                AnimIdle();
            }
        }
    }

    /// <summary>
    /// Empty, so Explode triggers and other AngryTo calls leave the screamer's course unchanged.
    /// </summary>
    public override void AngryTo(Vector2 pos)
    {
    }


    /// <summary>
    /// Same target pickup as in AIBase; the Explode branch reaches the empty AngryTo and has no
    /// effect.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            around_player = true;
            player = collision.transform;
            optimize_idle = false;
            agent.isStopped = false;
        }
        else if (collision.tag == "Car" && collision.GetComponent<CarController>().enable)
        {
            around_player = true;
            player = collision.transform;
            optimize_idle = false;
            agent.isStopped = false;
        }

        if (collision.gameObject.layer == LayerMask.NameToLayer("Explode"))
            AngryTo(collision.transform.position);
    }

    /// <summary>
    /// Leaving keeps the target reference, as in AIBase.
    /// </summary>
    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            around_player = false;
            player = collision.transform;
        }
        if (collision.tag == "Car")
        {
            around_player = false;
            player = collision.transform;
        }
    }
}
