using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row toggle that shows or hides one target, either through its VisibilityController or, with
/// disableEntirely, by activating the object itself.
/// </summary>
public class ToggleComponentVisibility : MonoBehaviour
{
    public GameObject targetComponent;
    public Text compName;
    private Renderer[] rendererComponents;//includes self and all children
    private Renderer[] childrenRendererComponents;

    private Collider[] colliderComponents; //includes self and children

    private Canvas[] canvasComponents;//includes self and all children

    private Toggle toggle;

    public bool disableEntirely = false;

    // Use this for initialization
    private void Start()
    {
        toggle = GetComponent<Toggle>();
    }

    //initialising references must be delayed until passed in, since this object is instantiated from a prefab
    public void InitReferences()
    {
        if( targetComponent == null )
        {
            Debug.LogError( "ToggleControl: targetcomponent is null" );
            return;
        }

        compName.text = targetComponent.name;
        // Setting isOn raises the toggle's value-changed event when the value actually changes.
        GetComponent<Toggle>().isOn = targetComponent.activeSelf;
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void ComponentToggled( bool newValue )
    {
        //in case of trying to toggle the component without a reference set
        if( targetComponent == null )
        {
            Debug.LogError( "ToggleComponentVisibility: no targetcomponent" );
            return;
        }
        VisibilityController vc = targetComponent.GetComponent<VisibilityController>();
        // A missing VisibilityController matters only when the target is not being disabled
        // entirely.
        if( vc == null && !disableEntirely)
        {
            Debug.LogError( "no visibility controller on target" );
            return;
        }

        if( disableEntirely )
        {
            // Uses the toggle's current state rather than the newValue argument.
            targetComponent.SetActive( GetComponent<Toggle>().isOn );
        }
        else
        {
            vc.ToggleVisibility( GetComponent<Toggle>().isOn, true );
        }
    }
}
