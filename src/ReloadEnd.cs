/*
 * Runs the reload-finished callback, then hides its own object.
 */
using UnityEngine;
using UnityEngine.Events;

public class ReloadEnd : MonoBehaviour
{
    public UnityAction end_reload_act;
    public void EndRealod()
    {
        end_reload_act();
        gameObject.SetActive(false);
    }
}
