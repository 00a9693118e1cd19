/*
 * Turns on the assigned DayNight component when this object starts.
 */
using UnityEngine;

public class NEWYEaRFIX : MonoBehaviour
{

    [SerializeField] DayNight day;
    void Start()
    {
        day.enabled = true;
    }
}
