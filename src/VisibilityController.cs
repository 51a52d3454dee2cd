/*
 * Shows or hides an object by enabling or disabling its own renderers, colliders and canvases and
 * the renderers of its children. Components are cached in Start, so ToggleVisibility depends on
 * Start having run.
 */
using UnityEngine;

public class VisibilityController : MonoBehaviour {

	Renderer[] rendererComponents;
	Renderer[] childrenRendererComponents;
	Collider[] colliderComponents;
	Canvas[] canvasComponents;

	// Use this for initialization
	void Start () 
	{
		rendererComponents = GetComponents<Renderer>();
		childrenRendererComponents = GetComponentsInChildren<Renderer>();
		colliderComponents = GetComponents<Collider>();
		canvasComponents = GetComponents<Canvas>();
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void ToggleVisibility(bool newValue, bool firstCall)
	{
		if(firstCall)
		{
			// Only when firstCall is true, the grandparent's WorlController gets the new value and
			// this object's sibling index; the object needs a parent and a grandparent for this.
			transform.parent.parent.gameObject.GetComponent<WorlController>().TellNetworkToToggleComponentVisibility(newValue, transform.GetSiblingIndex());
		}

		foreach (Renderer theRenderer in rendererComponents) 
		{
			theRenderer.enabled = newValue;
		}

		foreach (Renderer theRenderer in childrenRendererComponents) 
		{
			theRenderer.enabled = newValue;
		}

		foreach (Collider theCollider in colliderComponents) 
		{
			theCollider.enabled = newValue;
		}

		foreach (Canvas theCanvas in canvasComponents) 
		{
			theCanvas.enabled = newValue;
		}
	}
}
