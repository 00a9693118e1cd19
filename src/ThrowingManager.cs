/*
 * Throws an inventory item at a tapped point. Thrower loads the item's prefab by name from
 * Resources, calls OpenInventory and lets this Image catch clicks. The next click is converted to
 * world space and passed to Throw, and the Image then stops catching clicks.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ThrowingManager : MonoBehaviour, IPointerClickHandler
{
    public Transform player;
    [SerializeField]
    private InventoryManager inventoryManager;
    [SerializeField]
    private float force;
    [SerializeField]
    private float offset;
    GameObject item_prefab;

    public void OnPointerClick(PointerEventData eventData)
    {
        Vector2 pos = eventData.position;
        Vector2 screenTouchPos = Camera.main.ScreenToWorldPoint(pos);
        Throw(screenTouchPos);
        GetComponent<Image>().raycastTarget = false;
    }
    public void Thrower(Item item)
    {
        item_prefab = (GameObject)Resources.Load("Items/items prefabs/" + item.name);
        inventoryManager.OpenInventory();
        GetComponent<Image>().raycastTarget = true;
    }

    /// <summary>
    /// The prefab spawns 0.5 units from the player toward the target, rotated to that angle plus
    /// offset. Both pushes grow with distance: 2 units gives force + 60 forward and half of that
    /// upward. The spin is -dis / 15 scaled by gravityScale, and Grenade.Init receives the target
    /// when present.
    /// </summary>
    private void Throw(Vector2 pos)
    {
        var dis = Vector2.Distance(player.position, pos);
        var rott = VectorToAngle(pos);
        Vector2 spawn_position = AngleToVector(VectorToAngle(pos)).normalized / 2 + (Vector2)player.transform.position;
        var grenade = Instantiate(item_prefab, spawn_position, Quaternion.Euler(0, 0, rott + offset));
        Rigidbody2D grenade_rb = grenade.GetComponent<Rigidbody2D>();
        if (grenade.GetComponent<Grenade>())
        {
            grenade.GetComponent<Grenade>().Init(pos);
        }
        grenade_rb.AddForce(grenade.transform.right * (force + dis*30));
        grenade_rb.AddForce(grenade.transform.up * (force + dis*30)/2);

        grenade_rb.AddTorque((-dis/15) * grenade_rb.gravityScale);
    }

    private Vector2 AngleToVector(float angle)
    {
        float y = Mathf.Sin(angle * Mathf.Deg2Rad);
        return new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), y);
    }

    private float VectorToAngle(Vector2 vector)
    {
        return Mathf.Atan2(vector.y - player.position.y, vector.x - player.position.x) * Mathf.Rad2Deg;
    }
}
