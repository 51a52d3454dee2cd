using UnityEngine;

public class TheWorldImagetargetInitialiser : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GameObject theWorld = GameObject.Find("TheWorld");
		if (theWorld == null) {
			Debug.LogWarning("Cannot find gameobject TheWorld to act as the parent of ImageTarget");
			return;
		}

		// Passing false keeps TheWorld's local values, so it sits relative to this target.
		theWorld.transform.SetParent(transform, false);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
