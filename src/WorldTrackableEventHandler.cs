using UnityEngine;

public class WorldTrackableEventHandler : DefaultTrackableEventHandler {
    
    GameObject theWorld;



    #region UNITY_METHODS

    protected override void Start() {

        // gets the trackable behaviour
        mTrackableBehaviour = GetComponent<Vuforia.TrackableBehaviour>();

        // registers with the event handler.
        if (mTrackableBehaviour) {
            mTrackableBehaviour.RegisterTrackableEventHandler(this);
        }

    }

    private void OnDestroy() {
        // Gets the component again because Start may not have run before the object was destroyed.
        mTrackableBehaviour = GetComponent<Vuforia.TrackableBehaviour>();

        // upregisters with the event handler.
        if (mTrackableBehaviour) {
            mTrackableBehaviour.UnregisterTrackableEventHandler(this);
        }
    }

    #endregion //UNITY_METHODS

    protected override void OnTrackingFound() {
        // does what is define in the global class..
        base.OnTrackingFound();

        // Found by name only once and then cached; the scene object must be called "TheWorld".
        if (theWorld == null) { theWorld = GameObject.Find("TheWorld"); }

        // sanity check
        if (theWorld == null) {
            Debug.LogWarning("no world found");
            return;
        }

        WorlController theWorldComp = theWorld.GetComponent<WorlController>();
        theWorldComp.groundPlaneActive = false;
        theWorldComp.allowGroundPlane = false;

        // move the world controller to this,
        // so it spawns on the mage target
        theWorldComp.gameObject.transform.SetParent(transform, false);

        // scale it down cause it looks too big
        theWorldComp.gameObject.transform.localScale = Vector3.one * 0.5f;
    }

    // what happens when the image target is lost
    protected override void OnTrackingLost() {
        base.OnTrackingLost();

        if (theWorld == null) { theWorld = GameObject.Find("TheWorld"); }

        // sanity check
        if (theWorld == null) {
            Debug.LogWarning("no world found");
            return;
        }

        WorlController theWorldComp = theWorld.GetComponent<WorlController>();
        // Losing the target does not reparent the world back, and groundPlaneActive is left false.
        theWorldComp.allowGroundPlane = true;
    }
}
