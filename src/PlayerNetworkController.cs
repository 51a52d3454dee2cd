using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The network side of a player: whether it is the teacher, its place in the PlayerManager, and the
/// command that resizes an image target on every client.
/// </summary>
public class PlayerNetworkController : NetworkBehaviour
{
    [SyncVar]
    public bool isTeacher;

    private PlayerManager playerManager;

    public override void OnStartClient()
    {
        // every player object, local or not, is listed
        FindPlayerManager().AddPlayer(gameObject);
    }

    public override void OnStartLocalPlayer()
    {
        // only the device that hosts the lesson runs the server, so its player is the teacher
        isTeacher = isServer;
        FindPlayerManager().localPlayer = gameObject;
    }

    private void OnDestroy()
    {
        if (playerManager != null)
        {
            playerManager.DestroyPlayer(gameObject);
        }
    }

    private PlayerManager FindPlayerManager()
    {
        if (playerManager == null)
        {
            playerManager = GameObject.Find("PlayerManager").GetComponent<PlayerManager>();
        }
        return playerManager;
    }

    public void CallCmdResizeImageTarget(NetworkInstanceId targetId, float newWidth)
    {
        CmdResizeImageTarget(targetId, newWidth);
    }

    [Command]
    void CmdResizeImageTarget(NetworkInstanceId targetId, float newWidth)
    {
        GameObject target = NetworkServer.FindLocalObject(targetId);
        if (target == null)
        {
            Debug.LogWarning("CmdResizeImageTarget: no object with net id " + targetId);
            return;
        }

        // The SyncVar's hook resizes the Vuforia target on every client.
        target.GetComponent<ImageTargetSizeUpdater>().imageTargetWidth = newWidth;
    }
}
