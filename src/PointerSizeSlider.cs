/*
 * Scales the pointer uniformly by the slider value. InitialisePointer must run first to find what
 * to scale. An object tagged Pointer supplies a PhonePointerController, and only when no such
 * object exists is an object tagged ImgTarget2 searched for a PointerInitialiser.
 */
using UnityEngine;
using UnityEngine.UI;
public class PointerSizeSlider : MonoBehaviour
{
    [Header("Assign in inspector")]
    public Text sizeText;

    [Header("Assigned runtime")]
    public PointerInitialiser pointerInit;
    private PhonePointerController pointController;
    private Slider slider;
    
    // Use this for initialization
    void Start ()
    {
        slider = GetComponent<Slider>();
    }

    public void InitialisePointer()
    {
        //will check the pointer controller and pointer initialiser to see which is active
        GameObject pointer = GameObject.FindGameObjectWithTag("Pointer");
        if(pointer != null)
        {
            pointController = pointer.GetComponent<PhonePointerController>();
        }

        if (pointer == null)
        {
            pointer = GameObject.FindGameObjectWithTag("ImgTarget2");
            if(pointer != null)
            {
                pointerInit = pointer.GetComponent<PointerInitialiser>();
            }
        }
    }
	
	// Update is called once per frame
	void Update () {

    }

    public void UpdateText()
    {
        sizeText.text = slider.value.ToString();
    }

    public void UpdatePointerScale()
    {
        // With neither reference found, moving the slider only logs a warning.
        if (pointerInit == null && pointController == null)
        {
            Debug.LogWarning("The resizable object in PointerSizeSlider is null");
        }
        else if (pointController != null)
        {
            // The phone pointer controller takes precedence when both references are set; a slider
            // value of 2 gives a scale of (2, 2, 2).
            pointController.ChangePointerScale(Vector3.one * slider.value);
        }
        else
        {
            pointerInit.ChangePointerScale(Vector3.one * slider.value);
        }
    }
}
