using UnityEngine;

/// <summary>
/// Marker that sits on the current melee target.
/// </summary>
public class OutlineTarget : MonoBehaviour
{
    [SerializeField] private Transform target;

    public void SetTarget(Transform target)
    {
        this.target = target;
    }

    void Update()
    {
        if (target != null)
        {
            transform.position = target.position;
        }
    }
}
