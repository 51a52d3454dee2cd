using UnityEngine;

//Placed on the coordinate axis manip button to start hiding UI
public class HideUIWhileRotating : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    /// <summary>
    /// Alpha 0 only hides the siblings and does not stop them taking input; ShowUISiblings restores
    /// it. Both return when the parent has no CanvasGroup.
    /// </summary>
    public void HideUISiblings()
    {
        //fade the parent's canvas group
        CanvasGroup parentCanvas = transform.parent.gameObject.GetComponent<CanvasGroup>();
        if( parentCanvas == null )
        {
            return;
        }
        parentCanvas.alpha = 0;
    }

    public void ShowUISiblings()
    {
        //show the parent's canvas group
        CanvasGroup parentCanvas = transform.parent.gameObject.GetComponent<CanvasGroup>();
        if( parentCanvas == null )
        {
            return;
        }
        parentCanvas.alpha = 1;
    }
}
