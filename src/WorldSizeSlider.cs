/*
 * Connects a UI slider to the world's scale and a text label. UpdateText shows the slider value,
 * and UpdateWorldScale scales TheWorld uniformly by it, so a value of 2 gives (2, 2, 2).
 */
using UnityEngine;
using UnityEngine.UI;

public class WorldSizeSlider : MonoBehaviour
{
    [Header("Assign in inspector")]
    public Text sizeText;
    public GameObject theWorld;
    Slider slider;

    private GameObject resizableObject;


    void Start()
    {
        slider = GetComponent<Slider>();
        if (theWorld == null)
        {
            // Falls back to a scene lookup by name when no world is assigned.
            theWorld = GameObject.Find("TheWorld");            
        }

    }

    // Update is called once per frame
    void Update()
    {

    }


    public void UpdateText()
    {
        sizeText.text = slider.value.ToString();
    }

    public void UpdateWorldScale()
    {
        if (theWorld == null)
        {
            Debug.LogError("The world object in WorldSizeSlider is null");
            return;
        }
        theWorld.GetComponent<WorlController>().ScaleWorld(Vector3.one * slider.value);
    }
}
