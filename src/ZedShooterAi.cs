/*
 * Drives a ranged zombie on top of AIBase. Start reads the weapon into a shot interval, magazine
 * size and bullet prefab. Each Updater call chases a noticed player at run speed or falls back to
 * idling, and fires while the player is inside damage_zone. It then works out whether the nav
 * agent is still travelling and picks the walk or idle animation. Shoot spends ammo at most once
 * per interval, and Reload refills the magazine after a pause, guarded by the reaload flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ZedShooterAi : AIBase
{
    [SerializeField] private float nextTime;
    [SerializeField] private int ammo;
    [SerializeField] private weaponItem weapon;
    [SerializeField] private float fireRate;
    [SerializeField] private GameObject bullet_prefab;

    /// <summary>
    /// True while a Reload coroutine is running, so an empty magazine starts only one reload.
    /// </summary>
    bool reaload;

    private void Start()
    {
        Init();

        if (weapon != null)
        {
            // Bullet prefab comes from the weapon's ammo entry; with no ammo assigned it stays
            // null.
            bullet_prefab = weapon.ammo ? weapon.ammo.prefabAmmo : null;
            // Example: fire_rate 1200 gives 2 here, and the next line makes that 0.5 s between
            // shots.
            fireRate = weapon.fire_rate / 600; //перевели RPM в RPS
            fireRate = 1 / fireRate; //перевели в дельта времени
            ammo = weapon.mag_size;
        }
    }

    public override void Updater()
    {
        if (!IsDie && !optimize_idle)
        {
            if (around_player || player_noticed)
            {
                //рейкастим только если не рейкастились недавно
                if (!cheking)
                {
                    // Setting the flag before starting Cheking keeps this decision block from
                    // running again on later ticks while the flag stays set.
                    cheking = true;
                    StartCoroutine(Cheking());

                    //проверка видит ли зед игрока
                    if (player_noticed)
                    {
                        if (idle)
                        {
                            // The idle coroutine is stopped so its idle behaviour does not run
                            // during the chase.
                            StopCoroutine(idle_routine);
                            idle = false;
                        }

                        agent.speed = run_speed;
                        MoveTo(player.transform.position);
                    }
                    else
                        if (!movement)
                    {
                        //если не двигаемся
                        if (!idle && !attack && !player_noticed)
                        {
                            idle = true;
                            StartCoroutine(idle_routine = Idle());
                        }

                        if (attack)
                        {
                            StopCoroutine(Attack());
                            attack = false;
                        }
                    }
                }

                //атакуем, если игрок оказался слишком близко
                if (player_noticed && player && Vector2.Distance(transform.position, player.position) <= enemyItem.damage_zone)
                {
                    // Called every tick while the player is in range; Shoot does its own rate
                    // limiting through nextTime.
                    Shoot();

                    anim.SetBool("walk", false);
                    // Shoot clears attack, so setting it after the call leaves attack true for the
                    // rest of this tick.
                    attack = true;
                }
            }
            else
            {
                //не двигаемся, только если не находим игрока
                if (!movement)
                {
                    if (cheking)
                    {
                        StopCoroutine(Cheking());
                    }

                    //включаем анимацию он считается, что выполняется анимация как бы
                    if (!idle && !attack && !player_noticed)
                    {
                        idle = true;
                        StartCoroutine(idle_routine = Idle());
                    }

                    if (attack)
                    {
                        StopCoroutine(Attack());
                        attack = false;
                    }
                }
            }

            //проверка на два случая: видит ли зед игрока
            if (agent.path != null)
            {
                if (!player_noticed)
                {
                    // Example: with stoppingDistance 1 the zed counts as moving until it is within
                    // 1.2 of its path end; the player case below uses a 0.3 margin.
                    movement = Vector2.Distance(transform.position, agent.pathEndPosition) >= agent.stoppingDistance + 0.2f ? true : false;
                }
                else
                {
                    movement = Vector2.Distance(transform.position, player.position) >= agent.stoppingDistance + 0.3f ? true : false;
                }
            }
            else
            {
                movement = false;
            }

            //решение конфликта атрибутов аним 
            if (movement)
            {
                // While moving, Animated or AnimIdle is chosen and the return skips the idle
                // fallback below.
                if (!idle)
                {
                    Animated();
                    return;
                }
                else
                {
                    AnimIdle();
                    return;
                }
            }

            if (!attack)
            {
                AnimIdle();
            }
        }
    }

    /// <summary>
    /// Waits only; the actual shooting happens in Shoot.
    /// </summary>
    public override IEnumerator Attack()
    {
        yield return new WaitForSeconds(10f);
    }

    public void Shoot()
    {
        // Fires only once the interval has passed and the magazine has rounds; an empty magazine
        // instead starts a reload.
        if (Time.time > nextTime && ammo > 0)
        {
            // A player straight above gives 90 degrees.
            var difY = player.position.y - transform.position.y;
            var difX = player.position.x - transform.position.x;
            var angleRadians = Mathf.Atan2(difY, difX);
            var angle = angleRadians * Mathf.Rad2Deg;

            nextTime = Time.time + fireRate;
            ammo--;

            // Random spread of up to 10 degrees either side of the aim line.
            var _angleDeviation = Random.Range(-10f, 10f);

            var bullet = Instantiate(bullet_prefab, transform.position, Quaternion.Euler(0, 0, angle + _angleDeviation));
            bullet.GetComponent<Bullet>().Set(weapon.damage, transform.GetChild(0).gameObject); //поставил прямо задом в пуле, чтобы @bullet не вошёл в атаку этого же зомби
            // The bullet is rotated so its local right axis points along the aim line, so the push
            // here goes toward the player.
            bullet.GetComponent<Rigidbody2D>().AddForce(bullet.transform.right * weapon.force);
        }
        else
            if (ammo <= 0 && !reaload)
        {
            StartCoroutine(Reload());
        }

        attack = false;
    }

    IEnumerator Reload()
    {
        reaload = true;

        yield return new WaitForSeconds(5);

        // The magazine is refilled after 5 s, and reaload is cleared one frame later.
        ammo = weapon.mag_size;

        yield return null;

        reaload = false;
    }

    public override void Animated()
    {
        // Rounded to two decimals, so a diagonal heading of about 0.7071 reaches the animator as
        // 0.71.
        anim.SetFloat("x", (float)System.Math.Round(agent.velocity.normalized.x, 2));
        anim.SetFloat("y", (float)System.Math.Round(agent.velocity.normalized.y, 2));

        if (!player_noticed)
        {
            //меняем анимацию на ходьбу
            anim.SetBool("walk", agent.speed <= walk_speed ? true : false);
        }
        else
        {
            anim.SetBool("walk", false);
        }

        C_LastDir(agent.desiredVelocity.normalized);
    }
}
