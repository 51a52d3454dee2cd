using UnityEngine;

public class SwapWorlds : MonoBehaviour
{

    //the world object
    public GameObject theWorldObject;

	// Use this for initialization
	void Start ()
    {
		//assign the world object if its not available
        if(theWorldObject == null)
        {
            // Only used when nothing is assigned in the Inspector; the object must be named
            // exactly TheWorld.
            theWorldObject = GameObject.Find("TheWorld");
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    /// <summary>
    /// Looks up WorlController on every press, so the world object must carry that component.
    /// </summary>
    public void NextWorld()
    {
        theWorldObject.GetComponent<WorlController>().NextWorld();
    }
}
