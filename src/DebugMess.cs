/*
 * Shows floating text messages on a UI canvas. Each static Mess overload forwards to the instance
 * stored in Awake, which writes the text and colour into a template Text, clones it under this
 * object and activates the clone. With a sender, the clone sits at that object's screen position;
 * without one it sits at this object's position plus offset. The around variants add a random
 * spread and tilt, and the outline variants turn on the clone's Outline in the chosen colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugMess : MonoBehaviour
{
    [Header("for editor")]
    public string message = "asadsawaw";
    public Color color;
    public Color outline;

    [Space]
    [SerializeField] private Camera me_camera;
    [SerializeField] private Text debugText;
    /// <summary>
    /// Set in Awake, and every static Mess call goes through it, so a DebugMess must have woken
    /// before the first call.
    /// </summary>
    public static DebugMess instanteate_debugmess;
    [SerializeField] private Vector2 offset;

    private void Awake()
    {
        instanteate_debugmess = this;
        // Sender world positions are converted to screen positions with the main camera found
        // here.
        me_camera = Camera.main;
    }

    public static void Mess(string message, GameObject sender)
    {
        instanteate_debugmess._Mess(message, sender);
    }

    public static void Mess(string message, Color color, GameObject sender)
    {
        instanteate_debugmess._Mess(message, color, sender);
    }

    public static void Mess(string message, Color color, bool around_pos, GameObject sender)
    {
        instanteate_debugmess._Mess(message, color, around_pos, sender);
    }

    public static void Mess(string message, Color color, Color outline, GameObject sender)
    {
        instanteate_debugmess._Mess(message, color, outline, sender);
    }

    public static void Mess(string message, Color color, Color outline, bool around_pos, GameObject sender)
    {
        instanteate_debugmess._Mess(message, color, outline, around_pos, sender);
    }

    public void _Mess(string mesaage, GameObject sender)
    {
        // The template itself is edited before cloning, so its text and colour carry over to the
        // clone and stay on the template until the next call.
        debugText.text = mesaage;
        debugText.color = Color.white;
        // SetActive(true) below shows the clone even when the template object is inactive.
        var text = Instantiate(debugText.gameObject, (Vector2)transform.position + offset, debugText.transform.rotation);
        if (sender != null)
        {
            // A sender's screen position replaces the default placement, and the z from
            // WorldToScreenPoint is kept.
            text.transform.position = me_camera.WorldToScreenPoint(sender.transform.position) + (Vector3)offset;
        }
        // SetParent keeps the world position, so the placement computed above survives the
        // reparenting.
        text.transform.SetParent(transform);
        text.SetActive(true);
    }

    public void _Mess(string message, Color color, GameObject sender)
    {
        debugText.text = message;
        debugText.color = color;
        var text = Instantiate(debugText.gameObject, (Vector2)transform.position + offset, debugText.transform.rotation);
        if (sender != null)
        {
            text.transform.position = me_camera.WorldToScreenPoint(sender.transform.position) + (Vector3)offset;
        }
        text.transform.SetParent(transform);
        text.SetActive(true);
    }

    public void _Mess(string message, Color color, bool around_dir, GameObject sender)
    {
        // With around_dir set, the clone is tilted by up to 20 degrees either way, on top of the
        // template's own tilt.
        var rotation_z = around_dir == false ? 0f : Random.Range(-20f, 20f);
        rotation_z += debugText.transform.eulerAngles.z;
        var around_amount = 50f;
        // The random spread of up to 50 units per axis applies only to the default placement,
        // since a sender's position overwrites it without the spread.
        Vector2 around_coord = new Vector2(Random.Range(-around_amount, around_amount), Random.Range(-around_amount, around_amount));

        debugText.text = message;
        debugText.color = color;
        var rotation = Quaternion.Euler(debugText.transform.eulerAngles.x, debugText.transform.eulerAngles.y, rotation_z);
        var text = Instantiate(debugText.gameObject, (Vector2)transform.position + offset + around_coord, rotation);
        if (sender != null)
        {
            text.transform.position = me_camera.WorldToScreenPoint(sender.transform.position) + (Vector3)offset;
        }
        text.transform.SetParent(transform);
        text.SetActive(true);
    }

    public void _Mess(string message, Color color, Color outline, GameObject sender)
    {
        debugText.text = message;
        debugText.color = color;
        var text = Instantiate(debugText.gameObject, (Vector2)transform.position + offset, debugText.transform.rotation);
        if (sender != null)
        {
            text.transform.position = me_camera.WorldToScreenPoint(sender.transform.position) + (Vector3)offset;
        }
        text.transform.SetParent(transform);
        // The template needs an Outline component; its colour and enabled flag are set.
        text.GetComponent<Outline>().effectColor = outline;
        text.GetComponent<Outline>().enabled = true;
        text.SetActive(true);
    }

    /// <summary>
    /// Combines the random spread and tilt of the around variant with an outline on the clone.
    /// </summary>
    public void _Mess(string message, Color color, Color outline, bool around_dir, GameObject sender)
    {
        var rotation_z = around_dir == false ? 0f : Random.Range(-20f, 20f);
        rotation_z += debugText.transform.eulerAngles.z;
        var around_amount = 50f;
        Vector2 around_coord = new Vector2(Random.Range(-around_amount, around_amount), Random.Range(-around_amount, around_amount));

        debugText.text = message;
        debugText.color = color;
        var rotation = Quaternion.Euler(debugText.transform.eulerAngles.x, debugText.transform.eulerAngles.y, rotation_z);
        var text = Instantiate(debugText.gameObject, (Vector2)transform.position + offset + around_coord, rotation);
        if (sender != null)
        {
            text.transform.position = me_camera.WorldToScreenPoint(sender.transform.position) + (Vector3)offset;
        }
        text.transform.SetParent(transform);
        text.SetActive(true);
        text.GetComponent<Outline>().effectColor = outline;
        text.GetComponent<Outline>().enabled = true;
    }
}
