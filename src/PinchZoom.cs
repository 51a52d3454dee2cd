using UnityEngine;

/// <summary>
/// Two-finger pinch scales the parent world object through WorlController.
/// </summary>
public class PinchZoom : MonoBehaviour
{
    WorlController wc;

    public float maxZoom = 5f;
    public float minZoom = .1f;

    public float zoomSpeed = 0.01f;

    // Start is called before the first frame update
    void Start()
    {
        // Expects to sit directly under the object that holds WorlController.
        wc = transform.parent.gameObject.GetComponent<WorlController>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.touchCount == 2)
        {
            // get the touched positions
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // find the old positions
            Vector2 oldPosZero = touchZero.position - touchZero.deltaPosition;
            Vector2 oldPosOne = touchOne.position - touchOne.deltaPosition;

            // Spans from the previous frame and current frame; a positive difference means fingers
            // moved apart.
            float oldSpan = (oldPosZero - oldPosOne).magnitude;
            float currentSpan = (touchZero.position - touchOne.position).magnitude;

            // calculate the difference between the spans
            float zoomDifference = -(oldSpan - currentSpan);

            // get the current size of the world
            Vector3 currentScale = gameObject.transform.parent.localScale;
            // Half the span change times zoomSpeed is added; 40 pixels apart at 0.01 grows scale
            // by 0.2 on each axis.
            currentScale += Vector3.one * zoomDifference * zoomSpeed * 0.5f;

            currentScale = Vector3.Min(currentScale, Vector3.one * maxZoom);
            // Clamped per axis to the range minZoom to maxZoom.
            currentScale = Vector3.Max(currentScale, Vector3.one * minZoom);
            // call the scale function
            wc.ScaleWorld(currentScale);
            

        }

    }
}
