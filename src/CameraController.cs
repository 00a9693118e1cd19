/*
 * Follows a target with smoothing and exposes a size property that resizes the orthographic camera
 * together with a field-of-view collider. Once Space is pressed, the camera switches for good to a
 * zoom-out glide toward a fixed point.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public Transform target;
    public float smoothes = .1f;
    public Vector3 offSet;

    [SerializeField] float current_size;
    [SerializeField] BoxCollider2D field_of_view;
    private float koff_cam = 1.78f;

    private void Start()
    {
    }
    /// <summary>
    /// Setting size updates the camera, then sets field_of_view's width to size * 2 * koff_cam and
    /// keeps its height. For example, size 5 gives 5 * 2 * 1.78 = 17.8 units.
    /// </summary>
    public float size
    {
        get { return current_size; }
        set {
            current_size = value;
            GetComponent<Camera>().orthographicSize = current_size;
            SetFieldOfView();
           }
    }

    bool xmas;
    public float speed;
    private void Update()
    {
        // Nothing in this class clears xmas, so every later frame runs only this branch. The
        // camera moves 1.7% of the remaining way each frame and grows by 0.15 up to the clamp.
        if (xmas)
        {
            Vector3 newpos = new Vector3(-188.8f, 116.3f, -10);

            Vector3 displacementVect = Vector3.Lerp
            (
                this.transform.position,
                newpos,
                0.017f
            );
            Camera.main.orthographicSize += 0.15f;
            Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize, 5, 24.05554f);
            this.transform.position = displacementVect;
            return;
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {

            xmas = true;
        }

        if (target == null)
        {
            return;
        }

        // Lerp by smoothes closes that fraction of the remaining gap each frame, so 0.1 closes 10%
        // per frame. z is forced to -10 for the camera.
        Vector3 desiredPos = target.position + new Vector3(0, 0, -10);
        Vector3 displacementVec = Vector3.Lerp
            (
                this.transform.position,
                desiredPos,
                smoothes
            );
        this.transform.position = displacementVec;

        if (Input.GetKeyDown(KeyCode.P))
        {
            Time.timeScale = 1;
        }
    }

    void SetFieldOfView()
    {
        field_of_view.size = new Vector2(current_size * 2 * koff_cam, field_of_view.size.y);
    }
}
