/*
 * Shows or hides a pointer child object on all networked clients according to Vuforia tracking of
 * this target. Start registers this object for tracking events, takes its first child as the
 * pointer, finds TheWorld and PlayerManager by name and reparents itself under TheWorld. When the
 * target is found, a client with authority sends a command that sets the synced showPointer flag,
 * enables the pointer's components on the server and relays that to every client by RPC; a client
 * without authority instead asks for authority through the local player's AuthorityController.
 * Losing a tracked target makes the authority holder hide the pointer and report it free.
 */
using Vuforia;
using UnityEngine;
using UnityEngine.Networking;

public class PointerInitialiser : NetworkBehaviour, ITrackableEventHandler {

    /// <summary>
    /// The server's value is pushed to clients, where the hook runs with the new value.
    /// </summary>
    [SyncVar(hook="onShowPointerChanged"),Header("Syncable flags")]
    public bool showPointer;

	[Header("Assign on runtime")]
	public GameObject pointer;		//pointer object

	public PlayerManager playerManager; 	//reference to the player manager which needs to be found for commands called by authorityclient
    public GameObject theWorld;
	private TrackableBehaviour mTrackableBehaviour;
	
	void Start ()
	{
		// Only assignments made on the server are sent to clients; on a client this just resets
		// the local copy.
		showPointer = false;
		mTrackableBehaviour = GetComponent<TrackableBehaviour>();
		if (mTrackableBehaviour) {
			mTrackableBehaviour.RegisterTrackableEventHandler (this);
		}

		// Requires at least one child; the first child is taken as the pointer.
		pointer = this.transform.GetChild (0).gameObject;
		theWorld = GameObject.Find("TheWorld");
		playerManager = GameObject.Find("PlayerManager").GetComponent<PlayerManager>();
        // Passing false keeps the local position, rotation and scale values, so placement becomes
        // relative to TheWorld.
        transform.SetParent(theWorld.transform, false);
	}

	void Update ()
    {
		
	}

	void OnDestroy()
	{
		if(mTrackableBehaviour)
		{
			// Stops Vuforia from calling back into this destroyed handler.
			mTrackableBehaviour.UnregisterTrackableEventHandler(this);
		}
	}

	public void ChangePointerScale(Vector3 newScale)
	{
		// Scales only the pointer child, not this object.
		pointer.transform.localScale = newScale;
	}

	//------------------------------------
	//		Vuforia handler code
	//------------------------------------

	public void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus,
                                        TrackableBehaviour.Status newStatus)
    {
		// Any of these three states counts as the target being visible.
		if (newStatus == TrackableBehaviour.Status.DETECTED ||
			newStatus == TrackableBehaviour.Status.TRACKED ||
			newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
		{
			Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " found");
			if(hasAuthority)
			{
				CmdshowPointer();
			}
			else
			{
				// This branch does not show the pointer; it only asks for authority.
				RequestAuthority();
			}
		}
		else if (previousStatus == TrackableBehaviour.Status.TRACKED &&
				 newStatus == TrackableBehaviour.Status.UNKNOWN)
		{
			Debug.Log("Trackable " + mTrackableBehaviour.TrackableName + " lost");
			if(hasAuthority)
			{
				CmdHidePointer();
				RemoveAuthorityFromClient();
			}
			
		}
        else
        {
			// Every other transition, such as EXTENDED_TRACKED to UNKNOWN, hides the pointer on
			// this client only, without a command.
			OnTrackingLost();
        }
	}

	//------------------------------------
	//		Syncvar hooking
	//------------------------------------

	public void onShowPointerChanged(bool newVal)
	{
		Debug.Log("onshowPointer changed to: " + newVal);
		// The field is assigned here because a SyncVar with a hook leaves setting the value to the
		// hook.
		showPointer = newVal;
		// The authority client passes the new value on to the server, which then applies it on
		// every client.
		if(hasAuthority)
		{
			if(newVal)
			{
				CmdshowPointer();
			}
			else
				CmdHidePointer();
		}
	}

	//------------------------------------
	//		Tidy up funcs
	//------------------------------------

	public void OnTrackingFound()
    {
        // Passing true also collects components on inactive children, so they are toggled too.
        MeshRenderer[] rendererComponents = pointer.GetComponentsInChildren<MeshRenderer>(true);
        Collider[] colliderComponents = pointer.GetComponentsInChildren<Collider>(true);
        Canvas[] canvasComponents = pointer.GetComponentsInChildren<Canvas>(true);
        
        foreach (MeshRenderer component in rendererComponents)
        {
            component.enabled = true;
            Debug.Log("switching on renderers");
        }

        foreach (Collider component in colliderComponents)
        {
            component.enabled = true;
        }

        foreach (Canvas component in canvasComponents)
        {
            component.enabled = true;
        }
    }

    public void OnTrackingLost()
    {
        // Disabling renderers, colliders and canvases hides the pointer and stops collisions while
        // its objects stay active.
        MeshRenderer[] rendererComponents = pointer.GetComponentsInChildren<MeshRenderer>(true);
        Collider[] colliderComponents = pointer.GetComponentsInChildren<Collider>(true);
        Canvas[] canvasComponents = pointer.GetComponentsInChildren<Canvas>(true);

        foreach (MeshRenderer component in rendererComponents)
        {
            component.enabled = false;
            Debug.Log("switching of renderers");
        }

        foreach (Collider component in colliderComponents)
        {
            component.enabled = false;
        }

        foreach (Canvas component in canvasComponents)
        {
            component.enabled = false;
        }
    }


	//------------------------------------
	//		Authority overrride
	//------------------------------------

	public override void OnStartAuthority()
	{
		base.OnStartAuthority();
		Debug.Log("called onstartauhority with showpointer: " + showPointer);
	}

	//------------------------------------
	//		custom authority calls
	//------------------------------------

	public void RequestAuthority()
	{
		Debug.Log("player requesting authority from server");
		// The request goes through the local player, whose object can send commands to the server
		// when this one cannot.
		playerManager.localPlayer.GetComponent<AuthorityController>().RequestAuthority(gameObject);
	}

	public void RemoveAuthorityFromClient()
	{
		Debug.Log("Telling server i've lost the pointer");
		playerManager.localPlayer.GetComponent<AuthorityController>().TellPointerFree();
	}

	//------------------------------------
	//		Network Commands & RPCs
	//------------------------------------



	[ClientRpc]
	void RpcHidePointer()
	{
		OnTrackingLost();
	}

	[Command]
	void CmdHidePointer()
	{
		// Runs on the server: sets the synced flag, hides the server's copy, then tells all
		// clients to hide theirs.
		showPointer = false;
		OnTrackingLost();
		RpcHidePointer();
	}

	
	[ClientRpc]
	void RpcShowPointer()
	{
		OnTrackingFound();
	}

	[Command]
	void CmdshowPointer()
	{
		// Same sequence as hiding, with the flag set and components enabled.
		showPointer = true;
		OnTrackingFound();
		RpcShowPointer();
	}
	
}
