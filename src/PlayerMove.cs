using UnityEngine;

/// <summary>
/// Walks the player from the move joystick or W/A/S/D and feeds the walk animation. It also keeps
/// the interactable object the player stands at, for the on-screen interact button.
/// </summary>
public class PlayerMove : MonoBehaviour
{
    public Joystick joystick;
    public float speed = 2f;
    public bool stopmove;

    [SerializeField] private Vector2 direction;
    [SerializeField] private Rigidbody2D rb;
    [SerializeField] private AnimationController animation_controller;

    private IInteract interact_object;

    void Awake()
    {
        if (rb == null)
        {
            rb = GetComponent<Rigidbody2D>();
        }
        if (animation_controller == null && transform.childCount > 0)
        {
            animation_controller = transform.GetChild(0).GetComponent<AnimationController>();
        }
    }

    void FixedUpdate()
    {
        direction = Vector2.zero;
        if (joystick != null)
        {
            direction = new Vector2(joystick.Horizontal, joystick.Vertical);
        }
        if (Input.GetKey(KeyCode.W)) { direction.y += 1; }
        if (Input.GetKey(KeyCode.S)) { direction.y -= 1; }
        if (Input.GetKey(KeyCode.D)) { direction.x += 1; }
        if (Input.GetKey(KeyCode.A)) { direction.x -= 1; }
        // Keys and stick together never go faster than speed.
        if (direction.magnitude > 1)
        {
            direction = direction.normalized;
        }

        // While aiming or shooting the player stands still.
        if (rb != null)
        {
            rb.velocity = stopmove ? Vector2.zero : direction * speed;
        }

        if (animation_controller != null)
        {
            animation_controller.SetAnimMove(direction);
        }
    }

    private void OnDisable()
    {
        // Disabled for a car ride or an interaction, the player must not keep sliding.
        if (rb != null)
        {
            rb.velocity = Vector2.zero;
        }
    }

    /// <summary>
    /// The interact button. Each kind of object gets the argument it casts: a Waterpump the
    /// player's stats, a car itself, anything else the player's Transform.
    /// </summary>
    public void Interact()
    {
        if (!HasInteract() || !interact_object.isEnabled())
        {
            return;
        }
        if (interact_object is Waterpump)
        {
            interact_object.Interact(GetComponent<PlayerHaracteristics>());
        }
        else if (interact_object is CarController)
        {
            interact_object.Interact(interact_object);
        }
        else
        {
            // Plant and CarEnvi need the Transform; LootBox ignores the argument.
            interact_object.Interact(transform);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Trigger messages reach disabled scripts too. Ignoring them keeps the car kept while the
        // player rides it with the collider off.
        if (!enabled)
        {
            return;
        }
        IInteract other = collision.GetComponent<IInteract>();
        if ((other as Object) == null)
        {
            return;
        }
        if (HasInteract() && interact_object != other)
        {
            LeaveInteract();
        }
        interact_object = other;
        CarController car = other as CarController;
        if (car != null)
        {
            // Shows the enter button, and lets the item menu refuel or repair this car.
            car.Interact(car);
            ActionLog.Action("player around car", car);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (!enabled || !HasInteract())
        {
            return;
        }
        IInteract other = collision.GetComponent<IInteract>();
        if ((other as Object) != null && other == interact_object)
        {
            LeaveInteract();
        }
    }

    private void LeaveInteract()
    {
        IInteract old = interact_object;
        interact_object = null;
        old.DisInteract();
        if (old is CarController)
        {
            ActionLog.Action("player not around car", null);
        }
    }

    private bool HasInteract()
    {
        // A destroyed object (a harvested plant) compares equal to null only as a UnityEngine.Object.
        return (interact_object as Object) != null;
    }
}
