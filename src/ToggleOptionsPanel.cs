using UnityEngine;
using UnityEngine.UI;

public class ToggleOptionsPanel : MonoBehaviour
{
    public GameObject optPanel;

    // Use this for initialization
    void Start ()
    {
    }

    // Update is called once per frame
    void Update ()
    {
        //move panel
        float height = gameObject.GetComponent<RectTransform>().rect.height;

        RectTransform cpRT = optPanel.GetComponent<RectTransform>();
        cpRT.offsetMax = new Vector2(0, -height);
        cpRT.ForceUpdateRectTransforms();

    }

    public void TogglePanel()
    {
        // Visibility follows the toggle state.
        optPanel.SetActive(gameObject.GetComponent<Toggle>().isOn);
    }

}
