/*
 * Food item asset with point values and a cooked item reference.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Items/food Item", fileName = "new food Item")]
public class foodItem : Item
{
    public int food_point, water_point, heal_point, temperature_point;
    public Item cooked;
}
