/*
 * Finds ItemObject colliders within radius of the inventory's player, and either hands them to
 * InventoryManager.AddItem or lists them all.
 */
using System.Collections.Generic;
using UnityEngine;

public class PickUp : MonoBehaviour
{
    public void PickUpItem()
    {
        print("pick up");
        // Stops after the first item the inventory accepts, so one call picks up at most one
        // object; refused items stay in the world.
        foreach (var item in Physics2D.OverlapCircleAll(inventoryManager.player.transform.position, radius))
        {
            if (item.GetComponent<ItemObject>() != null)
            {
                if(inventoryManager.AddItem(item.GetComponent<ItemObject>()))
                {
                    print("DESTROY " + item.name);
                    Destroy(item.gameObject);
                    return;
                }
            }
        }
    }
    public ItemObject[] GetAroundItems()
    {
        // The serialized list is reused and cleared on each call; the caller gets a new array.
        items.Clear();
        foreach(var item in Physics2D.OverlapCircleAll(inventoryManager.player.transform.position,radius))
        {
            if (item.GetComponent<ItemObject>() != null)
            {
                items.Add(item.GetComponent<ItemObject>());
            }
        }
        return items.ToArray();
    }
    [SerializeField] private InventoryManager inventoryManager;
    [SerializeField] private float radius = .4f;
    [SerializeField] private List<ItemObject> items = new List<ItemObject>();
}
