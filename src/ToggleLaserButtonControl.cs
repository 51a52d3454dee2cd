/*
 * Wires this button's click to the spawned pointer's ToggleLaser. This happens at once if the
 * PlayerManager already reports a pointer, or later through its spawned callback, which OnDestroy
 * unregisters.
 */
using UnityEngine;

using UnityEngine.UI;

public class ToggleLaserButtonControl : MonoBehaviour
{
    public PlayerManager pm;


    // Use this for initialization
    void Start ()
    {
        if (pm == null)
        {
            Debug.LogWarning("Playermanager is null");
        }
        else
        {
            if (pm.pointerSpawned == true)
            {
                OnPointerSpawned();
            }
            else
            {
                pm.RegisterPointerSpawnedCallback(OnPointerSpawned);
            }
        }
        
    }

    private void OnDestroy()
    {
        if(pm == null)
        {
            return;
        }

        pm.UnRegisterPointerSpawnedCallback(OnPointerSpawned);
    }

    void OnPointerSpawned()
    {
        GameObject pointer = pm.GetPointer();
        if(pointer == null)
        {
            Debug.LogError("onpointerspawned callback pointer is null");
            return;
        }

        // Each call adds one more listener, so if the callback ran twice, one click would toggle
        // the laser twice.
        GetComponent<Button>().onClick.AddListener(pointer.GetComponent<PhonePointerController>().ToggleLaser);
    }
}
