/*
 * A water source with 10 to 99 units at start. Each interaction moves up to 16 units to the
 * player, and the pump is enabled while any water remains.
 */
using UnityEngine;

public class Waterpump : MonoBehaviour, IInteract
{
    public int water;
    void Start()
    {
        SetWater(Random.Range(10,100));
    }

    public void SetWater(int water)
    {
        this.water = water;
        return;
    }

    public void DisInteract()
    {
    }

    public void Interact(object p)
    {
        PlayerHaracteristics ph = p as PlayerHaracteristics;
        // With 20 units, the first use gives 16 and leaves 4, the next gives 4, and isEnabled then
        // returns false.
        int new_water = water >= 16 ? 16 : water;
        ph.player_water += new_water;
        water -= new_water;
    }

    public bool isEnabled()
    {
        return water > 0 ? true : false;
    }
}
