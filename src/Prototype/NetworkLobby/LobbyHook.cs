using UnityEngine;
using UnityEngine.Networking;

namespace Prototype.NetworkLobby
{
    // Subclass this abstract class to define how the lobby will interact with the game when the scene changes

    public abstract class LobbyHook : MonoBehaviour
    {
        /// <summary>
        /// Does nothing by default. Override it to copy lobby-player state onto the game-player for
        /// each player.
        /// </summary>
        public virtual void OnLobbyServerSceneLoadedForPlayer(NetworkManager manager, GameObject lobbyPlayer, GameObject gamePlayer)
        {
            // This hook allows you to apply state data from the lobby-player to the game-player
            // just subclass "LobbyHook" and add it to the lobby object.
        }
    }
}
