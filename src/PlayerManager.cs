using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tracks players, the local player and the shared pointer, and forwards world-view changes to the
/// server.
/// </summary>
public class PlayerManager : MonoBehaviour
{
    public List<GameObject> players = new List<GameObject>();

    public GameObject localPlayer;

    public bool pointerSpawned = false;

    /// <summary>
    /// pointer is the gameobject which is visible on the displays of the
    /// others
    /// </summary>
    private GameObject pointer;

    private System.Action PointerSpawnedCallback;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void AddPlayer(GameObject player)
    {
        players.Add(player);
    }

    public void DestroyPlayer(GameObject player)
    {
        players.Remove(player);
    }


    public GameObject GetPointer()
    {
        return pointer;
    }

    public void SetPointerRef(GameObject point)
    {
        pointer = point;
        // The callback fires only for the first pointer registered; later callers should check
        // pointerSpawned or GetPointer instead.
        if (pointerSpawned == false && PointerSpawnedCallback != null)
        {
            PointerSpawnedCallback();
        }
        pointerSpawned = true;
    }

    /// <summary>
    /// Registers a callback function which is called when the pointer is set / instantiated.
    /// Useful for other objects which might want to access the pointer
    /// </summary>
    /// <param name="callback">function to register</param>
    public void RegisterPointerSpawnedCallback(System.Action callback)
    {
        PointerSpawnedCallback += callback;
    }

    /// <summary>
    /// Unregisters a callback function which is called when the pointer is set / instantiated.
    /// Useful for other objects which might want to access the pointer
    /// </summary>
    /// <param name="callback">function to register</param>
    public void UnRegisterPointerSpawnedCallback(System.Action callback)
    {
        PointerSpawnedCallback -= callback;
    }

    public void ForceWorldView(Vector3 scale, Quaternion rot, Vector3 locPos)
    {
        if(localPlayer != null)
        {

            // Goes through the local player because only it can send commands to the server.
            localPlayer.GetComponent<PlayerWorldController>().CallCmdForceWorldView(scale, rot, locPos);
        } else
        {
            Debug.LogError("ForceWorldView: no localPlayer in player manager");
        }
    }
}
