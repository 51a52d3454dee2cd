/*
 * While enabled, places a copy of textPrefab showing infostr under the object named
 * textTargetName, and destroys that copy on disable. The target is looked up again on each enable,
 * so a target created after Awake is still found. If it is missing, only a log line is written and
 * nothing is created.
 */
using UnityEngine;
using UnityEngine.UI;

public class infotext : MonoBehaviour {

    GameObject textTarget;

    public GameObject textPrefab;

    public string infostr;

    public string textTargetName = "GUI_Infoscreen";

    GameObject strholder;

    // Use this for initialization
    void Awake () {
        textTarget = GameObject.Find(textTargetName);
        if (!textTarget)
        {
            Debug.Log("Text target not found with target name " + textTargetName);
        }
        Debug.Log("Awoke " + gameObject.name);
    }

    void CreateText()
    {
        textTarget = GameObject.Find(textTargetName);
        if (!textTarget)
        {
            Debug.Log("Text target not found with target name " + textTargetName);
            return;
        }
        strholder = Instantiate(textPrefab);
        Text textComp = strholder.GetComponent<Text>();
        textComp.text = infostr;
        strholder.transform.SetParent(textTarget.transform, false);
    }

    void OnEnable()
    {
        CreateText();
    }

    private void OnDisable()
    {
        // Stays false when creation was skipped, so nothing is destroyed.
        if (strholder)
        {
            Destroy( strholder);
        }
    }

}
