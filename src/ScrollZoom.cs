/*
 * Zooms by changing the parent's scale a fixed step per frame that the scroll wheel moves, clamped
 * per axis, and hands the result to the WorlController on this object or a parent.
 */
using UnityEngine;

public class ScrollZoom : MonoBehaviour {

	public float zoomSpeed = 0.01f;
	public float maxZoom = 5f;
	public float minZoom = 0.1f;

	void Start ()
	{
	
	}

	void Update ()
	{
		if(Input.GetAxis("Mouse ScrollWheel") > 0f ) // forward
		{
			Vector3 parentScale = gameObject.transform.parent.localScale;
			parentScale = parentScale + Vector3.one*zoomSpeed;
			// E.g. a scale of 4.995 plus step 0.01 gives 5.005, clamped to maxZoom 5.
			parentScale = Vector3.Min(parentScale, Vector3.one * maxZoom);
			parentScale = Vector3.Max(parentScale, Vector3.one * minZoom);

			gameObject.GetComponentInParent<WorlController>().ScaleWorld(parentScale);
		}
		else if( Input.GetAxis("Mouse ScrollWheel") < 0f ) // backwards
		{
			Vector3 parentScale = gameObject.transform.parent.localScale;
			parentScale = parentScale - Vector3.one*zoomSpeed;
			parentScale = Vector3.Min(parentScale, Vector3.one * maxZoom);
			parentScale = Vector3.Max(parentScale, Vector3.one * minZoom);

			gameObject.GetComponentInParent<WorlController>().ScaleWorld(parentScale);
		}
	}
}
