using UnityEngine;
using Vuforia;

/// <summary>
/// Starts Vuforia when a camera exists, then switches AR off once it has initialised so the lesson
/// begins without the camera feed.
/// </summary>
public class LessonCameraControl : MonoBehaviour
{
    // Whether Vuforia has been initialised and configured
    private bool VuforiaReady = false;

    // Whether Vuforia is actually on
    public bool VuforiaON = false;

    // Whether Vuforia seems to work, false when there are no cameras on.
    public bool VuforiaPOSSIBLE = false;


    public GameObject theWorldObject;
    // Start is called before the first frame update
    void Start()
    {
        // With no webcam devices Vuforia is never initialised, and Update then waits on
        // HasInitialized each frame.
        int numberOfCameras = WebCamTexture.devices.Length;

        if (numberOfCameras == 0)
        {
            VuforiaPOSSIBLE = false;
            Debug.Log("vuforia not possible due to no cameras");
        }
        else
        {
            VuforiaPOSSIBLE = true;
        }
        


        if (VuforiaPOSSIBLE)
        {
            VuforiaRuntime.Instance.InitVuforia();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Initialisation finishes asynchronously, so setup is polled each frame and done once,
        // guarded by VuforiaReady.
        if (VuforiaReady == false)
        {
            if (VuforiaRuntime.Instance.HasInitialized == true)
            {
                bool focusModeSet = CameraDevice.Instance.SetFocusMode(CameraDevice.FocusMode.FOCUS_MODE_CONTINUOUSAUTO);

                if (!focusModeSet)
                {
                    Debug.Log("Failed to set focus mode (unsupported mode).");
                }

                // Set the behaviour to deactivated 
                VuforiaBehaviour.Instance.enabled = false;

                if (Camera.main.GetComponent<VideoBackgroundBehaviour>() != null)
                {
                    Camera.main.GetComponent<VideoBackgroundBehaviour>().enabled = false;
                }

                // Deactivate the default initialization error handler
                Camera.main.GetComponent<DefaultInitializationErrorHandler>().enabled = false;

                VuforiaON = false;
                VuforiaReady = true;

            }
        }
    }


}
