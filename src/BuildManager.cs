/*
 * Runs placement of a buildable item. SetBuild shows a ghost sprite (the brush) and a button
 * panel, OnDrag moves both toward the pointer, Rotate turns the ghost in quarter steps, and Build
 * spawns the real prefab at the brush and then calls Cancel. The selected item is cast to
 * buildItem in each method. The shared angle field always holds the angle the next Rotate will
 * show, not the one on screen.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuildManager : MonoBehaviour, IDragHandler
{
    [SerializeField]
    private Item select_item;
    [SerializeField]
    private bool is_build;
    [SerializeField]
    private GameObject brush;
    [SerializeField]
    private InventoryManager inventory;
    /// <summary>
    /// After SetBuild this cycles 90, 180, 270, 360, then back to 90; vert() is true only at 90 and
    /// 270.
    /// </summary>
    [SerializeField]
    private int angle;
    [SerializeField]
    private Camera cam;
    [SerializeField]
    private GameObject bttns;
    void Start()
    {
        cam = Camera.main;
        brush = GameObject.Find("Envi").transform.GetChild(2).GetChild(0).gameObject;
        bttns = transform.GetChild(0).gameObject;
    }

    public void SetBuild(Item item)
    {
        select_item = item;
        if((select_item as buildItem).vert_build != null)
        {
            brush.GetComponent<SpriteRenderer>().sprite = vert() ? (select_item as buildItem).ghost_vert_build : (select_item as buildItem).ghost_hor_build;
        }
        else
        {
            brush.GetComponent<SpriteRenderer>().sprite = (select_item as buildItem).ghost_hor_build;
        }
        is_build = true;
        brush.transform.position = Vector2.Lerp(brush.transform.position, inventory.player.transform.position, 0.5f);
        brush.SetActive(true);
        bttns.SetActive(true);
        GetComponent<Image>().raycastTarget = true;
        inventory.OpenInventory();
        // Resetting to 0 and calling Rotate shows the ghost unrotated and leaves angle at 90;
        // Rotate also replaces the sprite chosen above.
        angle = 0;
        Rotate();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (is_build)
        {
            brush.transform.position = Vector2.Lerp(brush.transform.position, cam.ScreenToWorldPoint(eventData.pointerCurrentRaycast.screenPosition),0.5f);
            var r = bttns.GetComponent<RectTransform>();
            // The button panel follows the mouse halfway per drag event, kept 100 pixels right of
            // and above it.
            r.position = Vector2.Lerp(r.position, Input.mousePosition + new Vector3(100, 100), 0.5f);
        }
        else
        {
            GetComponent<Image>().raycastTarget = false;
            brush.SetActive(false);
            bttns.SetActive(false);
        }
    }

    public void Build()
    {
        if ((select_item as buildItem).vert_build != null)
        {
            // Because angle is already one step ahead, !vert() matches the ghost on screen: a
            // ghost shown at 0 has a stored angle of 90, so the horizontal prefab is built.
            Instantiate(!vert() ? (select_item as buildItem).vert_build : (select_item as buildItem).hor_build, brush.transform.position, Quaternion.identity);
        }
        else
        {
            // Subtracting 90 cancels the step ahead, so a ghost shown at 180 (stored 270) spawns
            // rotated 180 degrees.
            Instantiate((select_item as buildItem).hor_build, brush.transform.position, Quaternion.Euler(0, 0, angle-90));
        }
        inventory.player.transform.GetChild(0).GetComponent<AnimationController>().Interact(4);
        Cancel();
    }

    public void Cancel()
    {
        is_build = false;
        brush.SetActive(false);
        GetComponent<Image>().raycastTarget = false;
        bttns.SetActive(false);
    }

    public void Rotate()
    {
        if ((select_item as buildItem).vert_build != null)
        {
            brush.transform.rotation = Quaternion.Euler(0, 0, 0);
            brush.GetComponent<SpriteRenderer>().sprite = vert() ? (select_item as buildItem).ghost_vert_build : (select_item as buildItem).ghost_hor_build;
        }
        else
        {
            brush.transform.rotation = Quaternion.Euler(0, 0, angle);
            brush.GetComponent<SpriteRenderer>().sprite = (select_item as buildItem).ghost_hor_build;
        }
        // At 270 the sum is exactly 360, so angle becomes 360 (the same as 0 on screen); it wraps
        // to 90 only from 360.
        if (angle+90 > 360)
        {
            angle = 90;
        }
        else
        {
            angle += 90;
        }
    }

    private bool vert()
    {
        return angle == 90 || angle == 270 ? true : false;
    }
}
