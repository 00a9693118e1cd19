/*
 * Weapon item asset: Slot shows fullSprite in typed slots and uses mag_size in the ammo readout;
 * the other fields are serialized per-weapon values, several with defaults.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Items/weapon Item", fileName = "new weapon Item")]
public class weaponItem : Item
{
    public Sprite fullSprite;
    public int durability = 100;
    public float shot = 1;
    public Vector2 spread = new Vector2(2, 14);
    public float aim_speed = 6;
    public float fire_rate = 1;
    public float force = 1000;
    public float scope_range = 5;
    public float scope_baff = 1;

    public int damage;
    public float punch_range;
    public float reload_time;
    public int mag_size;
    public ammoItem ammo;
    public AudioClip[] shoot_clip;
}
