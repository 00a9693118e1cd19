/*
 * Fires the ranged weapon from the aim joystick each frame. A push past 0.4 with ammo and an
 * elapsed cooldown spawns the item's bullets with random spread. Any push turns the aim marker,
 * plays the shooting animation and stops the player moving. Set loads the bullet prefab and
 * cooldown, and Update does nothing until a weapon item is set. aim_range is the current spread.
 */
using System;
using UnityEngine;

public class WeaponController : MonoBehaviour
{
    public int current_ammo;

    public WeaponManager manager;

    public PlayerMove playerMove;

    public AnimationController animation_controller;

    public Joystick joystick;

    public GameObject scope_direction;

    [SerializeField] weaponItem weaponItem;

    private Vector2 shootDirection;

    [SerializeField]
    private float shoot_magnitude;

    public GameObject bullet_prefab;

    [SerializeField] AngryTo angry;

    public float spawn_rot_offset;

    [SerializeField]
    private float nextTime;
    [SerializeField]
    private float fireRate;
    [SerializeField]
    private bool shooting;

    public bool inScope;

    public void Set(weaponItem weaponItem)
    {
        this.weaponItem = weaponItem;
        bullet_prefab = (weaponItem.ammo) ? weaponItem.ammo.prefabAmmo : null;
        // fire_rate is per minute, so 600 becomes 10 per second, which gives a 0.1 s cooldown.
        fireRate = weaponItem.fire_rate / 60;
        fireRate = 1 / fireRate;
    }

    void Update()
    {
        if (weaponItem == null)
            return;

        shootDirection = new Vector2(joystick.Horizontal, joystick.Vertical);
        shoot_magnitude = Mathf.Clamp(shootDirection.magnitude, 0, 1);
        // The added and subtracted positions cancel, so this is just the joystick's angle in
        // degrees.
        float rotation = Mathf.Atan2(shootDirection.y + transform.position.y - transform.position.y, shootDirection.x + transform.position.x - transform.position.x) * Mathf.Rad2Deg;
        // In scope, both the random offset and the spread cap are divided by scope_baff; a value
        // of 2 halves them.
        float spray_coef = inScope ? this.weaponItem.scope_baff : 1;
        if (shoot_magnitude > .4f && current_ammo > 0 && Time.time > nextTime)
        {
            shooting = true;
            nextTime = Time.time + fireRate;

            animation_controller.Shoot(true);
            animation_controller.SetAnimMove(shootDirection);
            playerMove.stopmove = true;
            for (int i = 0; i < this.weaponItem.shot; i++)
            {
                // Each bullet gets its own offset within ±aim_range / spray_coef and is moved one
                // unit ahead along its heading. It also widens aim_range by spread.x, so later
                // pellets and shots scatter more.
                spawn_rot_offset = UnityEngine.Random.Range(-aim_range / spray_coef, aim_range / spray_coef);
                GameObject bullet = Instantiate(this.bullet_prefab, transform.position, Quaternion.Euler(0, 0, rotation + spawn_rot_offset));
                bullet.GetComponent<Rigidbody2D>().AddForce(bullet.transform.right * this.weaponItem.force);
                bullet.GetComponent<Bullet>().Set(this.weaponItem.damage, gameObject);
                bullet.transform.position += bullet.transform.right;
                aim_range += this.weaponItem.spread.x;
                Instantiate(angry.gameObject, transform.position, transform.rotation);
            }
            current_ammo--;
            scope_direction.transform.rotation = Quaternion.Euler(0, 0, rotation);
        }

        // Aiming with ammo, or a light push, holds the current spread. Only the two branches below
        // shrink aim_range, by aim_speed per second.
        if (shoot_magnitude > 0f && (current_ammo > 0 || shoot_magnitude <= .4f))
        {
            animation_controller.Shoot(true);
            animation_controller.SetAnimMove(shootDirection);
            playerMove.stopmove = true;
            scope_direction.transform.rotation = Quaternion.Euler(0, 0, rotation);
        }
        else if (shoot_magnitude > 0.4f && current_ammo == 0)
        {
            animation_controller.Shoot(true);
            playerMove.stopmove = true;
            shooting = false;
            scope_direction.transform.rotation = Quaternion.Euler(0, 0, rotation);
            aim_range -= Time.deltaTime * this.weaponItem.aim_speed;
        }
        else
        {
            animation_controller.Shoot(false);
            playerMove.stopmove = false;
            shooting = false;
            aim_range -= Time.deltaTime * this.weaponItem.aim_speed;
        }
        // For example, spread.y 10 caps aim_range at 10, or at 5 in scope with scope_baff 2.
        aim_range = Mathf.Clamp(aim_range, 0, this.weaponItem.spread.y / spray_coef);
    }

    [SerializeField]
    private float aim_range;

}
