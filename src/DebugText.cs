/*
 * Moves a spawned message upward by a fixed amount each physics step, with that step scaled by the
 * text's length.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugText : MonoBehaviour
{
    [SerializeField] private float speed;
    [SerializeField] private Transform text;

    private void Start()
    {
        if (speed == 0)
            gameObject.SetActive(false);
        text = transform;

        // count is (length + 1) / 100, so a 19-character text gives 0.2, and a speed of 1 becomes
        // 1 / 0.2 = 5 after the division and clamp.
        var count = (text.GetComponent<Text>().text.Length+1) / 100f;
        speed = speed / count;
        speed = Mathf.Clamp(speed, 2f, 5f);
    }

    private void FixedUpdate()
    {
        text.Translate(0, speed, 0);
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }

}
