using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Vertical list of visibility toggles, one row per target, stacked by hand.
/// </summary>
public class ControlContent : MonoBehaviour
{
    public GameObject compPrefab; // instance of SpawnablerComponent prefab

    private int numberOfComps = 0;

    // Use this for initialization
    private void Start()
    {
        if( compPrefab == null )
        {
            Debug.LogError( name + " has empty spawnable prefab" );
        }
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void AddPrefabComponent( GameObject prefabsTarget )
    {
        if( compPrefab == null )
        {
            Debug.LogError( "On add new visibility toggle component prefab is zero" );
            return;
        }

        //instantiate children and add to container
        GameObject newComp = Instantiate( compPrefab );
        // Passing false keeps the prefab's local layout under the container instead of preserving
        // its world position.
        newComp.transform.SetParent( transform, false );

        //set the target and call init
        ToggleComponentVisibility toggleVisb = newComp.GetComponent<ToggleComponentVisibility>();
        // The target must be set before InitReferences, which reads its name and active state.
        toggleVisb.targetComponent = prefabsTarget;
        toggleVisb.InitReferences();

        // Rows stack at multiples of the new row's height; with a height of 30 and two rows, the
        // third sits at -60 and the container becomes 90.
        RectTransform rt = newComp.GetComponent<RectTransform>();
        float height = rt.rect.height;
        RectTransform containerRect = GetComponent<RectTransform>();

        //update the size of the vertical container based on number of children
        containerRect.sizeDelta = new Vector2( containerRect.sizeDelta.x, ( numberOfComps + 1 ) * height );

        //update the position of the new to be added component based on the container size
        rt.anchoredPosition = new Vector2( 0f, -rt.rect.height * numberOfComps );
        numberOfComps++;
    }

    //getting rid of all the components that were stored in container
    public void ClearContainerContents()
    {
        // Destroy takes effect at the end of the frame, so the children can still be enumerated;
        // resetting the count restarts layout at the top.
        foreach( Transform child in transform )
        {
            Destroy( child.gameObject );
        }

        RectTransform containerRect = GetComponent<RectTransform>();
        containerRect.sizeDelta = new Vector2( containerRect.sizeDelta.x, 0 );
        numberOfComps = 0;
    }
}
