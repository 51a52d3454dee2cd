/*
 * Changes the physical width of the Vuforia image target on this object, either through the
 * networked session or directly when there is no local player. ResizeImageTarget is the entry
 * point. In a session it hands the width to the local player's PlayerNetworkController as a
 * command, and the synced imageTargetWidth hook later applies it. Otherwise it resizes at once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

using UnityEngine.Networking;


public class ImageTargetSizeUpdater : NetworkBehaviour
{
    /// <summary>
    /// When the synced value changes, onImageTargetWidthChange runs with the new width.
    /// </summary>
    [SyncVar(hook = "onImageTargetWidthChange")]
    public float imageTargetWidth = 1;

    [Header("Initialised runtime")]
    public PlayerManager playerManager;

    private ImageTargetBehaviour tb;
    private Vector3 prevTargetObjectScale = Vector3.one;

    // Start is called before the first frame update
    void Start()
    {
        tb = GetComponent<ImageTargetBehaviour>();

        FindPlayerManager();
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    private void FindPlayerManager()
    {
        var playerManObj = GameObject.Find("PlayerManager");
        if (playerManObj == null)
        {
            // this doesnt have to be bad could be called before the player Client was started
            Debug.LogWarning("Playermanager object is null");
            return;
        }
        playerManager = playerManObj.GetComponent<PlayerManager>();
        
    }


    /// <summary>
    /// Does nothing at all if no PlayerManager can be found, even after a fresh lookup.
    /// </summary>
    public void ResizeImageTarget(float newWidth)
    {
        if (playerManager == null)
        {
            FindPlayerManager();
        }


        if (playerManager != null)
        {
            // check if are in session if so call the server
            if (playerManager.localPlayer != null)
            {

                // The netId lets the command find this same object on the server.
                playerManager.localPlayer
                    .GetComponent<PlayerNetworkController>()
                    .CallCmdResizeImageTarget(GetComponent<NetworkIdentity>().netId, newWidth);
                // return early assuming the Command hook function handles resizing
                return;
            }

            // else directly call the resizing functions
            UpdateImageTargetSize(newWidth); 
        }
    }


    private void UpdateImageTargetSize(float width)
    {
       
        if (tb == null)
        {
            tb = GetComponent<ImageTargetBehaviour>();
            if (tb == null)
            {
                Debug.LogError("ImageTargetSizeUpdater: given Imagetargetbehaviur is null");
                return;
            }
        }

        var tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
        if (tracker == null)
        {
            Debug.LogError("UpdateSizeText: Vuforia probably hasnt been started yet");
            return;
        }

        // find dataset of
        DataSet cDataset = null;
        // If more than one active dataset contains the trackable, the last one checked is used.
        foreach (DataSet ds in tracker.GetActiveDataSets())
        {
            if (ds.Contains(tb.Trackable))
            {
                cDataset = ds;
            }
        }

        if (cDataset == null)
        {
            Debug.Log("No dataset with the current imagetarget found");
            return;
        }

        // The scale is read before the resize and written back afterwards, so the object's local
        // scale ends up as it was before.
        prevTargetObjectScale = GetTargetObjectScale();
        // Vuforia only accepts a target size change while its dataset is inactive, so the dataset
        // is deactivated before SetWidth and reactivated after it.
        tracker.DeactivateDataSet(cDataset);
        tb.SetWidth(width);
        tracker.ActivateDataSet(cDataset);
        SetTargetObjectScale(prevTargetObjectScale);
    }

    public void onImageTargetWidthChange(float newWidth)
    {
        Debug.Log("OnImageTargetWidthChange hook called with newWidth " + newWidth);
        // With a hook set, the synced field is not assigned automatically, so the hook stores the
        // value itself before applying it.
        imageTargetWidth = newWidth;
        UpdateImageTargetSize(imageTargetWidth);
    }


    private Vector3 GetTargetObjectScale()
    {
        return transform.localScale;
    }

    private void SetTargetObjectScale(Vector3 newScale)
    {
        transform.localScale = newScale;
    }
}
