/*
 * Rotates a needle so that speed 0 points at offset_angle and max_speed points range_angle degrees
 * clockwise from there.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CarSpeedometr : MonoBehaviour
{
    [SerializeField] private Transform arrow;
    [SerializeField] private Vector2 range_arrow = new Vector2(90f, -90f);
    [SerializeField] private float range_angle;
    [SerializeField] private float offset_angle = 90f;
    [SerializeField] private float unit;
    [SerializeField] private float max_speed = 18f;
    [SerializeField] private float arrow_speed = 1f;

    private void Start()
    {
        range_angle = Mathf.Abs(range_arrow.x) + Mathf.Abs(range_arrow.y);
        unit = range_angle / max_speed;
    }

    public void SetSpeed(float speed)
    {
        // With the defaults, unit is 180 / 18 = 10 degrees, so speed 9 gives 90 - 90 = 0 degrees,
        // and speeds above max_speed keep turning past the end. An arrow_speed of 1 makes the Lerp
        // jump straight to the target.
        var angle = -unit * (float)Math.Round(speed,1) + offset_angle;
        arrow.rotation = Quaternion.Lerp(arrow.rotation, Quaternion.Euler(0f, 0f, angle), arrow_speed);
    }
}
