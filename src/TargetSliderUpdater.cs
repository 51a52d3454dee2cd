using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TargetSliderUpdater : MonoBehaviour, IPointerUpHandler
{
    public Text sizeText;
    public GameObject playerManager;

    //the id of the imagetarget this slider is for 1 or 2 (1 is the default image target 2 is the other)
    public int imgTargNum;

    //the object to resize with this slider
    public GameObject resizableObject;

    //slider component
    private Slider slider;
    
    // Use this for initialization
    void Start ()
    {
        slider = GetComponent<Slider>();
    }

    /// <summary>
    /// Tags are looked up at call time, so call this after the targets exist. A missing tag keeps
    /// the previous object.
    /// </summary>
    public void ReInitResizableObjects()
    {
        // Any other number leaves the resizable object unchanged.
        if(imgTargNum == 1)
        {
            GameObject imgTarg = GameObject.FindGameObjectWithTag("ImgTarget");
            if (imgTarg != null)
            {
                resizableObject = imgTarg;
            }
        }
        else if(imgTargNum == 2)
        {
            GameObject imgTarg = GameObject.FindGameObjectWithTag("ImgTarget2");
            if (imgTarg != null)
            {
                resizableObject = imgTarg;
            }
        }

    }


	// Update is called once per frame
	void Update ()
    {
		
	}

    public void UpdateText()
    {
        sizeText.text = slider.value.ToString();
    }

    /// <summary>
    /// Called when the pointer is released, resizes when the player releases the slider
    /// </summary>
    public void OnPointerUp(PointerEventData eData)
    {
        if(resizableObject != null)
        {
            // The object must carry ImageTargetSizeUpdater, and the slider's value is passed as
            // the new size.
            resizableObject.GetComponent<ImageTargetSizeUpdater>().ResizeImageTarget(slider.value);
        }

    }


}
