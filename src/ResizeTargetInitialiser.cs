using UnityEngine;

//Helps initialise and initialized resizable image targets, should be placed on the RESIZE tab of the runtimeUI
public class ResizeTargetInitialiser : MonoBehaviour
{
    public GameObject targetImageSlider;
    public GameObject pointerImageSlider;
    public GameObject pointerSlider;

    /// <summary>
    /// OnEnable runs every time the tab is shown; this flag limits the lookups to the first time,
    /// so objects that appear later are not picked up.
    /// </summary>
    private bool initialisedAlready = false;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    //the tab must be inactive when the app is initialised
    private void OnEnable()
    {
        //use the references to find the current datasets
        if( !initialisedAlready )
        {
            // A missing slider reference is skipped, but a slider object without the expected
            // component throws here.
            if( targetImageSlider != null )
            {
                targetImageSlider.GetComponent<TargetSliderUpdater>().ReInitResizableObjects();
            }

            if( pointerImageSlider != null )
            {
                pointerImageSlider.GetComponent<TargetSliderUpdater>().ReInitResizableObjects();
            }
            if(pointerSlider != null)
            {
                pointerSlider.GetComponent<PointerSizeSlider>().InitialisePointer();
            }
            initialisedAlready = true;
        }
    }
}
