using UnityEngine;

public class SetMats : MonoBehaviour
{
    public Material mat;

    /// <summary>
    /// Only renderers present at Start get the material; later ones keep their own.
    /// </summary>
    private void Start()
    {
        var qw = FindObjectsOfType<SpriteRenderer>();
        foreach (var item in qw)
        {
            item.material = mat;
        }
    }
}
