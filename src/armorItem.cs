/*
 * Armor item asset holding durability, armor and heat values.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Items/armor Item", fileName = "new armor Item")]
public class armorItem : Item
{
    public int durability, armor, heat;
}
