/*
 * Turns an angle into a section index for the "angle" animator float: offset, wrapped into 0 to
 * 360, split into size_section-wide sections and counted in reverse.
 */
using UnityEngine;

public class AnimationFloor : MonoBehaviour
{
    public Animator anim;
    [SerializeField] private int count;
    [SerializeField] private int size_section;
    [SerializeField] private float offset;

    public void SetAnim(float angle)
    {
        angle += offset;

        if (angle < 0) angle += 360;
        if (angle > 360) angle -= 360;

        angle = Mathf.Clamp(angle, 0, 360);

        // Example: angle 100, size_section 45, count 7 gives 2, negated to -2, then wrapped to 6.
        int part = Mathf.RoundToInt(angle) / size_section;

        part *= -1;

        if (part > count)
        {
            part = (part - count) - 1;
        }

        if (part < 0)
        {
            part = (part + count) + 1;
        }

        anim.SetFloat("angle", part);
    }
}
