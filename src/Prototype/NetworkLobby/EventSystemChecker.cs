/*
 * At Awake, creates an EventSystem object with a StandaloneInputModule when the scene has none, so
 * UI input has a handler.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prototype.NetworkLobby
{
    public class EventSystemChecker : MonoBehaviour
    {
        void Awake()
        {
            if ( FindObjectOfType<EventSystem>() == null )
            {
                var obj = new GameObject( "EventSystem" );
                obj.AddComponent<EventSystem>();
                obj.AddComponent<StandaloneInputModule>().forceModuleActive = true;
            }
        }
    }
}
