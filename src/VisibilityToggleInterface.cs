/*
 * Forwards requests to add or clear visibility toggle panels to the ControlContent component on
 * the linked container, logging an error and doing nothing when no container is set.
 */
using UnityEngine;

public class VisibilityToggleInterface : MonoBehaviour
{

    public GameObject container;

    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void AddToggleVisibilityPanel(GameObject targetObject)
    {
        if(container == null)
        {
            Debug.LogError("AddVisibilityToggle container link null");
            return;
        }

        // targetObject is passed on as given, with no null check here.
        container.GetComponent<ControlContent>().AddPrefabComponent(targetObject);

    }

    public void ClearAllToggleVisibilityPanels()
    {
        if (container == null)
        {
            Debug.LogError("AddVisibilityToggle container link null");
            return;
        }

        container.GetComponent<ControlContent>().ClearContainerContents();
    }

}
