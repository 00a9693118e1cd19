/*
 * At start, gives every active SpriteRenderer in the scene the one material mat.
 */
using UnityEngine;

public class SetMats : MonoBehaviour
{
    public Material mat;

    private void Start()
    {
        foreach (var item in FindObjectsOfType<SpriteRenderer>())
        {
            item.material = mat;
        }
    }
}
