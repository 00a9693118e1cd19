using UnityEngine;

/// <summary>
/// Scene references other scripts look up with FindObjectOfType.
/// </summary>
public class InitComponent : MonoBehaviour
{
    public CameraController cameraController;
}
