using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Carries the teacher's world changes to the students: the world shown, the visibility of its parts
/// and the forced view. Each CallCmd method sends its command, as UNet's weaver would generate it.
/// </summary>
public class PlayerWorldController : NetworkBehaviour
{
    private WorlController worldController;

    public void CallCmdGoToWorld(string worldName)
    {
        CmdGoToWorld(worldName);
    }

    public void CallCmdToggleWorldComponentVisibility(bool visibility, int worldCompIndex)
    {
        CmdToggleWorldComponentVisibility(visibility, worldCompIndex);
    }

    public void CallCmdForceWorldView(Vector3 scale, Quaternion rot, Vector3 locPos)
    {
        CmdForceWorldView(scale, rot, locPos);
    }

    [Command]
    void CmdGoToWorld(string worldName)
    {
        RpcGoToWorld(worldName);
    }

    [ClientRpc]
    void RpcGoToWorld(string worldName)
    {
        // The teacher has changed already; changing again would send the change again.
        if (LocalPlayerIsTeacher())
        {
            return;
        }
        FindWorldController().ChangeWorldTo(worldName, true);
    }

    [Command]
    void CmdToggleWorldComponentVisibility(bool visibility, int worldCompIndex)
    {
        RpcToggleWorldComponentVisibility(visibility, worldCompIndex);
    }

    [ClientRpc]
    void RpcToggleWorldComponentVisibility(bool visibility, int worldCompIndex)
    {
        FindWorldController().ToggleWorldComponentVisibility(visibility, worldCompIndex);
    }

    [Command]
    void CmdForceWorldView(Vector3 scale, Quaternion rot, Vector3 locPos)
    {
        RpcForceWorldView(scale, rot, locPos);
    }

    [ClientRpc]
    void RpcForceWorldView(Vector3 scale, Quaternion rot, Vector3 locPos)
    {
        if (LocalPlayerIsTeacher())
        {
            return;
        }
        Transform world = FindWorldController().transform;
        world.localScale = scale;
        world.localRotation = rot;
        world.localPosition = locPos;
    }

    private WorlController FindWorldController()
    {
        if (worldController == null)
        {
            worldController = GameObject.Find("TheWorld").GetComponent<WorlController>();
        }
        return worldController;
    }

    private bool LocalPlayerIsTeacher()
    {
        GameObject localPlayer = FindWorldController().playerManager.localPlayer;
        return localPlayer != null && localPlayer.GetComponent<PlayerNetworkController>().isTeacher;
    }
}
