/*
 * Gives network authority over a chosen object to the local player's connection. The local player
 * calls RequestAuthority or TellPointerFree, and these send commands to the server. There,
 * CmdSetAuth strips any other owner and then assigns authority to the requester, and CmdRemoveAuth
 * takes authority back from the caller's connection. pointerTargetFree is a SyncVar, so the
 * server's value gates both the request on the client and the assignment on the server.
 */
using UnityEngine;
using UnityEngine.Networking;

public class AuthorityController : NetworkBehaviour
{
    [SyncVar]
    public bool pointerTargetFree = true;

    // the object this client last asked authority on, given back by TellPointerFree
    private GameObject requestedObject;

    // Use this for initialization
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    //gameobject is the thing the client wants authority on
    public void RequestAuthority( GameObject obj )
    {
        // Commands can only be sent from the local player's own object, so calls on other players'
        // copies are refused and logged.
        if( !isLocalPlayer )
        {
            Debug.LogError( "ABORT ABORT this is not a local player" );
            return;
        }

        // The object is stored even when no command is sent, so a later TellPointerFree still
        // targets it.
        requestedObject = obj;
        if( pointerTargetFree )
        {
            NetworkIdentity id = obj.GetComponent<NetworkIdentity>();
            CmdSetAuth( id.netId, GetComponent<NetworkIdentity>() );
        }
    }

    public void TellPointerFree()
    {
        if( !isLocalPlayer )
        {
            Debug.LogError( "ABORT ABORT this is not a local player" );
            return;
        }

        CmdRemoveAuth( requestedObject.GetComponent<NetworkIdentity>().netId );
    }

    [Command]
    public void CmdRemoveAuth( NetworkInstanceId objectId )
    {
        GameObject go = NetworkServer.FindLocalObject( objectId );
        if( go == null )
        {
            return;
        }

        go.GetComponent<NetworkIdentity>().RemoveClientAuthority( connectionToClient );
    }

    [Command]
    public void CmdSetAuth( NetworkInstanceId objectId, NetworkIdentity player )
    {
        GameObject go = NetworkServer.FindLocalObject( objectId );
        if( go == null )
        {
            return;
        }

        NetworkIdentity id = go.GetComponent<NetworkIdentity>();
        if( id == null )
        {
            return;
        }

        // the command always runs on the requesting client's own player object
        NetworkIdentity requester = GetComponent<NetworkIdentity>();
        NetworkConnection otherOwner = id.clientAuthorityOwner;

        // If the requester already owns the object, nothing changes.
        if( otherOwner == requester.connectionToClient )
        {
            Debug.Log( "Same" );
            return;
        }

        if( pointerTargetFree )
        {
            // Any other owner is removed first, because assignment is refused while the object
            // already has a client owner.
            if( otherOwner != null )
            {
                id.RemoveClientAuthority( otherOwner );
            }

            id.AssignClientAuthority( requester.connectionToClient );
        }
    }
}
