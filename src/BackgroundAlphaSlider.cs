/*
 * Passes the slider's value to the transparency script on the main camera and shows that value in
 * an optional text label.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundAlphaSlider : MonoBehaviour
{
    public Text text;

    private Slider slider;

    // Use this for initialization
    private void Start()
    {
        slider = GetComponent<Slider>();
    }

    public void ChangeBackgroundAlpha()
    {
        ControlBackgroundTransparency bgT = Camera.main.GetComponent<ControlBackgroundTransparency>();
        // If the main camera lacks the transparency script, the change is logged and dropped.
        if( bgT == null )
        {
            Debug.LogError( "Main camera does not have controlbackgroundtransparency script, adding" );
            return;
        }

        bgT.ChangeBackgroundAlpha( slider.value );
        if( text != null )
        {
            text.text = slider.value.ToString();
        }
    }
}
