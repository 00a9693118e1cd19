/*
 * Scene component giving a world object its item, amount, durability and ammo.
 */
using UnityEngine;

public class ItemObject : MonoBehaviour
{
    public Item item;
    public int amount;
    public int durability, ammo;
}
