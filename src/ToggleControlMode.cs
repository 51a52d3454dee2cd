using UnityEngine;
using UnityEngine.UI;

public class ToggleControlMode : MonoBehaviour
{

    public GameObject ctrlPanel;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        //move panel
        float height = gameObject.GetComponent<RectTransform>().rect.height;

        RectTransform cpRT = ctrlPanel.GetComponent<RectTransform>();
        cpRT.offsetMax = new Vector2(0, -height);
        cpRT.ForceUpdateRectTransforms();

    }

    public void TogglePanel()
    {
        // Panel visibility follows the toggle state, not a flip of the panel's own state.
        ctrlPanel.SetActive(this.gameObject.GetComponent<Toggle>().isOn);
    }
}
