/*
 * Switches AR tracking on the main camera on and off and shows the current state in two text
 * labels. SwitchOnOff finds the world object, the pointer initialiser and the target image if they
 * are not yet cached. It then picks a direction from whether the camera's VuforiaBehaviour is
 * currently enabled. Turning AR on parents the world to the image target. Turning it off detaches
 * the world, places it at the origin and points the camera down at it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using Vuforia;

public class SwitchVuforiaOnOff : MonoBehaviour {

	public Text InfoLbl;
	public Text TeacherInfoLbl;
	public GameObject theWorldObject;
	
	private PointerInitialiser pointerInitialiser;
	private GameObject theTargetImage;
	private Camera mainCamera;

	void Start () {

		mainCamera = Camera.main;

		InfoLbl.text = "AR off";
		TeacherInfoLbl.text = "AR OFF";

		// Camera.main must carry a LessonCameraControl, or reading VuforiaPOSSIBLE here throws.
		if(!Camera.main.GetComponent<LessonCameraControl>().VuforiaPOSSIBLE)
		{
			InfoLbl.text = "AR not possible";
			TeacherInfoLbl.text = "AR not possible";
		}
	}

	void Update () {
		
	}

	void OnDestroy() {
		// Unregisters the pointer handler from a TrackableBehaviour on this same object, and only
		// when both are present.
		TrackableBehaviour tb = GetComponent<TrackableBehaviour>();
		if (tb && pointerInitialiser != null)
			tb.UnregisterTrackableEventHandler(pointerInitialiser);
	}

	public void SwitchOnOff()
	{
		// Each lookup is cached and retried on later calls while it is still null.
		if(theWorldObject == null)
			theWorldObject = GameObject.Find("TheWorld");

		if(pointerInitialiser == null)
		{
			GameObject theImgTarget = GameObject.FindGameObjectWithTag("ImgTarget2");
			if(theImgTarget != null)
				pointerInitialiser = theImgTarget.GetComponent<PointerInitialiser>();
		}

		if(theTargetImage == null)
			theTargetImage = GameObject.FindGameObjectWithTag("ImgTarget");

		if(mainCamera)
		{
			// If the camera has no VuforiaBehaviour or AR is not possible, the state stays as it
			// is but the labels are still refreshed below.
			if(mainCamera.GetComponent<VuforiaBehaviour>() != null && mainCamera.GetComponent<LessonCameraControl>().VuforiaPOSSIBLE)
			{
				if(mainCamera.GetComponent<VuforiaBehaviour>().enabled)
		        {
		            SwitchVuforiaOff();
		        }
		        else
		        {
		            SwitchVuforiaOn();
		        }		
			}

		}

		UpdateVuforiaOnLabel();
	}

	private void SwitchVuforiaOff()
	{
		mainCamera.GetComponent<VuforiaBehaviour>().enabled = false;

		if(mainCamera.GetComponent<VideoBackgroundBehaviour>() != null)
			mainCamera.GetComponent<VideoBackgroundBehaviour>().enabled = false;

		if(mainCamera.GetComponent<DefaultInitializationErrorHandler>() != null)
			mainCamera.GetComponent<DefaultInitializationErrorHandler>().enabled = false;

		if(theWorldObject != null)
		{
			// Detaching keeps the world's current pose, so position and scale are reset explicitly
			// afterwards.
			theWorldObject.transform.parent = null;
			theWorldObject.transform.position = Vector3.zero;
			theWorldObject.transform.localScale = Vector3.one;

			// With the world at the origin, this puts the camera 3 units straight above it,
			// looking down.
			mainCamera.transform.position = new Vector3(0f, 3f, 0f);
			mainCamera.transform.LookAt(theWorldObject.transform);

			theWorldObject.GetComponent<WorlController>().SetWorldsVisible();
		}

		TrackableBehaviour tb = GetComponent<TrackableBehaviour>();
		if (tb && pointerInitialiser != null)
			tb.UnregisterTrackableEventHandler(pointerInitialiser);
	}

	private void SwitchVuforiaOn()
	{
		if(theWorldObject != null && theTargetImage != null)
		{
			// Assigning parent keeps the world-space pose, so localPosition is zeroed afterwards
			// to sit the world on the target's origin.
			theWorldObject.transform.parent = theTargetImage.transform;
			theWorldObject.transform.localPosition = Vector3.zero;
		}		

		mainCamera.GetComponent<VuforiaBehaviour>().enabled = true;

		if(mainCamera.GetComponent<VideoBackgroundBehaviour>() != null)
			mainCamera.GetComponent<VideoBackgroundBehaviour>().enabled = true;

		if(mainCamera.GetComponent<DefaultInitializationErrorHandler>() != null)
			mainCamera.GetComponent<DefaultInitializationErrorHandler>().enabled = true;
	}

	private void UpdateVuforiaOnLabel()
	{
		String infoText = "AR on";
		VuforiaBehaviour vuforiaBehaviour = mainCamera.GetComponent<VuforiaBehaviour>();
		if(vuforiaBehaviour == null || !vuforiaBehaviour.enabled)
			infoText = "AR off";
		// This check runs last, so "AR not possible" overrides both "AR on" and "AR off".
		if(!mainCamera.GetComponent<LessonCameraControl>().VuforiaPOSSIBLE)
			infoText = "AR not possible";

		if(InfoLbl != null)
			InfoLbl.text = infoText;

		if(TeacherInfoLbl != null)
			TeacherInfoLbl.text = infoText;
	}
}
