/*
 * Slowly orbits the main camera around the world origin for the lobby view, starting at (2, 0, 0)
 * and facing the target. Each frame it turns at 1 degree per second about the vertical axis and
 * drifts 0.01 units per second along its own up direction.
 */
using UnityEngine;
using Vuforia;

public class LobbyCameraControl : MonoBehaviour
{
    private Camera mainCamera;

    public GameObject target;
    public float camDistance = 2.5f;
    public float camMinDistance = 1.2f;

    // Start is called before the first frame update
    void Start()
    {
        mainCamera = Camera.main;
        mainCamera.transform.position = new Vector3(2, 0, 0);
        if (target != null)
        {
            mainCamera.transform.LookAt(target.transform);
        }
    }

    // Update is called once per frame
    void Update()
    {
        mainCamera.transform.RotateAround(Vector3.zero, Vector3.up, Time.deltaTime * 1f);
        var newPos = mainCamera.transform.position + ((mainCamera.transform.up.normalized) * Time.deltaTime * 0.01f);

        // Moves only if the new point stays farther than camMinDistance from the origin. Otherwise
        // the drift pauses while the orbit goes on.
        if (Vector3.Distance(newPos, Vector3.zero) > camMinDistance) { mainCamera.transform.position = newPos; }
    }
}
