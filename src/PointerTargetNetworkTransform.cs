/*
 * Syncs a pointer target's local position and rotation from the client that holds authority to the
 * others. That client sends its local transform by command once more than 0.15 s of real time has
 * passed since the last update; the server applies it and relays it by RPC. locPos and locRotation
 * are SyncVars whose hooks also move the object, easing position over two steps and snapping
 * rotation. UpdatePointerTargetTransform sets those SyncVars and restarts the send timer.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

public class PointerTargetNetworkTransform : NetworkBehaviour {

    [SyncVar(hook = "OnLocalPosChange")]
    private Vector3 locPos;

    [SyncVar(hook = "OnLocalRotationChange")]
    private Quaternion locRotation;

    private float waitTime = 0.15f;
    private float lastUpdate;

    /// <summary>
    /// After Start's lookup, Update retries only once; from then on the sync runs even with no
    /// local player.
    /// </summary>
    private bool triedToFindLocal = false;
    private GameObject locPlayer;

    void Start()
    {
        locPos = transform.localPosition;
        locRotation = transform.localRotation;
        lastUpdate = Time.realtimeSinceStartup;
        FindLocalPlayer();
    }

    void FindLocalPlayer()
    {
        GameObject playerManager = GameObject.Find("PlayerManager");
        if (playerManager == null)
        {
            Debug.LogWarning("Playermanager object is null");
            return;
        }
        // localPlayer can itself be null if the local player has not been assigned yet.
        locPlayer = playerManager.GetComponent<PlayerManager>().localPlayer;
    }

    void Update()
    {
        if(locPlayer == null && !triedToFindLocal)
        {
            FindLocalPlayer();
            triedToFindLocal = true;
            if (locPlayer == null)
            {
                Debug.LogWarning("PointerTargetNetworkTransform: no localplayer");
                return;
            }
        }


        // Real time is used, so the interval ignores Time.timeScale.
        if (hasAuthority && TimeToSync())
        {
            
            CmdSyncPointerTargetPosAndRot(transform.localPosition, transform.localRotation);
            lastUpdate = Time.realtimeSinceStartup;
        }
    }

    public void UpdatePointerTargetTransform(Vector3 newPos, Quaternion newRot)
    {
        locPos = newPos;
        locRotation = newRot;
        lastUpdate = Time.realtimeSinceStartup;
    }


    private bool TimeToSync()
    {
        // E.g. lastUpdate 10.0 and now 10.2 gives 0.2 > 0.15, so a sync is due; at exactly 0.15 it
        // is not.
        return Time.realtimeSinceStartup - lastUpdate > waitTime;
    }

    void OnLocalPosChange(Vector3 newPos)
    {
        // Started before locPos is assigned so the coroutine reads the old position as its
        // starting point.
        StartCoroutine(InterpolateBetweenUpdates(newPos));
        locPos = newPos;
    }

    void OnLocalRotationChange(Quaternion newRot)
    {
        locRotation = newRot;
        transform.localRotation = locRotation;
    }

    [ClientRpc]
    void RpcPointerTargetPosAndRot(Vector3 newPos, Quaternion newRot)
    {
        transform.localPosition = newPos;
        transform.localRotation = newRot;
    }

    [Command]
    void CmdSyncPointerTargetPosAndRot(Vector3 newPos, Quaternion newRot)
    {
        transform.localPosition = newPos;
        transform.localRotation = newRot;
        // The RPC runs on every client, the sender included.
        RpcPointerTargetPosAndRot(newPos, newRot);
    }


    // Sends smaller steps of movement until it reaches newPos, then goes back to updating pos normally
    IEnumerator InterpolateBetweenUpdates(Vector3 newPos)
    {
        float numOfInterpolations = 2f;
        // A change that arrives within 0.15 s starts another coroutine while earlier ones keep
        // moving the object.
        Vector3 prevPos = locPos;
        for (int i = 0; i < numOfInterpolations; i++)
        {
            // Two steps land at fractions 0.5 and 1.0, 0.075 s apart, ending exactly on newPos.
            transform.localPosition = Vector3.Lerp(prevPos, newPos, Mathf.Min((i + 1) / numOfInterpolations, 1f));
            yield return new WaitForSeconds(waitTime / numOfInterpolations);
        }
    }
}
