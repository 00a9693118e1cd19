/*
 * Ammo item asset, created from the Items menu, carrying a prefab.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Items/ammo Item", fileName = "new ammo Item")]
public class ammoItem : Item
{
    public GameObject prefabAmmo;
}
