using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WorlController : MonoBehaviour {


    [Header("runtime flags")]
    public bool enableTouchRotate = true;
    public bool allowGroundPlane = true;

    public int worldIndex;
    public PlayerManager playerManager;
    public GameObject teacherGUI;
    public NotificationManager notificationManager;
    public RuntimeObjectManager objectManager;
    public WorldSelectDropdownController worldDropdown;

    public GameObject[] worldPrefabs;


    public bool groundPlaneActive;

    /// <summary>
    /// Keyed by the name after TakeUntilPar, so two worlds whose names match up to '(' make
    /// Dictionary.Add throw in InitEntity.
    /// </summary>
    Dictionary<string, GameObject> initialisedWorlds = new Dictionary<string, GameObject>();
    /// <summary>
    /// Grows by one for each world added in InitEntity, and its order gives the indices used by
    /// NextWorld, SelectWorld and the dropdown.
    /// </summary>
    public string[] worldNames;
    GameObject currentWorld;

    float rotSpeed = 3.0f;
    /// <summary>
    /// Total time of InterpolateRotation, split evenly over its steps.
    /// </summary>
    float updateDelay = 0.3f;

    bool rotatingWithTouch = false;
    float touchStartRight;
    float touchStartUp;
    Quaternion startTouchRotation;

    /// <summary>
    /// Starts worldIndex at 0 to match InitWorlds, which makes the first prefab the current world.
    /// </summary>
    void Start() {
        worldIndex = 0;
        InitWorlds();

        StartCoroutine(RotateWithTouch());
        
        if (worldDropdown != null) {
            worldDropdown.UpdateWorldDropdown();
        }
    }

    void Update() {
    }

    /// <summary>
    /// A disabled object stops its coroutines, so the touch loop is started again here and the drag
    /// state is reset.
    /// </summary>
    void OnEnable() {
        rotatingWithTouch = false;
        StartCoroutine(RotateWithTouch());
    }

    public void RegisterActiveWorldDropdown(WorldSelectDropdownController wsdc) {
        worldDropdown = wsdc;

        Debug.Log("registering active dropdown and it is: " + wsdc);

        if(wsdc != null) {
            worldDropdown.UpdateWorldDropdown();
        }
    }

    // Set tag to black for PlanetControl script
    private void InitialisePlanetTags() {
        foreach (GameObject wp in worldPrefabs) {
            wp.tag = "WorldObj";
        }
    }
    private void InitialisePlanetTag(GameObject planet) {
        planet.tag = "WorldObj";

    }


    // add scripting so the objects attached can be edited
    // add components so it can be loaded into
    private void InitialisePlanetScripts(GameObject planet) {
        PinchZoom pz = planet.GetComponent<PinchZoom>();
        if (pz == null) {
            planet.AddComponent<PinchZoom>();
        }

        ScrollZoom sz = planet.GetComponent<ScrollZoom>();
        if (sz == null) {
            planet.AddComponent<ScrollZoom>();
        }
    }

    /// <summary>
    /// Destroy only takes effect at the end of the frame, so the children are still there until
    /// then; the name dictionary and worldNames are not cleared here.
    /// </summary>
    public void ClearWorlds()
    {
        foreach (Transform child in transform) {
            if (child.tag == "WorldObj")
                Destroy(child.gameObject);
        }
        currentWorld = null;
    }


    // testing new v5 stuff
    void InitWorlds() {

        ClearWorlds();

        // Every prefab is cloned under this object and hidden by InitEntity, and only index 0 is
        // shown again afterwards.
        for (int i = 0; i < worldPrefabs.Length; i++) {

            GameObject localWP = Instantiate(worldPrefabs[i]);

            InitEntity(localWP);


            if(i == 0) {
                currentWorld = localWP;
                // currentWorld has to be set before this call, because InitVisibilityToggles walks
                // its children.
                InitVisibilityToggles();
                localWP.SetActive(true);

                Debug.Log("yup " + localWP.name);
            }
        }
    }


    // if it finds a child added, tell each player about it which will attach it to their worlds
    public void AddNewWorldComponent(GameObject newComponent, string parentName) {

        // For a null parentName, the ContainsKey call inside throws before the null check on the
        // next line is reached.
        GameObject parentWorld = FindParentWorld(parentName);

        if (!string.IsNullOrEmpty(parentName) && parentWorld != null) {
            newComponent.transform.SetParent(parentWorld.transform, false);
            newComponent.AddComponent<VisibilityController>();
        } else {
            // With no matching world a new empty one is made, named parentName, and added to the
            // end of worldNames.
            GameObject emptyWorld = new GameObject();
            emptyWorld.name = parentName;
            InitEntity(emptyWorld);
            newComponent.transform.SetParent(emptyWorld.transform, false);
        }

        OnWorldComponentAdded();
    }


    // for objects to correctly be added within the world while also
    // adding proper scripting and tags
    void InitEntity(GameObject planet) {
        planet.transform.SetParent(this.transform, false);
        InitialisePlanetTag(planet);
        InitialisePlanetScripts(planet);

        // A clone is named like "Earth(Clone)", which becomes "Earth" here, so the name can be
        // used as a key and shown in the dropdown.
        planet.name = TakeUntilPar(planet.name);

        initialisedWorlds.Add(planet.name, planet);
        string[] tempNames = new string[worldNames.Length + 1];
        worldNames.CopyTo(tempNames, 0);
        tempNames[tempNames.Length - 1] = planet.name;
        worldNames = tempNames;

        // Every world starts hidden; ChangeWorldTo or InitWorlds shows one at a time.
        planet.SetActive(false);
    }


    // uses a string to ignore characters after '('
    private string TakeUntilPar(string mName) {
        // With no '(' the whole name is kept; a name starting with '(' gives an empty string.
        int parPos = mName.Length;
        for (int i = 0; i < mName.Length; i++) {
            if (mName[i] == '(') {
                parPos = i;
                break;
            }
        }

        return mName.Substring(0, parPos);
    }

    private GameObject FindParentWorld(string parentName) {

        Debug.Log("parentname: " + parentName);
        if (initialisedWorlds.ContainsKey(parentName)) {
            return initialisedWorlds[parentName];
        }

        // If there is no exact key, the first world whose name contains parentName, ignoring case,
        // is used; "ear" would match "Earth".
        for (int i = 0; i < worldNames.Length; i++) {
            if (worldNames[i].ToLower().Contains(parentName.ToLower())) {
                return initialisedWorlds[worldNames[i]];
            }
        }
        return null;
    }


    // switch to the next world
    public void NextWorld() {
        // Wraps to 0 after the last world; with three worlds, index 2 goes to 0.
        worldIndex = (worldIndex + 1) % worldNames.Length;
        ChangeWorldTo(worldNames[worldIndex], false);
    }

    // switch to a certain world
    public void SelectWorld(int wIndex) {
        // Choosing the current index does nothing, so the network is not told again.
        if (wIndex == worldIndex) { return; }

        if (wIndex < worldNames.Length) {
            worldIndex = wIndex;
            ChangeWorldTo(worldNames[wIndex], false);
        }
        else {
            OnWorldDoesNotExist("worldindex: " + wIndex);
        }

    }


    // switch to a certain world
    public void ChangeWorldTo(string worldName, bool findIndex) {

        // When findIndex is false the caller must already have set worldIndex, and a missing name
        // makes the dictionary lookup below throw.
        if (findIndex) {
            int index = FindWorldIndex(worldName);
            if (index < 0) {
                OnWorldDoesNotExist(worldName);
                return;
            }
            worldIndex = index;
        }

        GameObject nextWorld = initialisedWorlds[worldName];

        if (currentWorld != null) { currentWorld.SetActive(false); }
        
        // this makes sure the current world can get renabled
        nextWorld.SetActive(true);

        currentWorld = nextWorld;

        GameObject localPlayer = playerManager.localPlayer;
        // Only the teacher sends the change over the network, so a student following a command
        // does not send it back.
        if (localPlayer != null && localPlayer.GetComponent<PlayerNetworkController>().isTeacher) {
            localPlayer.GetComponent<PlayerWorldController>().CallCmdGoToWorld(worldName);
        }
        OnWorldChanged();
    }

    // find the world with a name, and return it's index
    private int FindWorldIndex(string worldName) {
        int index = 0;
        bool found = false;
        for (int i = 0; i < worldNames.Length; i++) {
            if (worldName == worldNames[i]) {
                index = i;
                found = true;
                break; 
            }
        }
        
        if (!found) {
            Debug.Log("couldnt find worldname: " + worldName + " from worldNames");
            return -1;
        }

        return index;
    }


    public string[] GetWorldNames() {
        return worldNames;
    }


    private void OnWorldDoesNotExist(string wName) {
        Debug.LogWarning("The world that we are going to does not exist with the name: " + wName);
    }
    private void OnWorldComponentAdded() {
        InitVisibilityToggles();
        if (worldDropdown != null) {
            worldDropdown.UpdateWorldDropdown();
        }
    }
    
    private void OnWorldChanged() {
        // texts and information updated
        InitVisibilityToggles();
        if (worldDropdown != null) {
            worldDropdown.SetCurrentWorldSelected();
        }
    }



    // sets all the 3d model components visible
    public void SetWorldsVisible(){
        foreach (string wObjects in initialisedWorlds.Keys) {
            VisibilityController[] vis = initialisedWorlds[wObjects].GetComponentsInChildren<VisibilityController>();
            foreach (VisibilityController v in vis) {
                v.ToggleVisibility(true, false);
            }
        }
    }


    public void InitVisibilityToggles() {

        if (teacherGUI.activeInHierarchy) {
            teacherGUI.GetComponent<VisibilityToggleInterface>().ClearAllToggleVisibilityPanels();

            // and a panel for each, so for teacher, create panels as their world is made
            foreach (Transform worldChild in currentWorld.transform) {
                teacherGUI.GetComponent<VisibilityToggleInterface>().AddToggleVisibilityPanel(worldChild.gameObject);
                worldChild.gameObject.AddComponent<VisibilityController>();
            }
        }
        else {
            // note we dont clear all toggle visibility panels on the student/teacher side
            // as they should clear out everytime they make commands to the network
            foreach (Transform worldChild in currentWorld.transform) {
                worldChild.gameObject.AddComponent<VisibilityController>();
            }
        }
    }

    public void ToggleWorldComponentVisibility(bool visibility, int worldCompIndex) {

        if (currentWorld == null) {
            Debug.LogError("WorlController: in ToggleWordVisibility currentworld is null");
            return;
        }

        // An index equal to childCount gets past this check and is handled by the next one, which
        // offers to load the missing part.
        if (currentWorld.transform.childCount < worldCompIndex) {
            Debug.LogError("WorldCompIndex out of bounds");
            return;
        }

        if (worldCompIndex >= currentWorld.transform.childCount) {
            OnComponentNotExists();
            return;
        }

        GameObject worldComp = currentWorld.transform.GetChild(worldCompIndex).gameObject;
        VisibilityController vis = worldComp.GetComponent<VisibilityController>();
        
        if (vis == null) {
            Debug.LogWarning("Visibility controller null on: " + worldComp.name);
            vis = worldComp.AddComponent<VisibilityController>();
        }

        vis.ToggleVisibility(visibility, false);
    }

    // toggle local components
    public void TellNetworkToToggleComponentVisibility(bool visibility, int worldCompIndex) {
        GameObject localPlayer = playerManager.localPlayer;
        if (localPlayer != null) {
            localPlayer.GetComponent<PlayerWorldController>().CallCmdToggleWorldComponentVisibility(visibility, worldCompIndex);
        }
        else {
            Debug.Log("no local player");
        }
    }

    // show some error message
    private void OnComponentNotExists() {
        notificationManager.DisplayNotification();
        notificationManager.SetTitleAndInfo("Error", "The world component requested does not exist,\n would you like to load it?");
        notificationManager.SetNotificationAction("Load", ComponentNotExistsCallback);
    }

    
    public void ComponentNotExistsCallback() {
        notificationManager.DisposeNotificationPanel();
        objectManager.CreateCollada();
    }


    // change the planets position relative to the mouse
    public void MoveWorldToMouse() {
        Ray mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
        Vector3 viewOriginToPlanet = this.transform.position - Camera.main.transform.position;
        float viewOriginToPlanetLenght = viewOriginToPlanet.magnitude;
        float mouseDirectionLength = mouseRay.direction.magnitude;

        // scale factor between length of planet to mouse, and lenght of ouse ray
        // gives so we know perfectly where the planet has to be to be in the same distance as mouse
        float scaleFactor = viewOriginToPlanetLenght / mouseDirectionLength;

        Vector3 worldPositionToMouse = scaleFactor * mouseRay.direction;

        this.transform.Translate(worldPositionToMouse - viewOriginToPlanet, Space.World);
    }

    // rotates the world with a touch
    public void RotateWorld(Vector2 direction, float rotSpeed) {

        Vector3 camRight = Camera.main.transform.right;
        Vector3 camUp = Camera.main.transform.up;

        Vector3 rightup = (direction.x * camRight) + (direction.y * camUp);
        rightup = rightup.normalized;

        Vector3 camForward = Camera.main.transform.forward;

        // The turn is the small angle between forward and forward pushed against the drag, and
        // rotSpeed makes it larger; it is applied in world space before the current rotation.
        Quaternion result = Quaternion.FromToRotation(camForward, camForward - rightup * rotSpeed);

        this.transform.rotation = result * this.transform.rotation;
    }

    // scales the world to the given value
    public void ScaleWorld(Vector3 scl) {
        this.transform.localScale = scl;
    } 

    // force the players current view on the world
    public void ForceView() {
        playerManager.ForceWorldView(this.transform.localScale, this.transform.localRotation, this.transform.localPosition);
    }

    public void RotateWith(Quaternion rotWith) {
        this.transform.localRotation = rotWith * this.transform.localRotation;
    }

    public void ShowLaserPointer() {
        GameObject pObj = playerManager.GetPointer();

        if (pObj == null) { return; }

        PhonePointerController pc = pObj.GetComponent<PhonePointerController>();
        if (pc == null) { return; }

        pc.ToggleLaser();
    }



    #region Rotate With Touch
    // using a coroutine to allow users to rotate the planet with their fingers while still have velocity
    // allowing us to use networked messages yet still allow for rotation
    public IEnumerator RotateWithTouch() {
        var cam = Camera.main;

        // Input is checked about 20 times a second, not every frame.
        float time = 0.05f;
        while (true) {
            // if the use is touching somewhere, and that somewhere isnt the ui
            // start gettinguser input
            if (enableTouchRotate && Input.GetMouseButton(0) == true) {

                if (rotatingWithTouch == false) {
                    // Remembers the rotation when the press starts; each later step rotates from
                    // it, not from the last step, so errors do not build up.
                    startTouchRotation = this.transform.rotation;

                    rotatingWithTouch = true;

                    Ray mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
                    Vector3 dir = mouseRay.direction;
                    // Twice the ray's part along the camera right and up axes stands for the
                    // screen point.
                    touchStartRight = 2.0f * Vector3.Dot(dir, cam.transform.right);
                    touchStartUp = 2.0f * Vector3.Dot(dir, cam.transform.up);

                    // get where the first touch hit to compare to
                } else {
                    // stop touching the ui
                    if (EventSystem.current.IsPointerOverGameObject()) { rotatingWithTouch = false; yield return new WaitForSeconds(time); continue; }

                    // current touch position
                    Ray mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
                    Vector3 dir = mouseRay.direction;
                    float right = 2.0f * Vector3.Dot(dir, cam.transform.right);
                    float up = 2.0f * Vector3.Dot(dir, cam.transform.up);

                    // get how far the direction the is pointing is moving on screen
                    Vector3 startDir = cam.transform.forward - touchStartRight * cam.transform.right - touchStartUp * cam.transform.up;
                    Vector3 nextDir = cam.transform.forward - right * cam.transform.right - up * cam.transform.up;

                    // initial touch was at touchstart, which means we need to rotate that much to get to where we put our finger
                    // calc rotation to transform it closer to the angle we plan it to have to match our finger
                    this.transform.rotation = Quaternion.FromToRotation(startDir, nextDir) * startTouchRotation;
                }
            } else {
                rotatingWithTouch = false;
            }

            yield return new WaitForSeconds(time);

        }
    }
    #endregion


    IEnumerator InterpolateRotation(Quaternion start, Quaternion end) {
        int interpolationNumber = 5;
        float singleInterpTime = updateDelay / interpolationNumber;

        for(int i = 0; i < interpolationNumber; ++i) {
            // The time fraction grows over 0.2, 0.4 … 1.0 and is multiplied by rotSpeed (3), capped
            // at 1, so the rotation reaches end early and stays there.
            this.transform.localRotation = Quaternion.LerpUnclamped(start, end, Mathf.Min((((i + 1) * singleInterpTime) / updateDelay) * rotSpeed, 1f));
            yield return new WaitForSecondsRealtime(singleInterpTime);
        }
    }
}
